namespace game
{
    /// <summary>
    /// Long-range soldier that picks infantry first: the nearest human in range, else the
    /// nearest enemy.
    /// </summary>
    public class SniperUnit : SoldierUnit
    {
        public SniperUnit() : base() { }

        protected override d2.Unit GetNearestEnemy()
        {
            d2.Unit first = base.GetNearestEnemy();
            if (first == null || ((BaseUnit)first).Type == UNIT_TYPE.H)
                return first;

            foreach (d2.Unit unit in _enemiesInRange)
            {
                BaseUnit enemy = (BaseUnit)unit;
                if (enemy.Type != UNIT_TYPE.H || !CanSee(enemy))
                    continue;
                BaseUnit hit = d2.Physics.Linecast(_pos, unit._pos, TargetLayerMask, _hitPos) as BaseUnit;
                if (hit != null && hit.Side != SIDE.NONE)
                    return unit;
            }
            return first;
        }
    }
}
