// CAD host stand-in: the geometry value types (points, vectors, matrices) the plug-ins use.
using System.Globalization;
#if AUTOCAD
namespace Autodesk.AutoCAD.Geometry
#else
namespace ZwSoft.ZwCAD.Geometry
#endif
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double GetDistanceTo(Point2d point) => Math.Sqrt((point.X - X) * (point.X - X) + (point.Y - Y) * (point.Y - Y));
        public override string ToString() => Point3d.Format(X) + "," + Point3d.Format(Y);
        public Vector2d GetVectorTo(Point2d point) => new Vector2d(point.X - X, point.Y - Y);
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        public static Vector2d operator *(Vector2d v, double d) => new Vector2d(v.X * d, v.Y * d);
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1).ToPoint();
        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;
        /// <summary>The point's coordinates in the plane's own axes.</summary>
        public Point2d Convert2d(Plane plane)
        {
            Point3d p = TransformBy(Matrix3d.WorldToPlane(plane));
            return new Point2d(p.X, p.Y);
        }
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.X - X, p.Y - Y, p.Z - Z);
        public bool IsEqualTo(Point3d p) => DistanceTo(p) < 1e-10;
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static Vector3d operator -(Point3d a, Point3d b) => b.GetVectorTo(a);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => Format(X) + "," + Format(Y) + "," + Format(Z);
        internal static string Format(double d) => Math.Round(d, 9).ToString("R", CultureInfo.InvariantCulture);

        /// <summary>Reads "x,y" or "x,y,z", as the user types a point and as the drawing file stores it.</summary>
        internal static Point3d Parse(string s)
        {
            double[] v = s.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
            if (v.Length < 2 || v.Length > 3) throw new FormatException("not a point: " + s);
            return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        internal static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 0).ToVector();
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        internal Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        internal double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        /// <summary>The angle (0 to 2π) that turns this vector onto vector, counter-clockwise seen from referenceVector.</summary>
        public double GetAngleTo(Vector3d vector, Vector3d referenceVector)
        {
            Vector3d cross = CrossProduct(vector);
            double angle = Math.Atan2(cross.Length, DotProduct(vector));
            return cross.DotProduct(referenceVector) < 0 ? 2 * Math.PI - angle : angle;
        }
    }

    /// <summary>A plane through a point; its X and Y axes follow the drawing format's arbitrary axis rule for its normal.</summary>
    public class Plane
    {
        internal readonly Point3d Origin;
        internal readonly Vector3d XAxis, YAxis, Normal;
        public Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            Normal = normal * (1 / normal.Length);
            Vector3d x = Math.Abs(Normal.X) < 1.0 / 64 && Math.Abs(Normal.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(Normal) : Vector3d.ZAxis.CrossProduct(Normal);
            XAxis = x * (1 / x.Length);
            YAxis = Normal.CrossProduct(XAxis);
        }
    }

    /// <summary>A plane's origin and its two axes (a raster image's place, size and direction).</summary>
    public class CoordinateSystem3d
    {
        public CoordinateSystem3d() : this(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis) { }
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        internal Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        internal double X { get; }
        public double Y { get; }
        internal double Z { get; }
    }

    /// <summary>A 4×4 matrix in row-major order acting on column vectors.</summary>
    public struct Matrix3d
    {
        readonly double[] m; // null stands for the identity

        Matrix3d(double[] values) { m = values; }
        double this[int r, int c] => m == null ? (r == c ? 1 : 0) : m[r * 4 + c];

        public static Matrix3d Identity => new Matrix3d(null);
        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        /// <summary>Rotation by angle (radians, counter-clockwise) about axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis * (1 / axis.Length);
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[] {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1 });
            return Displacement(center - Point3d.Origin) * r * Displacement(Point3d.Origin - center);
        }

        /// <summary>From the coordinates of the plane with that normal (its axes by the arbitrary axis rule) to the world's.</summary>
        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));
        static Matrix3d PlaneToWorld(Plane plane) => new Matrix3d(new double[] {
            plane.XAxis.X, plane.YAxis.X, plane.Normal.X, plane.Origin.X,
            plane.XAxis.Y, plane.YAxis.Y, plane.Normal.Y, plane.Origin.Y,
            plane.XAxis.Z, plane.YAxis.Z, plane.Normal.Z, plane.Origin.Z,
            0, 0, 0, 1 });
        internal static Matrix3d Scaling(double x, double y, double z) =>
            new Matrix3d(new double[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 });

        /// <summary>From world coordinates to the plane's (its origin, axes and normal as X, Y, Z).</summary>
        public static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();

        /// <summary>The world's origin and axes as this matrix places them.</summary>
        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(Point3d.Origin.TransformBy(this), Vector3d.XAxis.TransformBy(this), Vector3d.YAxis.TransformBy(this));

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            // Gauss-Jordan elimination on [this | I].
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) { a[i, j] = this[i, j]; a[i, j + 4] = i == j ? 1 : 0; }
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-15) throw new InvalidOperationException("singular matrix");
                for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                double d = a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                    if (r != c)
                    {
                        double f = a[r, c];
                        for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                    }
            }
            var res = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) res[i * 4 + j] = a[i, j + 4];
            return new Matrix3d(res);
        }

        internal string ToText()
        {
            Matrix3d me = this;
            return string.Join(",", Enumerable.Range(0, 16).Select(i => Point3d.Format(me[i / 4, i % 4])));
        }
        internal static Matrix3d FromText(string text) =>
            new Matrix3d(text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray());

        internal (double x, double y, double z) Apply(double x, double y, double z, double w) =>
            (this[0, 0] * x + this[0, 1] * y + this[0, 2] * z + this[0, 3] * w,
             this[1, 0] * x + this[1, 1] * y + this[1, 2] * z + this[1, 3] * w,
             this[2, 0] * x + this[2, 1] * y + this[2, 2] * z + this[2, 3] * w);
    }

    /// <summary>The points an intersection gives.</summary>
    public class Point3dCollection : IEnumerable
    {
        readonly List<Point3d> items = new List<Point3d>();
        public int Add(Point3d value) { items.Add(value); return items.Count - 1; }
        public int Count => items.Count;
        public Point3d this[int index] => items[index];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    internal static class TupleExtensions
    {
        internal static Point3d ToPoint(this (double x, double y, double z) t) => new Point3d(t.x, t.y, t.z);
        internal static Vector3d ToVector(this (double x, double y, double z) t) => new Vector3d(t.x, t.y, t.z);
    }
}
