namespace game
{
    /// <summary>
    /// A shell on a parabola from where it was spawned to its BallisticProps target, in
    /// distance / speed frames; it cannot be hit, and on landing it damages enemies within its
    /// radius and dies.
    /// </summary>
    public class BallisticUnit : BaseUnit
    {
        private d2.Vector _start;
        private d2.Vector _target;
        private int _flightFrame;
        private int _curFrame;

        public BallisticUnit() { }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            _view = view;
            _props = props;
            _side = side;
            _target = ((BallisticProps)props)._target;

            Initialize(id, 1 << (int)_side, pos, d2.Physics.LookRotation(pos, _target), _props._width, _props._height, false);
            _start = new d2.Vector(pos);
            _flightFrame = System.Math.Max(_start.Distance(_target) / _props._speed, 1);
            _curFrame = 0;
            _damage = new Damage(this);
        }

        protected override void OnInitEnd()
        {
            _view.OnFire(_rotation, 0, 0, null);
        }

        public override void Update()
        {
            if (Mission.GameOver)
                return;

            ++_curFrame;
            _pos.Set(_start._x + (_target._x - _start._x) * _curFrame / _flightFrame,
                _start._y + (_target._y - _start._y) * _curFrame / _flightFrame);
            // Height of a throw that lands after _flightFrame frames under GravityPerFrame.
            _altitude = -d2.Physics.GravityPerFrame * _curFrame * (_flightFrame - _curFrame) / 2;
            _view.OnMove(_pos, _altitude);

            if (_curFrame >= _flightFrame)
            {
                SplashDamage(_pos, _props._radius, OppLayerMask);
                Die(ATTACK_TYPE.E);
            }
        }
    }
}
