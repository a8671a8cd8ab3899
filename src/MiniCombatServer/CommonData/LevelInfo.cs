/*
 * One row of per-level player data: required exp, hit points and rewards.
 */
using Zallelor;

namespace MiniCombatServer.CommonData
{
    public class LevelInfo
    {
        public int Level;
        public int Exp;
        public int HeadquarterHp;
        public int DefenceHp;
        public int Gold;
        public int Gem;
    }
}
