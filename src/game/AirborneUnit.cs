/*
 * Transport unit that lives a fixed number of frames, then dies and drops six friendly units in
 * two rows of three. Init picks the squad from the props uid and prepares a stat copy for each
 * member with place frame zero. OnDie places members 100 apart, adds each to the population and
 * queues its creation through GameLogic.
 */
using d2;

namespace game {
public class AirborneUnit : BaseUnit {
    private const int AIRBORNE_LIFE_FRAME = 75;

    private int _lifeFrame;

    private UID[] _unitUids;
    private Props[] _unitProps;

    public AirborneUnit() {
    }

    public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view) {
        _view = view;
        _props = props;
        _side = side;

        // The layer mask is the bit for the side index, and this is the mask that physics queries
        // AND against.
        Initialize(id, 1 << (int)_side, pos, GetRotationBySide(_side), _props._width, _props._height, false);

        _lifeFrame = AIRBORNE_LIFE_FRAME;

        // Only the two airborne uids fill _unitUids. Any other uid leaves it null, and the Length
        // read below then throws.
        switch (_props._uid) {
            case UID.German_Airborne:
                _unitUids = new UID[] {
                    UID.German_Infantry, UID.German_Infantry, UID.German_Captain, UID.German_Captain,
                    UID.German_Grenade, UID.German_Rocket
                };
                break;
            case UID.US_Airborne:
                _unitUids = new UID[] {
                    UID.US_Infantry, UID.US_Infantry, UID.US_Captain, UID.US_Captain,
                    UID.US_Grenade, UID.US_Rocket
                };
                break;
        }

        _unitProps = new Props[_unitUids.Length];

        for (int i = 0; i < _unitUids.Length; ++i) {
            _unitProps[i] = Stat.GetNew(_unitUids[i]);
            _unitProps[i]._placeFrame = 0;
        }
    }

    public override void Update() {
        if (Mission.GameOver) {
            return;
        }

        // With 75 frames, Update decrements 75 times and calls Die on the 76th call, unless the
        // game is over.
        if (_lifeFrame <= 0) {
            Die(ATTACK_TYPE.N);
            return;
        }

        --_lifeFrame;
    }

    protected override void OnDie(ATTACK_TYPE attackType) {
        base.OnDie(attackType);

        d2.Vector pos = new d2.Vector(_pos);
        pos._x -= 100;
        CreateUnit(0, pos);

        pos._x += 100;
        CreateUnit(1, pos);

        pos._x += 100;
        CreateUnit(2, pos);

        // The second row shifts 100 in y, negative for SIDE.DOWN.
        pos._y += _side == SIDE.DOWN ? -100 : 100;
        // x steps back from +100 to -100, so both rows use offsets -100, 0 and +100.
        pos._x -= 200;
        CreateUnit(3, pos);

        pos._x += 100;
        CreateUnit(4, pos);

        pos._x += 100;
        CreateUnit(5, pos);
    }

    protected void CreateUnit(int idx, d2.Vector pos) {
        AddPopulation(_side, _unitProps[idx], 1);
        GameLogic.EnqueueCreateUnit(_unitUids[idx], _side, _unitProps[idx], pos);
    }
}
}
