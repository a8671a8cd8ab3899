using game;

/// <summary>
/// One deploy, created when GameLogic.Frame reaches its frame. tempObjId names the placement
/// preview that the new unit replaces (-1 for none).
/// </summary>
public class NewUnit
{
    public int frame;
    public UID uid;
    public SIDE side;
    public int level;
    public d2.Vector pos;
    public int tempObjId;

    public NewUnit(int frame, UID uid, SIDE side, int level, d2.Vector pos, int tempObjId)
    {
        this.frame = frame;
        this.uid = uid;
        this.side = side;
        this.level = level;
        this.pos = pos;
        this.tempObjId = tempObjId;
    }
}
