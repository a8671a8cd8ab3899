/*
 * Half-track that fires in bursts through FireMulti and releases a four-man squad when it dies.
 * Init builds on MobileUnit setup, sets a 25-frame destroy delay and picks the squad and burst
 * size from the uid. Each squad member gets a stat copy with place frame zero.
 */
using d2;

namespace game {
public class ArmoredGunUnit : MobileUnit {
    private UID[] _unitUids;
    private Props[] _unitProps;

    public ArmoredGunUnit() {
    }

    public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view) {
        base.Init(id, pos, side, props, view);

        _destroyDelayFrame = 25;

        // Other uids leave _unitUids null, and Init then throws at the Length read.
        switch (_props._uid) {
            case UID.German_Sdkfz251:
                _unitUids = new[] { UID.German_Infantry, UID.German_Infantry, UID.German_Captain, UID.German_Grenade };
                _multiFireSize = 5;
                break;
            case UID.US_M3:
                _unitUids = new[] { UID.US_Infantry, UID.US_Infantry, UID.US_Captain, UID.US_Grenade };
                _multiFireSize = 5;
                break;
        }

        _unitProps = new Props[_unitUids.Length];

        for (int i = 0; i < _unitUids.Length; ++i) {
            _unitProps[i] = Stat.GetNew(_unitUids[i]);
            _unitProps[i]._placeFrame = 0;
        }
    }

    protected override void Fire() {
        FireMulti();
    }

    protected override void OnDie(ATTACK_TYPE attackType) {
        base.OnDie(attackType);

        switch (_props._uid) {
            case UID.German_Sdkfz251:
            case UID.US_M3:
                d2.Vector pos = new d2.Vector(_pos);
                pos._x -= 100;
                CreateUnit(0, pos);

                pos._x += 100;
                CreateUnit(1, pos);

                pos._x += 100;
                CreateUnit(2, pos);

                pos._y += _side == SIDE.DOWN ? -100 : 100;
                // First row offsets are -100, 0 and +100 in x. The fourth unit sits at x offset 0
                // in the second row, 100 away in y.
                pos._x -= 100;
                CreateUnit(3, pos);
                break;
        }
    }

    protected void CreateUnit(int idx, d2.Vector pos) {
        // Population is counted before the creation is queued.
        AddPopulation(_side, _unitProps[idx], 1);
        GameLogic.EnqueueCreateUnit(_unitUids[idx], _side, _unitProps[idx], pos);
    }
}
}
