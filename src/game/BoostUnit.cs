namespace game
{
    /// <summary>
    /// Barrack or factory: while it stands, its side's infantry (barrack) or vehicles (factory)
    /// deal one boost level more damage.
    /// </summary>
    public class BoostUnit : StaticUnit
    {
        private UNIT_TYPE _boostType;

        public BoostUnit() { }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            _boostType = (_props._uid == UID.Barrack) ? UNIT_TYPE.H : UNIT_TYPE.M;
            Damage.AddBoost(_side, _boostType, 1);
            _destroyDelayFrame = 25;
        }

        protected override void OnDie(ATTACK_TYPE attackType)
        {
            base.OnDie(attackType);
            Damage.AddBoost(_side, _boostType, -1);
        }
    }
}
