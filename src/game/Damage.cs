namespace game
{
    /// <summary>
    /// Damage a unit deals: its _damage scaled by a percentage for attack type against target
    /// type, plus 10% per boost level of its side and type (barracks boost H, factories M).
    /// </summary>
    public class Damage
    {
        // Rows ATTACK_TYPE N, G, C, E, F, D, S; columns UNIT_TYPE H, M, B, A, E.
        private static readonly int[,] RATE = new int[,] {
            { 100, 100, 100, 100, 100 },
            { 100,  10,  20, 100, 100 },
            {  50, 100, 100, 100, 100 },
            { 100,  70,  70, 100, 100 },
            { 150,  30,  60, 100, 100 },
            { 100,  50,  80, 100, 100 },
            { 100,   5,  10, 100, 100 },
        };
        private static int[,] _boost = new int[2, 5];

        private BaseUnit _owner;

        public Damage(BaseUnit owner)
        {
            _owner = owner;
        }

        public ATTACK_TYPE AttackType { get { return _owner.GetProps()._attackType; } }

        public static void ClearBoost()
        {
            _boost = new int[2, 5];
        }

        public static void AddBoost(SIDE side, UNIT_TYPE type, int delta)
        {
            _boost[(int)side, (int)type] += delta;
        }

        public static int GetBoost(SIDE side, UNIT_TYPE type)
        {
            if (side == SIDE.NONE)
                return 0;
            return System.Math.Min(_boost[(int)side, (int)type], CONSTANT.MAX_BOOST);
        }

        public static int GetDamage(Props attacker, UNIT_TYPE targetType)
        {
            return attacker._damage * RATE[(int)attacker._attackType, (int)targetType] / 100;
        }

        public int GetDamage(UNIT_TYPE targetType)
        {
            return GetDamage(_owner.GetProps(), targetType) * (10 + GetBoost(_owner.Side, _owner.Type)) / 10;
        }
    }
}
