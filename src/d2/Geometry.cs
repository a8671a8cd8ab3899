/*
 * Integer segment tests. LiangBarsky clips a start point plus a (dx, dy) step against a box and
 * writes the entry point into the caller's Vector. LineSegments reports whether two segments
 * cross. p and q are static scratch arrays refilled on every call.
 */
using System;

namespace d2 {
public static class LiangBarsky {
    private static int[] p = new int[4];
    private static int[] q = new int[4];

    public static bool CheckIntersect(Vector start, int dx, int dy, AABB aabb, Vector collision) {
        p[0] = -dx;
        p[1] = dx;
        p[2] = -dy;
        p[3] = dy;

        q[0] = start._x - aabb._minX;
        q[1] = aabb._maxX - start._x;
        q[2] = start._y - aabb._minY;
        q[3] = aabb._maxY - start._y;

        // det tracks the latest entry parameter and det_out the earliest exit, both measured along
        // the step from 0 to 1.
        float det = float.MinValue;
        float det_out = float.MaxValue;

        for (int i = 0; i < 4; i++) {
            // A zero p means the step runs parallel to that edge, so it misses if the start lies
            // outside it.
            if (p[i] == 0) {
                if (q[i] < 0) {
                    return false;
                }
            }
            else {
                float det_new = Convert.ToSingle(q[i]) / Convert.ToSingle(p[i]);

                if (p[i] < 0 && det < det_new) {
                    det = det_new;
                }
                else if (p[i] > 0 && det_out > det_new) {
                    det_out = det_new;
                }
            }
        }

        // Example: start (0,0), dx 100, dy 0, box x 50..150, y -10..10 gives entry 0.5 and exit
        // 1.5, so collision is (50,0). A start inside the box leaves det negative and returns
        // false.
        if (det > det_out || det > 1 || det < 0) {
            return false;
        }

        collision.Set(start._x + Convert.ToInt32(det * dx), start._y + Convert.ToInt32(det * dy));
        return true;
    }
}

public static class LineSegments {
    public static bool CheckIntersect(Vector p0, Vector p1, Vector p2, Vector p3) {
        // Fastest method, based on Franklin Antonio's "Faster Line Segment Intersection" topic "in Graphics Gems III" book (http://www.graphicsgems.org/)
        int Ax = p1._x - p0._x;
        int Ay = p1._y - p0._y;
        int Bx = p3._x - p2._x;
        int By = p3._y - p2._y;
        int Cx = p0._x - p2._x;
        int Cy = p0._y - p2._y;

        // A zero denominator means parallel or collinear segments, which count as no intersection.
        int denominator = -Bx * Ay + Ax * By;
        if (denominator == 0) {
            return false;
        }

        float _s = (float)(-Ay * Cx + Ax * Cy) / (float)denominator;
        float _t = (float)(Bx * Cy - By * Cx) / (float)denominator;

        // s and t are positions along each segment, and endpoints count as crossing.
        return _s >= 0 && _s <= 1 && _t >= 0 && _t <= 1;
    }
}
}
