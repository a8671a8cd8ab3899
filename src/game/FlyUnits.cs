/*
 * Defines two short-lived air units that follow a fixed frame script. Each Update sends the
 * position to the view. On one set frame the unit fires once, dealing splash damage at its
 * position to opposing layers. It dies when its counter reaches 100. The classes differ only in
 * the fire frame: 65 for the bomber and 24 for the fighter. Position is not changed in this code.
 */
namespace game
{
    public class FighterBombUnit : BaseUnit
    {
        private const int LIFE_FRAME = 100;
        private const int FIRE_FRAME = 65;

        private int _curFrame;

        public FighterBombUnit() { } 

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            _view = view;
            _props = props;
            _side = side;

            Initialize(id, 1 << (int)_side, pos, GetRotationBySide(_side), _props._width, _props._height, false);
            _curFrame = 0;
            _damage = new Damage(this);
        }

        public override void Update()
        {
            // Game over freezes the frame counter.
            if (Mission.GameOver)
            {
                return;
            }
            _view.OnMove(_pos, _altitude);

            // _curFrame starts at 0 and grows after each update, so the bomber fires on its 66th
            // update and dies on its 101st; Die returns before the increment.
            if (_curFrame == FIRE_FRAME)
            {
                Fire();
            }
            else if (_curFrame >= LIFE_FRAME)
            {
                Die(ATTACK_TYPE.N);
                return;
            }

            ++_curFrame;
        }

        protected override void Fire()
        {
            // Splash uses _props._radius around the current position; the view gets zero
            // arguments.
            SplashDamage(_pos, _props._radius, OppLayerMask);
            _view.OnFire(0, 0, 0, null);
        }
    }

    public class FighterUnit : BaseUnit
    {
        private const int LIFE_FRAME = 100;
        private const int FIRE_FRAME = 24;

        private int _curFrame;

        public FighterUnit() { } 

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            _view = view;
            _props = props;
            _side = side;

            Initialize(id, 1 << (int)_side, pos, GetRotationBySide(_side), _props._width, _props._height, false);
            _curFrame = 0;
            _damage = new Damage(this);
        }

        public override void Update()
        {
            if (Mission.GameOver)
            {
                return;
            }
            _view.OnMove(_pos, _altitude);

            // Fires on the 25th update, since the counter starts at 0.
            if (_curFrame == FIRE_FRAME)
            {
                Fire();
            }
            else if (_curFrame >= LIFE_FRAME)
            {
                Die(ATTACK_TYPE.N); 
                return;
            }

            ++_curFrame;
        }

        protected override void Fire()
        {
            SplashDamage(_pos, _props._radius, OppLayerMask);
            _view.OnFire(0, 0, 0, null);
        }
    }
}
