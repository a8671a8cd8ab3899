/*
 * Builds rows of localized key, value and third-column text that show a unit's stats. Get caps
 * both levels at CONSTANT.MAX_LEVEL and looks up Props for each. It then adds TYPE, ATTACK TYPE
 * and create cooltime rows and picks a fixed set of stat rows by UID through the Add helpers.
 * Every helper appends to the one static s_list, and Get and GetNameAndDetail both clear and
 * return that same list, so each call overwrites the rows a caller got from the previous call. Hp
 * and damage are scaled down by DIV_HP_DMG in ToDivided, and frame counts become seconds by
 * dividing by CONSTANT.FPS.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using d2;

namespace game
{
    public class StatDisplay
    {
        /// <summary>
        /// This is the shared output buffer for every builder here, so callers that keep rows
        /// across calls need to copy them.
        /// </summary>
        public static List<StatDisplay> s_list = new List<StatDisplay>();
        public string key;
        public string val;
        /// <summary>
        /// The helpers fill this third column with "0", or with an empty string for plain text
        /// rows.
        /// </summary>
        public string up;

        /// <summary>
        /// This array runs parallel to HITTER_TYPES because AddDamage pairs entries by index, so
        /// both arrays must keep the same length and order; index 0, for example, pairs the human
        /// label with UNIT_TYPE.H.
        /// </summary>
        static string[] DAMAGE_KEYS = { "DAMAGE to HUMAN", "DAMAGE to VEHICLE", "DAMAGE to BUILDING" };
        static UNIT_TYPE[] HITTER_TYPES = { UNIT_TYPE.H, UNIT_TYPE.M, UNIT_TYPE.B };

        /// <summary>
        /// The divisor that turns stored hp and damage into displayed numbers.
        /// </summary>
        const int DIV_HP_DMG = 10;

        public StatDisplay(string k, string v, string u)
        {
            key = k;
            val = v;
            up = u;
        }

        public static List<StatDisplay> Get(UID uid, int level, int nextLevel)
        {
            s_list.Clear();
            // Both levels are capped before the Props lookups, so a level past the maximum shows
            // the maximum level's stats.
            level = System.Math.Min(level, CONSTANT.MAX_LEVEL);
            nextLevel = System.Math.Min(nextLevel, CONSTANT.MAX_LEVEL);
            Props cur = Stat.Get(uid, level);
            Props next = Stat.Get(uid, nextLevel);

            // A unit type not listed adds no TYPE row, and the value text is localized too because
            // Add(string, string) passes it through LGet.
            switch (cur._type)
            {
                case UNIT_TYPE.H: Add("TYPE", "HUMAN"); break;

                case UNIT_TYPE.M: Add("TYPE", "VEHICLE"); break;

                case UNIT_TYPE.B: Add("TYPE", "BUILDING"); break;

                case UNIT_TYPE.A: Add("TYPE", "AIR"); break;

                case UNIT_TYPE.E: Add("TYPE", "ETC"); break;

                default: break;
            }

            // This switch has no default branch, so an attack type not listed adds no ATTACK TYPE
            // row.
            switch (cur._attackType)
            {
                case ATTACK_TYPE.N: Add("ATTACK TYPE", "NONE"); break;

                case ATTACK_TYPE.G: Add("ATTACK TYPE", "GUN"); break;

                case ATTACK_TYPE.C: Add("ATTACK TYPE", "CANNON"); break;

                case ATTACK_TYPE.E: Add("ATTACK TYPE", "EXPLOSIVE"); break;

                case ATTACK_TYPE.F: Add("ATTACK TYPE", "FLAME"); break;

                case ATTACK_TYPE.D: Add("ATTACK TYPE", "GRENADE"); break;

                case ATTACK_TYPE.S: Add("ATTACK TYPE", "SNIPER"); break;
            }
            // Convert.ToSingle keeps the fraction, so the row reads in tenths of a second rather
            // than whole seconds.
            Add("CREATE COOLTIME", Convert.ToSingle(cur._createCoolFrame) / CONSTANT.FPS);

            // Each group adds its rows in a fixed order, which is the order they are displayed in,
            // and a UID not listed keeps only the rows added above.
            switch (uid)
            {
                case UID.US_M10:
                case UID.US_M4E8:
                case UID.US_M26:
                case UID.US_M4A3:
                case UID.German_StugIV:
                case UID.German_Panther:
                case UID.German_Tiger:
                case UID.German_KingTiger:
                    {
                        AddHp(cur._hp, next._hp);
                        AddDamage(uid, cur, next);
                        Add("MAX RANGE", cur._maxRange);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        // AddPlaceTime takes an int, so the place time shows as a whole number of
                        // seconds.
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("SPEED", cur._speed);
                        Add("FIRE COOLTIME", Convert.ToSingle(cur._fireCoolFrame) / CONSTANT.FPS);
                    }
                    break;

                case UID.US_Truck:
                case UID.German_Truck:
                    {
                        AddHp(cur._hp, next._hp);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("SPEED", cur._speed);
                        // The deploy count here is a fixed 6 rather than a value read from Props.
                        Add("DEPLOY UNIT COUNT", 6);
                    }
                    break;

                case UID.US_M3:
                case UID.German_Sdkfz251:
                    {
                        AddHp(cur._hp, next._hp);
                        AddDamage(uid, cur, next);
                        Add("MAX RANGE", cur._maxRange);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("SPEED", cur._speed);
                        Add("FIRE COOLTIME", Convert.ToSingle(cur._fireCoolFrame) / CONSTANT.FPS);
                        Add("DEPLOY UNIT COUNT", 4);
                    }
                    break;

                case UID.US_Infantry:
                case UID.German_Infantry:
                case UID.US_Captain:
                case UID.German_Captain:
                case UID.US_Support:
                case UID.German_Support:
                case UID.US_Rocket:
                case UID.German_Rocket:
                case UID.US_Grenade:
                case UID.German_Grenade:
                case UID.US_Flame:
                case UID.German_Flame:
                case UID.US_Sniper:
                case UID.German_Sniper:
                    {
                        AddHp(cur._hp, next._hp);
                        AddDamage(uid, cur, next);
                        Add("MAX RANGE", cur._maxRange);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("SPEED", cur._speed);
                        Add("FIRE COOLTIME", Convert.ToSingle(cur._fireCoolFrame) / CONSTANT.FPS);
                    }
                    break;

                case UID.US_Nest:
                case UID.German_Nest:
                case UID.MGBunker:
                case UID.ATBunker:
                    {
                        AddHp(cur._hp, next._hp);
                        AddDamage(uid, cur, next);
                        Add("MAX RANGE", cur._maxRange);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("FIRE COOLTIME", Convert.ToSingle(cur._fireCoolFrame) / CONSTANT.FPS);
                    }
                    break;

                case UID.Mine:
                    {
                        AddDamage(uid, cur, next);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        // Mines show damage but get no HP row, because AddHp is not called for
                        // them.
                        Add("RADIUS", cur._radius);
                    }
                    break;

                case UID.Mortar:
                case UID.Howitzer:
                    {
                        AddHp(cur._hp, next._hp);
                        AddDamage(uid, cur, next);
                        Add("MIN RANGE", cur._minRange);
                        Add("MAX RANGE", cur._maxRange);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("FIRE COOLTIME", Convert.ToSingle(cur._fireCoolFrame) / CONSTANT.FPS);
                        Add("RADIUS", cur._radius);
                    }
                    break;

                case UID.US_Infantry9:
                case UID.German_Infantry9:
                case UID.US_Captain5:
                case UID.German_Captain5:
                case UID.US_Sniper2:
                case UID.German_Sniper2:
                    {
                        AddHp(cur._hp, next._hp);
                        AddDamage(uid, cur, next);
                        Add("MAX RANGE", cur._maxRange);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("SPEED", cur._speed);
                        Add("FIRE COOLTIME", Convert.ToSingle(cur._fireCoolFrame) / CONSTANT.FPS);
                    }
                    break;

                case UID.Smoke:
                    {
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        // Smoke and flare show a LIFE row, built from _lifeFrame, in place of HP
                        // and damage rows.
                        AddLifeByLevel(uid, cur, next);
                        Add("RADIUS", cur._radius);
                    }
                    break;

                case UID.Flare:
                    {
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        AddLifeByLevel(uid, cur, next);
                        Add("RADIUS", cur._radius);
                    }
                    break;

                case UID.WatchTower:
                    {
                        AddHp(cur._hp, next._hp);
                        AddDamage(uid, cur, next);
                        Add("MAX RANGE", cur._maxRange);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("FIRE COOLTIME", Convert.ToSingle(cur._fireCoolFrame) / CONSTANT.FPS);
                    }
                    break;

                case UID.US_Airborne:
                case UID.German_Airborne:
                    {
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        // Airborne units list no hp, damage or speed, and their deploy count is a
                        // fixed 6.
                        Add("DEPLOY UNIT COUNT", 6);
                    }
                    break;

                case UID.US_Fighter:
                case UID.German_Fighter:
                case UID.US_FighterBomb:
                case UID.German_FighterBomb:
                    {
                        AddDamage(uid, cur, next);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        Add("RADIUS", cur._radius);
                    }
                    break;

                case UID.Barrack:
                case UID.Factory:
                    {
                        AddHp(cur._hp, next._hp);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                    }
                    break;

                case UID.CommandPost:
                    {
                        AddHp(cur._hp, next._hp);
                        Add("SIGHT", cur._sight);
                        Add("UNIT COUNT", cur._unitCount);
                        Add("COST", cur._coin);
                        AddPlaceTime(cur._placeFrame / CONSTANT.FPS);
                        // The command post reuses _fireCoolFrame as its deploy interval and
                        // _damage as its deploy amount.
                        Add("DEPLOY TIME", cur._fireCoolFrame / CONSTANT.FPS);
                        Add("DEPLOY AMOUNT", cur._damage);
                    }
                    break;

                case UID.Artillery:
                    {
                        AddDamage(uid, cur, next);
                        // Artillery rows use a fixed unit count and a place time of 1 second
                        // instead of the Props values.
                        Add("UNIT COUNT", 3);
                        Add("COST", cur._coin);
                        AddPlaceTime(1);
                        Add("RADIUS", cur._radius);
                    }
                    break;
                    
                case UID.ArtilleryLight:
                    {
                        AddDamage(uid, cur, next);
                        Add("UNIT COUNT", 1);
                        Add("COST", cur._coin);
                        AddPlaceTime(1);
                        Add("RADIUS", cur._radius);
                    }
                    break;

                default: break;
            }

            return s_list;
        }

        public static void Add(string key, string cur)
        {
            // Both key and value go through localization, so the value must itself be a
            // localization key, as with "HUMAN" or "GUN" above.
            s_list.Add(new StatDisplay(LGet(key), LGet(cur), string.Empty));
        }

        public static void Add(string key, int cur, int next = 0)
        {
            // The value is printed as a plain integer and the third column is "0".
            s_list.Add(new StatDisplay(LGet(key), Convert.ToString(cur), "0"));
        }

        /// <summary>
        /// Only the three listed keys produce a row, and any other key passed to this overload adds
        /// nothing. The value is formatted to one decimal place, so 1.5 shows as "1.5" followed by
        /// the localized SEC word.
        /// </summary>
        public static void Add(string key, float cur)
        {
            switch (key)
            {
                case "LIFE":
                case "FIRE COOLTIME":
                case "CREATE COOLTIME":
                    {
                        s_list.Add(new StatDisplay(LGet(key), string.Format("{0:0.0}", cur) + ' ' + LGet("SEC"), Convert.ToString(0)));
                    }
                    break;

                default: break;
            }
        }

        public static void AddPlaceTime(int cur)
        {
            s_list.Add(new StatDisplay(LGet("PLACE TIME"), Convert.ToString(cur) + ' ' + LGet("SEC"), Convert.ToString(0)));
        }

        /// <summary>
        /// Shows a decimal only when one is needed: 125 has remainder 5 and becomes "12.5", while
        /// 120 has none and becomes "12" through integer division.
        /// </summary>
        static string ToDivided(int rhs)
        {
            if (rhs % DIV_HP_DMG > 0)
            {
                return string.Format("{0:0.0}", Convert.ToSingle(rhs) / DIV_HP_DMG);
            }

            return Convert.ToString(rhs / DIV_HP_DMG);
        }

        /// <summary>
        /// Adds one row per target category, each showing the damage the current-level Props deal
        /// to that unit type, scaled by ToDivided.
        /// </summary>
        public static void AddDamage(UID uid, Props cur, Props next)
        {
            for (int i = 0; i < DAMAGE_KEYS.Length; ++i)
            {
                // Damage.GetDamage takes the amount from cur and the target type paired with this
                // label.
                int dmg = Damage.GetDamage(cur, HITTER_TYPES[i]);
                s_list.Add(new StatDisplay(LGet(DAMAGE_KEYS[i]), ToDivided(dmg), "0"));
            }
        }

        public static void AddHp(int cur, int next = 0)
        {
            // Hp is scaled by ToDivided in the same way as damage.
            s_list.Add(new StatDisplay(LGet("HP"), ToDivided(cur), "0"));
        }

        public static void AddLifeByLevel(UID uid, Props cur, Props next)
        {
            // Life is shown in seconds with one decimal, computed as _lifeFrame divided by
            // CONSTANT.FPS.
            s_list.Add(new StatDisplay(LGet("LIFE"), string.Format("{0:0.0}", Convert.ToSingle(cur._lifeFrame) / CONSTANT.FPS) + " " + LGet("SEC"), "0"));
        }

        /// <summary>
        /// Clears the shared list and fills it with two rows keyed by the plain strings "name" and
        /// "detail". Their values are localized from keys built on the UID's enum name, such as
        /// "UNIT_" followed by that name.
        /// </summary>
        public static List<StatDisplay> GetNameAndDetail(UID uid)
        {
            s_list.Clear();
            string uidStr = uid.ToString();
            s_list.Add(new StatDisplay("name", LGet("UNIT_" + uidStr), string.Empty));
            s_list.Add(new StatDisplay("detail", LGet("DETAIL_" + uidStr), string.Empty));

            return s_list;
        }

        /// <summary>
        /// Every key and value in this class is passed through Localization.Get here.
        /// </summary>
        public static string LGet(string rhs)
        {
            return Localization.Get(rhs);
        }
    }
}
