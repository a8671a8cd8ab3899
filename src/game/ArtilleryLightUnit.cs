/*
 * One-shot strike that fires a howitzer shell at a fixed point picked by side. Update counts
 * frames and fires when the counter reaches 25. The unit then dies once _lifeFrame drops below
 * zero, after Fire has stretched it to cover the shell's flight.
 */
namespace game {
public class ArtilleryLightUnit : BaseUnit {
    public const int ARTILLERY_SPEED = 45;

    private const int FIRE_1_FRAME = 25;
    private static d2.Vector[] FIRE_POS = new d2.Vector[] {
        new d2.Vector(0, 2400),
        new d2.Vector(0, -2400),
    };

    private Props _shellProps;

    private int _lifeFrame;

    public ArtilleryLightUnit() {
    }

    public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view) {
        _view = view;
        _props = props;
        _side = side;

        _lastFireFrame = 0;
        // Side index 0 or 1 picks the target, and other values index past this two-entry array.
        _hitPos = FIRE_POS[(int)side];

        Initialize(id, 1 << (int)_side, pos, GetRotationBySide(_side), _props._width, _props._height, false);

        _shellProps = new Props(props);
        _shellProps._uid = UID.HowitzerShell;
        _shellProps._sight = 0;
    }

    protected override void OnInitEnd() {
        // _lifeFrame reaches 0 on the same call that fires, so without the extension in Fire the
        // unit would die on the following call.
        _lifeFrame = FIRE_1_FRAME;
    }

    public override void Update() {
        if (Mission.GameOver) {
            return;
        }

        if (_lastFireFrame == FIRE_1_FRAME) {
            Fire();
        }

        if (_lifeFrame < 0) {
            Die(ATTACK_TYPE.N);
            return;
        }

        _lastFireFrame++;
        _lifeFrame--;
    }

    protected override void Fire() {
        int distance = _hitPos.Distance(_pos);
        // Example: distance 2400 at speed 45 gives 53 frames by integer division, so _lifeFrame
        // becomes 53.
        int frame = distance / ARTILLERY_SPEED;

        if (frame > _lifeFrame) {
            _lifeFrame = frame;
        }

        GameLogic.EnqueueCreateUnit(UID.HowitzerShell, _side, new BallisticProps(_shellProps, _pos, ARTILLERY_SPEED),
            _hitPos);

        _view.OnFire(0, 0, 0, null);
    }
}
}
