/*
 * Holds per-unit stat records and their binary form: Stat packs and unpacks one record, and Stats
 * packs a list of them led by its count. Every string field is written as an Int32 UTF-8 byte
 * count followed by the bytes, and every number as an Int32. Unpack reads the fields back in
 * exactly the order Pack writes them.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace stat
{
	public class Stat
	{
		public string uid;
		public string type;
		public string attackType;
		public int width;
		public int hp;
		public int damage;
		public int speed;
		public int rotateSpeed;
		public int minRange;
		public int maxRange;
		public int sight;
		public int fireCoolFrame;
		public int radius;
		public int unitCount;
		public int lifeFrame;
		public int coin;
		public string spawnRectType;
		public string spawnCircleType;
		public int placeTime;
		public int createCoolTime;
		public int weight;
		public int price;
		public int unitPopulation;
		public int buildingPopulation;
		public string deploy;

		/// <summary>
		/// Order: three strings (uid, type, attackType), thirteen Int32 values from width to coin,
		/// the two spawn strings, six Int32 values from placeTime to buildingPopulation, then
		/// deploy. A new field must go at the same place in both Pack and Unpack.
		/// </summary>
		public void Pack(BinaryWriter writer) 
		{
			// Every string field must be non-null before packing, because Encoding.UTF8.GetBytes
			// throws on null.
			byte[] uidBytes = Encoding.UTF8.GetBytes(uid);
			writer.Write(uidBytes.Length);
			writer.Write(uidBytes);

			byte[] typeBytes = Encoding.UTF8.GetBytes(type);
			writer.Write(typeBytes.Length);
			writer.Write(typeBytes);

			byte[] attackTypeBytes = Encoding.UTF8.GetBytes(attackType);
			writer.Write(attackTypeBytes.Length);
			writer.Write(attackTypeBytes);
			
			writer.Write(width);
			writer.Write(hp);
			writer.Write(damage);
			writer.Write(speed);
			writer.Write(rotateSpeed);
			writer.Write(minRange);
			writer.Write(maxRange);
			writer.Write(sight);
			writer.Write(fireCoolFrame);
			writer.Write(radius);
			writer.Write(unitCount);
			writer.Write(lifeFrame);
			writer.Write(coin);
			
			byte[] spawnRectTypeBytes = Encoding.UTF8.GetBytes(spawnRectType);
			writer.Write(spawnRectTypeBytes.Length);
			writer.Write(spawnRectTypeBytes);

			byte[] spawnCircleTypeBytes = Encoding.UTF8.GetBytes(spawnCircleType);
			writer.Write(spawnCircleTypeBytes.Length);
			writer.Write(spawnCircleTypeBytes);
			
			writer.Write(placeTime);
			writer.Write(createCoolTime);
			writer.Write(weight);
			writer.Write(price);
			writer.Write(unitPopulation);
			writer.Write(buildingPopulation);

			byte[] deployBytes = Encoding.UTF8.GetBytes(deploy);
			writer.Write(deployBytes.Length);
			writer.Write(deployBytes);
		}

		public void Unpack(BinaryReader reader)
		{
			// Each string read takes its Int32 length first, then that many bytes; an empty string
			// packs as length 0 and reads back as empty.
			uid = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
			type = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
			attackType = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
			width = reader.ReadInt32();
			hp = reader.ReadInt32();
			damage = reader.ReadInt32();
			speed = reader.ReadInt32();
			rotateSpeed = reader.ReadInt32();
			minRange = reader.ReadInt32();
			maxRange = reader.ReadInt32();
			sight = reader.ReadInt32();
			fireCoolFrame = reader.ReadInt32();
			radius = reader.ReadInt32();
			unitCount = reader.ReadInt32();
			lifeFrame = reader.ReadInt32();
			coin = reader.ReadInt32();
			spawnRectType = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
			spawnCircleType = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
			placeTime = reader.ReadInt32();
			createCoolTime = reader.ReadInt32();
			weight = reader.ReadInt32();
			price = reader.ReadInt32();
			unitPopulation = reader.ReadInt32();
			buildingPopulation = reader.ReadInt32();
			deploy = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
		}
	}

	/// <summary>
	/// Packs the count, then each Stat in list order; Unpack appends to stats, so it expects a new
	/// Stats object.
	/// </summary>
	public class Stats 
	{
		public List<Stat> stats = new List<Stat>();

		public void Pack(BinaryWriter writer)
        {
            writer.Write(stats.Count);
            for (int i = 0; i < stats.Count; i++)
                stats[i].Pack(writer);
        }

        public void Unpack(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Stat data = new Stat();
                data.Unpack(reader);
                stats.Add(data);
            }
        }
	}
}
