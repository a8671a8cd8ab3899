namespace d2 {
/// <summary>
/// Integer 2D point or offset in world units. A reference type: units share and pass it around,
/// and null stands for "no position" in view calls.
/// </summary>
public class Vector {
    public int _x;
    public int _y;

    public Vector() {
    }

    public Vector(int x, int y) {
        _x = x;
        _y = y;
    }

    public Vector(Vector rhs) {
        _x = rhs._x;
        _y = rhs._y;
    }

    public void Set(int x, int y) {
        _x = x;
        _y = y;
    }

    public void Set(Vector v) {
        _x = v._x;
        _y = v._y;
    }

    /// <summary>
    /// length * (cos, sin) of the rotation, truncated toward zero.
    /// </summary>
    public void SetByRotation(int rotation, int length) {
        _x = length * Math.CosInt(rotation) / Math.ONE;
        _y = length * Math.Sin(rotation) / Math.ONE;
    }

    public void SetByRotation(int rotation, int length, Vector origin) {
        SetByRotation(rotation, length);
        _x += origin._x;
        _y += origin._y;
    }

    public static Vector CreateByRotation(int rotation, int length) {
        Vector v = new Vector();
        v.SetByRotation(rotation, length);
        return v;
    }

    public int DistancePow2(Vector v) {
        return Math.Pow2(v._x - _x) + Math.Pow2(v._y - _y);
    }

    public int Distance(Vector v) {
        return Math.Sqrt(DistancePow2(v));
    }

    public bool CheckInRangePow2(Vector v, int rangePow2) {
        return DistancePow2(v) <= rangePow2;
    }
}
}
