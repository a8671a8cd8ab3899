/*
 * Defines the binary records and messages used for a match: users with card decks, units, replays,
 * rewards, and request and response pairs for creating, starting, playing and ending a match. Each
 * type writes its fields with Pack in a fixed order and reads them back with Unpack in the same
 * order, calling Pack and Unpack on the types it contains. Strings are written as an Int32 byte
 * count followed by the UTF-8 bytes, and lists as an Int32 count followed by each item. Unpack
 * appends to lists that already exist, so it expects a freshly constructed object.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace pvp
{
    /// <summary>
    /// Integer position on x and z, packed as two Int32 values (8 bytes).
    /// </summary>
    public class Vec
    {
        public int x = 0;
        public int z = 0;

        public void Pack(BinaryWriter writer)
        {
            writer.Write(x);
            writer.Write(z);
        }

        public void Unpack(BinaryReader reader)
        {
            x = reader.ReadInt32();
            z = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Packs as eight Int32 values (32 bytes): id, frame, side, uid and level, then the two values
    /// of pos, then tempObjId.
    /// </summary>
    public class Unit
    {
        public int id = -1;
        public int frame;
        public int side;
        public int uid;
        public int level;
        public Vec pos;
        public int tempObjId;

        public Unit()
        {
            // pos is created here so that Unpack can fill it in place; both Pack and Unpack need
            // it non-null.
            pos = new Vec();
        }

        public void Pack(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write(frame);
            writer.Write(side);
            writer.Write(uid);
            writer.Write(level);
            pos.Pack(writer);
            writer.Write(tempObjId);
        }

        public void Unpack(BinaryReader reader)
        {
            id = reader.ReadInt32();
            frame = reader.ReadInt32();
            side = reader.ReadInt32();
            uid = reader.ReadInt32();
            level = reader.ReadInt32();
            pos.Unpack(reader);
            tempObjId = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Packs as two Int32 values (8 bytes).
    /// </summary>
    public class Card
    {
        public int cardid;
        public int level;

        public void Pack(BinaryWriter writer)
        {
            writer.Write(cardid);
            writer.Write(level);
        }

        public void Unpack(BinaryReader reader)
        {
            cardid = reader.ReadInt32();
            level = reader.ReadInt32();
        }
    }

    public class User
    {
        public string userid;
        public string name;
        public int level;
        public int nation;
        public List<Card> deck = new List<Card>();

        public void Pack(BinaryWriter writer) 
		{
            // Encoding.UTF8.GetBytes throws on a null string, so userid and name must be set
            // before packing.
            byte[] useridBytes = Encoding.UTF8.GetBytes(userid);
            // The byte count is written, not the character count, because a UTF-8 character can
            // take several bytes; for example, a userid of "ab" becomes the Int32 2 followed by
            // two bytes.
            writer.Write(useridBytes.Length);
            writer.Write(useridBytes);
        
            byte[] nameBytes = Encoding.UTF8.GetBytes(name);
            writer.Write(nameBytes.Length);
            writer.Write(nameBytes);
        
            writer.Write(level);
            writer.Write(nation);
            
            writer.Write(deck.Count);
            for (int i = 0; i < deck.Count; i++) {
                deck[i].Pack(writer);
            }
		}

		public void Unpack(BinaryReader reader)
		{
			// The inner ReadInt32 reads the length prefix first, then ReadBytes takes that many
			// bytes, mirroring the layout Pack writes.
			userid = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
            name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
            level = reader.ReadInt32();
            nation = reader.ReadInt32();
            
            // Cards are appended to deck, which keeps any cards it already held.
            int deckCount = reader.ReadInt32();
            for (int i = 0; i < deckCount; i++)
            {
                Card data = new Card();
                data.Unpack(reader);
                deck.Add(data);
            }
		}
	}

    /// <summary>
    /// Packs version, then every user, then every unit, with each list led by its count.
    /// </summary>
    public class Replay
    {
        public int version;
        public List<User> users = new List<User>();
        public List<Unit> units = new List<Unit>();

        public void Pack(BinaryWriter writer)
        {
            writer.Write(version);

            writer.Write(users.Count);
            for (int i = 0; i < users.Count; i++)
                users[i].Pack(writer);

            writer.Write(units.Count);
            for (int i = 0; i < units.Count; i++)
                units[i].Pack(writer);
        }

        public void Unpack(BinaryReader reader)
        {
            version = reader.ReadInt32();

            int userCount = reader.ReadInt32();
            for (int i = 0; i < userCount; i++)
            {
                User data = new User();
                data.Unpack(reader);
                users.Add(data);
            }

            int unitCount = reader.ReadInt32();
            for (int i = 0; i < unitCount; i++)
            {
                Unit data = new Unit();
                data.Unpack(reader);
                units.Add(data);
            }
        }
    }

    /// <summary>
    /// Packs as four Int32 values (16 bytes); EndRes writes it as its last part.
    /// </summary>
    public class Reward
    {
        public int elo;
        public int winpoint;
        public int gold;
        public int crate;

        public void Pack(BinaryWriter writer) 
		{
             writer.Write(elo);
             writer.Write(winpoint);
             writer.Write(gold);
             writer.Write(crate);
        }

        public void Unpack(BinaryReader reader) 
		{
             elo = reader.ReadInt32();
             winpoint = reader.ReadInt32();
             gold = reader.ReadInt32();
             crate = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Packs version, then matchid, then the users with their full decks.
    /// </summary>
    public class CreateMatchReq
    {
        public int version;
        public int matchid;
        public List<User> users = new List<User>();

        public void Pack(BinaryWriter writer) 
		{
            writer.Write(version);
            writer.Write(matchid);
            writer.Write(users.Count);
            for (int i = 0; i < users.Count; i++)
                users[i].Pack(writer);
        }

        public void Unpack(BinaryReader reader) 
		{
            version = reader.ReadInt32();
            matchid = reader.ReadInt32();
            int userCount = reader.ReadInt32();
            for (int i = 0; i < userCount; i++)
            {
                User data = new User();
                data.Unpack(reader);
                users.Add(data);
            }
        }
    }

    /// <summary>
    /// BinaryWriter writes result as a single byte, and ReadBoolean reads it back.
    /// </summary>
    public class CreateMatchRes
    {
        public bool result;
        public int matchid;

        public void Pack(BinaryWriter writer) 
		{
            writer.Write(result);
            writer.Write(matchid);
        }

        public void Unpack(BinaryReader reader) 
		{
            result = reader.ReadBoolean();
            matchid = reader.ReadInt32();
        }
    }

    public class StartReq
    {
        public int matchid;
        public string userid;

        /// <summary>
        /// userid uses the same Int32-length UTF-8 layout as in User, so it must be non-null before
        /// packing.
        /// </summary>
        public void Pack(BinaryWriter writer)
        {
            writer.Write(matchid);
            byte[] stringBytes = Encoding.UTF8.GetBytes(userid);
            writer.Write(stringBytes.Length);
            writer.Write(stringBytes);
        }

        public void Unpack(BinaryReader reader)
        {
            matchid = reader.ReadInt32();
            userid = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
        }
    }

    public class StartRes
    {
        public bool result;
        public User user;
        
        /// <summary>
        /// user is created here so that Unpack can fill it; Pack calls user.Pack, so the user's
        /// string fields must be set first.
        /// </summary>
        public StartRes()
        {
            user = new User();
        }

        public void Pack(BinaryWriter writer)
        {
            writer.Write(result);
            user.Pack(writer);
        }

        public void Unpack(BinaryReader reader)
        {
            result = reader.ReadBoolean();
            user.Unpack(reader);
        }
    }

    /// <summary>
    /// Units in newbie are packed in full, while dead carries only Int32 values.
    /// </summary>
    public class GameReq 
	{
        public int matchid;
        public int syncframe;
        public List<Unit> newbie = new List<Unit>();
        public List<int> dead = new List<int>();
        /// <summary>
        /// The default is −1; it is written as one signed byte, so its values run from −128 to 127.
        /// </summary>
        public sbyte emoticon = -1;
        public void Pack(BinaryWriter writer) 
		{
            writer.Write(matchid);
            writer.Write(syncframe);

            writer.Write(newbie.Count);
            for (int i = 0; i < newbie.Count; i++) {
                newbie[i].Pack(writer);
            }
            
            writer.Write(dead.Count);
            for (int i = 0; i < dead.Count; i++) {
                writer.Write(dead[i]);
            }
            // The emoticon comes after both lists, so a reader must consume every list item before
            // reaching it.
            writer.Write(emoticon);
        }

        public void Unpack(BinaryReader reader) 
		{
            matchid = reader.ReadInt32();
            syncframe = reader.ReadInt32();
            
            int newbie_count = reader.ReadInt32();
            for (int i = 0; i < newbie_count; i++)
            {
                Unit data = new Unit();
                data.Unpack(reader);
                newbie.Add(data);
            }

            int dead_count = reader.ReadInt32();
            for (int i = 0; i < dead_count; i++)
            {
                int data = reader.ReadInt32();
                dead.Add(data);
            }
            emoticon = reader.ReadSByte();
        }
    }

    /// <summary>
    /// Same layout as GameReq, except that a bool result takes the place of matchid, and online and
    /// two one-byte emoticons follow the lists.
    /// </summary>
    public class GameRes
    {
        public bool result;
        public int syncframe;
        public List<Unit> newbie = new List<Unit>();
        public List<int> dead = new List<int>();
        public bool online = true;
        public sbyte emoticon1 = -1;
        public sbyte emoticon2 = -1;
        public void Pack(BinaryWriter writer) 
		{
            writer.Write(result);
            writer.Write(syncframe);

            writer.Write(newbie.Count);
            for (int i = 0; i < newbie.Count; i++) {
                newbie[i].Pack(writer);
            }

            writer.Write(dead.Count);
            for (int i = 0; i < dead.Count; i++) {
                writer.Write(dead[i]);
            }

            writer.Write(online);
            writer.Write(emoticon1);
            writer.Write(emoticon2);
        }

        public void Unpack(BinaryReader reader) 
		{
            result = reader.ReadBoolean();
            syncframe = reader.ReadInt32();

            int newbie_count = reader.ReadInt32();
            for (int i = 0; i < newbie_count; i++)
            {
                Unit data = new Unit();
                data.Unpack(reader);
                newbie.Add(data);
            }

            int dead_count = reader.ReadInt32();
            for (int i = 0; i < dead_count; i++)
            {
                int data = reader.ReadInt32();
                dead.Add(data);
            }
            online = reader.ReadBoolean();
            emoticon1 = reader.ReadSByte();
            emoticon2 = reader.ReadSByte();
        }
    }

    /// <summary>
    /// Packs as three Int32 values (12 bytes).
    /// </summary>
    public class EndReq
    {
        public int matchid;
        public int upscore;
        public int downscore;

        public void Pack(BinaryWriter writer) 
		{
            writer.Write(matchid);
            writer.Write(upscore);
            writer.Write(downscore);

        }

        public void Unpack(BinaryReader reader) 
		{
            matchid = reader.ReadInt32();
            upscore = reader.ReadInt32();
            downscore = reader.ReadInt32();

        }
    }

    public class EndRes
    {
        public bool result;
        public int upscore;
        public int downscore;
        public Reward reward;

        /// <summary>
        /// reward is created here so that Unpack can fill it in place.
        /// </summary>
        public EndRes() 
		{
            reward = new Reward();
        }

        public void Pack(BinaryWriter writer) 
		{
            writer.Write(result);
            writer.Write(upscore);
            writer.Write(downscore);
            reward.Pack(writer);
        }

        public void Unpack(BinaryReader reader) 
		{
            result = reader.ReadBoolean();
            upscore = reader.ReadInt32();
            downscore = reader.ReadInt32();
            reward.Unpack(reader);
        }
    }

    /// <summary>
    /// Fields go out interleaved: matchid, then upid and upscore, then downid and downscore.
    /// </summary>
    public class MatchEndReq
    {
        public int matchid;
        public string upid;
        public int upscore;
        public string downid;
        public int downscore;

        public void Pack(BinaryWriter writer) 
		{
            writer.Write(matchid);

            // upid and downid must be non-null, because GetBytes throws on null.
            byte[] upidBytes = Encoding.UTF8.GetBytes(upid);
            writer.Write(upidBytes.Length);
            writer.Write(upidBytes);

            writer.Write(upscore);

            byte[] downidBytes = Encoding.UTF8.GetBytes(downid);
            writer.Write(downidBytes.Length);
            writer.Write(downidBytes);

            writer.Write(downscore);
        }

        public void Unpack(BinaryReader reader) 
		{
            matchid = reader.ReadInt32();

            upid = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
            upscore = reader.ReadInt32();
            downid = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
            downscore = reader.ReadInt32();
        }
    }
}
