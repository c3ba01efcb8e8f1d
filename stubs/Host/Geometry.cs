// Stand-in for the CAD program's geometry types (DentalBaseDotNet): a double-precision 3D vector, a 4x4
// transform and an oriented bounding box. Plain value types; only what the library and the other stand-ins use.
using System.Globalization;
using System.Runtime.CompilerServices;

namespace DentalBaseDotNet;

/// <summary>A 3D point or direction in double precision. The fields are public, so object initializers set them.</summary>
public struct Vec3 : IEquatable<Vec3>
{
    public double x;
    public double y;
    public double z;

    public Vec3(double x, double y, double z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vec3 Zero => new(0, 0, 0);

    public double length => Math.Sqrt(dot(this));

    /// <summary>The smallest of the three components, e.g. the shortest side of a box given as a size vector.</summary>
    public double Min => Math.Min(x, Math.Min(y, z));

    public double dot(Vec3 other) => x * other.x + y * other.y + z * other.z;

    public Vec3 cross(Vec3 other) => new(y * other.z - z * other.y, z * other.x - x * other.z, x * other.y - y * other.x);

    /// <summary>The unit vector in this direction; the zero vector stays zero.</summary>
    public Vec3 normalized()
    {
        double l = length;
        return l > 0 ? this / l : Zero;
    }

    public double distanceTo(Vec3 other) => (this - other).length;

    public static Vec3 operator +(Vec3 a, Vec3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vec3 operator -(Vec3 a, Vec3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vec3 operator -(Vec3 a) => new(-a.x, -a.y, -a.z);
    public static Vec3 operator *(Vec3 a, double s) => new(a.x * s, a.y * s, a.z * s);
    public static Vec3 operator *(double s, Vec3 a) => a * s;
    public static Vec3 operator /(Vec3 a, double s) => new(a.x / s, a.y / s, a.z / s);
    public static bool operator ==(Vec3 a, Vec3 b) => a.Equals(b);
    public static bool operator !=(Vec3 a, Vec3 b) => !a.Equals(b);

    public bool Equals(Vec3 other) => x == other.x && y == other.y && z == other.z;
    public override bool Equals(object obj) => obj is Vec3 other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({x}, {y}, {z})");
}

/// <summary>
/// A 4x4 transform in double precision, row-major, acting on column vectors: a point p maps to M·(p, 1), so the
/// translation sits in the last column. The default value is the zero matrix.
/// </summary>
public struct Matrix4 : IEquatable<Matrix4>
{
    [InlineArray(16)]
    private struct Elements
    {
        private double _e0;
    }

    private Elements _m;

    public double this[int row, int column]
    {
        readonly get => _m[Index(row, column)];
        set => _m[Index(row, column)] = value;
    }

    private static int Index(int row, int column)
    {
        if ((uint)row > 3 || (uint)column > 3)
            throw new ArgumentOutOfRangeException(row > 3 || row < 0 ? nameof(row) : nameof(column));
        return row * 4 + column;
    }

    public static Matrix4 Identity
    {
        get
        {
            var m = new Matrix4();
            for (int i = 0; i < 4; i++)
                m[i, i] = 1;
            return m;
        }
    }

    public readonly bool isZero => AllElements((r, c, v) => v == 0);

    public readonly bool isIdentity => AllElements((r, c, v) => v == (r == c ? 1 : 0));

    /// <summary>True when every element agrees with the other's after rounding both to single precision.</summary>
    public readonly bool isAlmostEqual_SinglePrecision(Matrix4 other)
    {
        var o = other;
        return AllElements((r, c, v) => (float)v == (float)o[r, c]);
    }

    private readonly bool AllElements(Func<int, int, double, bool> test)
    {
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++)
                if (!test(r, c, this[r, c]))
                    return false;
        return true;
    }

    public static Matrix4 operator *(Matrix4 a, Matrix4 b)
    {
        var m = new Matrix4();
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++)
            {
                double sum = 0;
                for (int k = 0; k < 4; k++)
                    sum += a[r, k] * b[k, c];
                m[r, c] = sum;
            }
        return m;
    }

    /// <summary>Rotates, scales and translates a point; the result is divided by w when w is not 1.</summary>
    public readonly Vec3 transformPoint(Vec3 p)
    {
        Vec3 v = transformVector(p) + new Vec3(this[0, 3], this[1, 3], this[2, 3]);
        double w = this[3, 0] * p.x + this[3, 1] * p.y + this[3, 2] * p.z + this[3, 3];
        return w != 0 && w != 1 ? v / w : v;
    }

    /// <summary>Rotates and scales a direction; translation does not apply.</summary>
    public readonly Vec3 transformVector(Vec3 v) => new(
        this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z,
        this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z,
        this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z);

    public readonly bool Equals(Matrix4 other) => AllElements((r, c, v) => v == other[r, c]);
    public override readonly bool Equals(object obj) => obj is Matrix4 other && Equals(other);
    public override readonly int GetHashCode()
    {
        var hash = new HashCode();
        for (int i = 0; i < 16; i++)
            hash.Add(_m[i]);
        return hash.ToHashCode();
    }

    /// <summary>Rows in brackets, e.g. [[1, 0, 0, 0], [0, 1, 0, 0], ...].</summary>
    public override readonly string ToString()
    {
        var m = this;
        return "[" + string.Join(", ", Enumerable.Range(0, 4).Select(r =>
            "[" + string.Join(", ", Enumerable.Range(0, 4).Select(c => m[r, c].ToString(CultureInfo.InvariantCulture))) + "]")) + "]";
    }
}

/// <summary>
/// An oriented box: a centre, three orthonormal axes and the full side length along each axis
/// (<see cref="AxisLengths"/>.x along <see cref="AxisX"/>, and so on).
/// </summary>
public readonly struct OBox3
{
    public OBox3(Vec3 center, Vec3 axisX, Vec3 axisY, Vec3 axisZ, Vec3 axisLengths)
    {
        Center = center;
        AxisX = axisX;
        AxisY = axisY;
        AxisZ = axisZ;
        AxisLengths = axisLengths;
    }

    public Vec3 Center { get; }
    public Vec3 AxisX { get; }
    public Vec3 AxisY { get; }
    public Vec3 AxisZ { get; }
    public Vec3 AxisLengths { get; }

    public double Volume => AxisLengths.x * AxisLengths.y * AxisLengths.z;

    /// <summary>
    /// The tightest box around the points with its Z axis along <paramref name="zDirection"/> and its X axis along
    /// the part of <paramref name="xDirection"/> perpendicular to Z. A zero or parallel direction falls back to a
    /// world axis. No points give a zero-size box at the origin.
    /// </summary>
    public static OBox3 FromPoints(IReadOnlyList<Vec3> points, Vec3 zDirection, Vec3 xDirection)
    {
        Vec3 az = zDirection.normalized();
        if (az == Vec3.Zero)
            az = new Vec3(0, 0, 1);
        Vec3 ax = (xDirection - az * xDirection.dot(az)).normalized();
        if (ax == Vec3.Zero)
        {
            // Any axis perpendicular to Z: the world axis least aligned with it.
            Vec3 helper = Math.Abs(az.x) < 0.9 ? new Vec3(1, 0, 0) : new Vec3(0, 1, 0);
            ax = (helper - az * helper.dot(az)).normalized();
        }
        Vec3 ay = az.cross(ax);
        if (points.Count == 0)
            return new OBox3(Vec3.Zero, ax, ay, az, Vec3.Zero);

        Span<double> min = stackalloc double[] { double.MaxValue, double.MaxValue, double.MaxValue };
        Span<double> max = stackalloc double[] { double.MinValue, double.MinValue, double.MinValue };
        foreach (Vec3 p in points)
        {
            double u = p.dot(ax), v = p.dot(ay), w = p.dot(az);
            min[0] = Math.Min(min[0], u); max[0] = Math.Max(max[0], u);
            min[1] = Math.Min(min[1], v); max[1] = Math.Max(max[1], v);
            min[2] = Math.Min(min[2], w); max[2] = Math.Max(max[2], w);
        }
        Vec3 center = ax * ((min[0] + max[0]) / 2) + ay * ((min[1] + max[1]) / 2) + az * ((min[2] + max[2]) / 2);
        return new OBox3(center, ax, ay, az, new Vec3(max[0] - min[0], max[1] - min[1], max[2] - min[2]));
    }
}
