namespace d2 {
/// <summary>
/// Integer maths for the lockstep simulation. Angles are hundredths of a degree in [0, 36000),
/// counter-clockwise from +x; sine and cosine come from a whole-degree table scaled by ONE and
/// are interpolated linearly between degrees.
/// </summary>
public static class Math {
    public const int ONE = 10000;

    private static readonly int[] SIN_DEG = new int[] {
        0, 175, 349, 523, 698, 872, 1045, 1219, 1392, 1564, 1736, 1908, 2079, 2250, 2419, 2588,
        2756, 2924, 3090, 3256, 3420, 3584, 3746, 3907, 4067, 4226, 4384, 4540, 4695, 4848, 5000,
        5150, 5299, 5446, 5592, 5736, 5878, 6018, 6157, 6293, 6428, 6561, 6691, 6820, 6947, 7071,
        7193, 7314, 7431, 7547, 7660, 7771, 7880, 7986, 8090, 8192, 8290, 8387, 8480, 8572, 8660,
        8746, 8829, 8910, 8988, 9063, 9135, 9205, 9272, 9336, 9397, 9455, 9511, 9563, 9613, 9659,
        9703, 9744, 9781, 9816, 9848, 9877, 9903, 9925, 9945, 9962, 9976, 9986, 9994, 9998, 10000
    };

    public static int Abs(int v) {
        return v < 0 ? -v : v;
    }

    public static int Clamp(int v, int min, int max) {
        return v < min ? min : (v > max ? max : v);
    }

    public static int Pow2(int v) {
        return v * v;
    }

    /// <summary>
    /// Wraps any angle into [0, 36000).
    /// </summary>
    public static int Normalize(int angle) {
        angle %= 36000;
        return angle < 0 ? angle + 36000 : angle;
    }

    /// <summary>
    /// Sine scaled by ONE, e.g. Sin(9000) = 10000 and Sin(27000) = -10000.
    /// </summary>
    public static int Sin(int angle) {
        angle = Normalize(angle);
        int sign = angle < 18000 ? 1 : -1;
        angle %= 18000;
        if (angle > 9000) {
            angle = 18000 - angle;
        }
        int deg = angle / 100;
        int frac = angle % 100;
        int s = SIN_DEG[deg];
        if (frac > 0) {
            s += (SIN_DEG[deg + 1] - s) * frac / 100;
        }
        return sign * s;
    }

    public static int CosInt(int angle) {
        return Sin(angle + 9000);
    }

    public static float Cos(int angle) {
        return CosInt(angle) / (float)ONE;
    }

    /// <summary>
    /// Direction of (dx, dy) in [0, 36000): a binary search over the sine table for the first
    /// octant, then mirrored into place. (0, 0) gives 0.
    /// </summary>
    public static int Atan(int dy, int dx) {
        long ax = Abs(dx);
        long ay = Abs(dy);
        if (ax == 0 && ay == 0) {
            return 0;
        }
        long big = ax >= ay ? ax : ay;
        long small = ax >= ay ? ay : ax;

        // Largest a in [0, 4500] with tan(a) <= small / big, tested as sin(a)*big <= cos(a)*small.
        int lo = 0;
        int hi = 4500;
        while (lo < hi) {
            int mid = (lo + hi + 1) / 2;
            if (Sin(mid) * big <= CosInt(mid) * small) {
                lo = mid;
            }
            else {
                hi = mid - 1;
            }
        }

        int a = ax >= ay ? lo : 9000 - lo;
        if (dx < 0) {
            a = 18000 - a;
        }
        if (dy < 0) {
            a = 36000 - a;
        }
        return Normalize(a);
    }

    public static int Sqrt(int v) {
        if (v <= 0) {
            return 0;
        }
        int r = (int)System.Math.Sqrt(v);
        while (r * r > v) {
            r--;
        }
        while ((r + 1) * (r + 1) <= v) {
            r++;
        }
        return r;
    }
}
}
