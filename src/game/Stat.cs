/*
 * Keeps one Props per UID in an array indexed by the enum value, filled by LoadData from a packed
 * stat.Stats blob. GetRef hands out the stored instance itself, so changes to it reach every later
 * call, while GetNew and Get return copies, Get also setting the level and scaling hp and damage.
 */
using System;
using System.IO;

namespace game
{
    /// <summary>
    /// Balance table by UID, loaded from stat.Stats records. Get scales hp and damage by 10% per
    /// level above 1.
    /// </summary>
    public static class Stat
    {
        private static Props[] _props = new Props[(int)UID.Size];

        public static bool LoadData(byte[] bytes)
        {
            stat.Stats stats = new stat.Stats();
            stats.Unpack(new BinaryReader(new MemoryStream(bytes)));
            // A fresh array, so a reload drops old entries and any UID with no record stays null.
            _props = new Props[(int)UID.Size];

            foreach (stat.Stat s in stats.stats)
            {
                UID uid, deploy;
                UNIT_TYPE type;
                ATTACK_TYPE attackType;
                SPAWN_RECT_TYPE rectType;
                SPAWN_CIRCLE_TYPE circleType;
                // One record with an unknown or undefined name aborts with false, leaving _props
                // holding only the records read before it.
                if (!ConvertStrToEnum(s.uid, out uid) || !ConvertStrToEnum(s.type, out type) || !ConvertStrToEnum(s.attackType, out attackType)
                    || !ConvertStrToEnum(s.spawnRectType, out rectType) || !ConvertStrToEnum(s.spawnCircleType, out circleType))
                    return false;
                // The result is ignored, so a bad deploy name leaves deploy at the default UID
                // value.
                ConvertStrToEnum(s.deploy, out deploy);
                // "US_" prefixes give USA, "German_" prefixes give DEU, and every other uid gets
                // ALL.
                NATION nation = s.uid.StartsWith("US_") ? NATION.USA : (s.uid.StartsWith("German_") ? NATION.DEU : NATION.ALL);

                // s.width is passed for both of the first two size arguments.
                _props[(int)uid] = new Props(uid, type, attackType, s.width, s.width, s.hp, s.damage, s.speed, s.rotateSpeed, s.minRange,
                    s.maxRange, s.sight, s.fireCoolFrame, s.radius, s.unitCount, s.lifeFrame, s.coin, rectType,
                    circleType, s.placeTime, s.createCoolTime, s.weight, s.price, s.unitPopulation, s.buildingPopulation,
                    deploy, nation);
            }
            return true;
        }

        public static Props Get(UID uid, int level)
        {
            Props props = GetNew(uid);
            props._level = level;
            // Level 1 keeps the base value (factor 100); level 3 gives factor 120, so hp 500
            // becomes 500 * 120 / 100 = 600.
            props._hp = props._hp * (90 + level * 10) / 100;
            props._damage = props._damage * (90 + level * 10) / 100;
            return props;
        }

        public static Props GetRef(UID uid)
        {
            return _props[(int)uid];
        }

        public static Props GetNew(UID uid)
        {
            return new Props(_props[(int)uid]);
        }

        public static bool ConvertStrToEnum<T>(string s, out T value) where T : struct
        {
            // Enum.TryParse also accepts numeric strings and comma-joined names; IsDefined then
            // rejects any value that is not a single member of T.
            return Enum.TryParse(s, out value) && Enum.IsDefined(typeof(T), value);
        }
    }
}
