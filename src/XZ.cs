/// <summary>
/// A squad member's x/z offset from the drop point, in Unity units.
/// </summary>
public struct XZ {
    public float x;
    public float z;

    public XZ(float x, float z) {
        this.x = x;
        this.z = z;
    }
}
