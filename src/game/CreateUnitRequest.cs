/*
 * Holds the data for one pending unit creation: uid, side, props and position.
 */
namespace game
{
    public struct CreateUnitRequest
    {
        public UID _uid;
        public SIDE _side;
        public Props _props;
        public d2.Vector _pos;

        public CreateUnitRequest(UID uid, SIDE side, Props props, d2.Vector pos)
        {
            _uid = uid;
            _side = side;
            _props = props;
            // Stores a new Vector built from pos instead of keeping the caller's reference.
            _pos = new d2.Vector(pos);
        }
    }
}
