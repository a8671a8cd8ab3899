/*
 * Interfaces linking game units to their views: a factory creates a view by UID or name, and each
 * view receives placement, movement, combat, death and visibility callbacks.
 */
using d2;

namespace game
{
    public interface IReceiver
    {
        void OnMessage(object obj);
    }
    public interface IUnitView
    {
        void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude);
        void OnPlacing(int percent);
        void OnMove(Vector pos, int altitude);
        void OnStop(Vector pos);
        void OnRotate(int rotation, int turretRotation);
        void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos);
        void OnDie(ATTACK_TYPE attackType);
        void OnDestroyUnit();
        void OnHit(int hp, int curHp, int damage);
        void OnSetState(BaseUnit.STATE state);
        void OnShow();
        void OnHide();
    }
    public interface IUnitViewFactory
    {
        /// <summary>
        /// Two overloads let a view be created either from a UID or from a name string.
        /// </summary>
        IUnitView OnCreate(UID uid);
        IUnitView OnCreate(string name);
    }
}
