/*
 * Axis-aligned integer box: Init stores half extents once, then Set recenters the box on a
 * position before each test. An odd width loses a unit, so width 5 gives half width 2 and a span
 * of 4.
 */
namespace d2 {
public class AABB {
    public int _minX;
    public int _minY;
    public int _maxX;
    public int _maxY;
    public int _halfWidth;
    public int _halfHeight;

    public AABB() {
    }

    public void Init(int width, int height) {
        _halfWidth = width / 2;
        _halfHeight = height / 2;
    }

    public void Set(Vector pos) {
        _minX = pos._x - _halfWidth;
        _minY = pos._y - _halfHeight;
        _maxX = pos._x + _halfWidth;
        _maxY = pos._y + _halfHeight;
    }

    public bool CheckOverlap(AABB rhs) {
        // Boxes that only share an edge do not overlap here.
        if (_maxX <= rhs._minX || _minX >= rhs._maxX || _maxY <= rhs._minY || _minY >= rhs._maxY) {
            return false;
        }

        return true;
    }

    public bool CheckCollision(AABB rhs) {
        // Unlike CheckOverlap, boxes that only share an edge count as colliding.
        if (_maxX < rhs._minX || _minX > rhs._maxX || _maxY < rhs._minY || _minY > rhs._maxY) {
            return false;
        }

        return true;
    }
}
}
