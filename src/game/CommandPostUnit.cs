/*
 * Runs a repeating spawn timer on a static unit. OnPlaceEnd starts the timer. Each OnStop reports
 * progress to the view as a percentage of _fireCoolFrame and restarts the timer once the cooldown
 * has passed. No unit is created in this code when the timer restarts.
 */
namespace game
{
    public class CommandPostUnit : StaticUnit
    {
        private int _lastSpawnFrame;

        public CommandPostUnit()
        {
        }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            _destroyDelayFrame = 25;
        }

        protected override void OnPlaceEnd()
        {
            base.OnPlaceEnd();

            _lastSpawnFrame = GameLogic.Frame;
        }

        protected override void OnStop()
        {
            int elapsedFrame = GameLogic.Frame - _lastSpawnFrame;
            // The percentage is integer math: cooldown 250 and 125 frames elapsed gives 50.
            // _fireCoolFrame must not be zero.
            _view.OnFire((elapsedFrame * 100) / _props._fireCoolFrame, 0, 0, null);
            if (elapsedFrame < _props._fireCoolFrame)
            {
                return;
            }

            _lastSpawnFrame = GameLogic.Frame;
        }

        protected override void OnDie(ATTACK_TYPE attackType)
        {
            base.OnDie(attackType);
        }
    }
}
