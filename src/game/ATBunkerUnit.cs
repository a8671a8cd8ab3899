namespace game
{
    /// <summary>
    /// Anti-tank bunker: the MG bunker's fan, but it takes only vehicles and fires single shots.
    /// </summary>
    public class ATBunkerUnit : MGBunkerUnit
    {
        public ATBunkerUnit() : base() { }

        protected override d2.Unit GetNearestEnemy()
        {
            OverlapFan(_pos, _minPos, _maxPos, _minAngle, _maxAngle, _props._maxRange, OppLayerMask, _enemiesInRange);

            foreach (d2.Unit unit in _enemiesInRange)
            {
                BaseUnit enemy = (BaseUnit)unit;
                if (enemy.Type == UNIT_TYPE.M && enemy.GetVisibleBySide(_side))
                    return unit;
            }
            return null;
        }

        protected override void Fire()
        {
            FireSingle();
        }
    }
}
