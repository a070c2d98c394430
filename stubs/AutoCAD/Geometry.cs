// Stand-in for the AutoCAD .NET API: geometry value types (Autodesk.AutoCAD.Geometry).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>The tolerance and the text form of the geometry values.</summary>
    internal static class GeometryValues
    {
        /// <summary>Points closer than this are equal (the host's global tolerance).</summary>
        internal const double EqualPoint = 1e-10;

        internal static string Format(params double[] values)
        {
            var parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = values[i].ToString(CultureInfo.InvariantCulture);
            }
            return "(" + string.Join(",", parts) + ")";
        }
    }

    /// <summary>A point in the plane.</summary>
    [Serializable]
    public struct Point2d
    {
        private readonly double x;
        private readonly double y;

        public Point2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public static Point2d Origin
        {
            get { return new Point2d(0, 0); }
        }

        public double DistanceTo(Point2d point)
        {
            return GetVectorTo(point).Length;
        }

        public Vector2d GetVectorTo(Point2d point)
        {
            return new Vector2d(point.x - x, point.y - y);
        }

        public static Point2d operator +(Point2d p, Vector2d v)
        {
            return new Point2d(p.x + v.X, p.y + v.Y);
        }

        public static Vector2d operator -(Point2d a, Point2d b)
        {
            return b.GetVectorTo(a);
        }

        public override bool Equals(object obj)
        {
            return obj is Point2d && ((Point2d)obj).x == x && ((Point2d)obj).y == y;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return GeometryValues.Format(x, y);
        }
    }

    /// <summary>A vector in the plane.</summary>
    [Serializable]
    public struct Vector2d
    {
        private readonly double x;
        private readonly double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Length
        {
            get { return Math.Sqrt(x * x + y * y); }
        }

        /// <summary>Angle from the X axis, counter-clockwise, in [0, 2π).</summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(y, x);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }

        public static Vector2d operator *(Vector2d v, double factor)
        {
            return new Vector2d(v.x * factor, v.y * factor);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2d && ((Vector2d)obj).x == x && ((Vector2d)obj).y == y;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return GeometryValues.Format(x, y);
        }
    }

    /// <summary>A point in space.</summary>
    [Serializable]
    public struct Point3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }

        public static Point3d Origin
        {
            get { return new Point3d(0, 0, 0); }
        }

        public double DistanceTo(Point3d point)
        {
            return GetVectorTo(point).Length;
        }

        public Vector3d GetVectorTo(Point3d point)
        {
            return new Vector3d(point.x - x, point.y - y, point.z - z);
        }

        public Vector3d GetAsVector()
        {
            return new Vector3d(x, y, z);
        }

        public Point3d TransformBy(Matrix3d matrix)
        {
            return matrix.Apply(this);
        }

        public bool IsEqualTo(Point3d point)
        {
            // The tolerance here is a fixed constant, unlike AutoCAD, whose IsEqualTo without a
            // tolerance argument uses Tolerance.Global, which the host can change.
            return DistanceTo(point) <= GeometryValues.EqualPoint;
        }

        public static Point3d operator +(Point3d p, Vector3d v)
        {
            return new Point3d(p.x + v.X, p.y + v.Y, p.z + v.Z);
        }

        public static Point3d operator -(Point3d p, Vector3d v)
        {
            return new Point3d(p.x - v.X, p.y - v.Y, p.z - v.Z);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return b.GetVectorTo(a);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.IsEqualTo(b);
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !a.IsEqualTo(b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3d && ((Point3d)obj).x == x && ((Point3d)obj).y == y && ((Point3d)obj).z == z;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return GeometryValues.Format(x, y, z);
        }
    }

    /// <summary>A vector in space.</summary>
    [Serializable]
    public struct Vector3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }

        public static Vector3d YAxis
        {
            get { return new Vector3d(0, 1, 0); }
        }

        public static Vector3d ZAxis
        {
            get { return new Vector3d(0, 0, 1); }
        }

        public double Length
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>The unit vector of the same direction (the zero vector stays zero).</summary>
        public Vector3d GetNormal()
        {
            double len = Length;
            return len == 0 ? this : this * (1.0 / len);
        }

        public double DotProduct(Vector3d v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        public Vector3d TransformBy(Matrix3d matrix)
        {
            return matrix.Apply(this);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3d operator *(Vector3d v, double factor)
        {
            return new Vector3d(v.x * factor, v.y * factor, v.z * factor);
        }

        public static Vector3d operator /(Vector3d v, double divisor)
        {
            return new Vector3d(v.x / divisor, v.y / divisor, v.z / divisor);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3d && ((Vector3d)obj).x == x && ((Vector3d)obj).y == y && ((Vector3d)obj).z == z;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return GeometryValues.Format(x, y, z);
        }
    }

    /// <summary>Scale factors along X, Y and Z.</summary>
    [Serializable]
    public struct Scale3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Scale3d(double factor)
            : this(factor, factor, factor)
        {
        }

        public Scale3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }

        public static bool operator ==(Scale3d a, Scale3d b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Scale3d a, Scale3d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Scale3d && this == (Scale3d)obj;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return GeometryValues.Format(x, y, z);
        }
    }

    /// <summary>A 4x4 row-major transformation matrix; points are column vectors (p' = M·p).</summary>
    [Serializable]
    public struct Matrix3d
    {
        // null stands for the all-zero matrix (the default value of the struct).
        private readonly double[] m;

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16)
            {
                throw new ArgumentException("A Matrix3d needs 16 values.", "data");
            }
            m = (double[])data.Clone();
        }

        public double this[int row, int column]
        {
            get { return m == null ? 0.0 : m[row * 4 + column]; }
        }

        public static Matrix3d Identity
        {
            get
            {
                return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
            }
        }

        public static Matrix3d Displacement(Vector3d vector)
        {
            return new Matrix3d(new double[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z, 0, 0, 0, 1 });
        }

        /// <summary>Rotation by an angle (right hand rule) about an axis through a centre point.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            if (u.Length == 0)
            {
                throw new ArgumentException("The rotation axis has zero length.", "axis");
            }
            double c = Math.Cos(angle);
            double s = Math.Sin(angle);
            double t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            var r = new double[]
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0,
                0, 0, 0, 1,
            };
            // Translate so that the centre stays fixed: p' = R(p - c) + c.
            r[3] = center.X - (r[0] * center.X + r[1] * center.Y + r[2] * center.Z);
            r[7] = center.Y - (r[4] * center.X + r[5] * center.Y + r[6] * center.Z);
            r[11] = center.Z - (r[8] * center.X + r[9] * center.Y + r[10] * center.Z);
            return new Matrix3d(r);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[i, k] * b[k, j];
                    }
                    r[i * 4 + j] = sum;
                }
            }
            return new Matrix3d(r);
        }

        /// <summary>The inverse matrix (Gauss-Jordan elimination with partial pivoting).</summary>
        public Matrix3d Inverse()
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    a[i, j] = this[i, j];
                }
                a[i, 4 + i] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = row;
                    }
                }
                if (Math.Abs(a[pivot, col]) < 1e-300)
                {
                    throw new InvalidOperationException("The matrix is singular.");
                }
                for (int j = 0; j < 8; j++)
                {
                    double tmp = a[col, j];
                    a[col, j] = a[pivot, j];
                    a[pivot, j] = tmp;
                }
                double p = a[col, col];
                for (int j = 0; j < 8; j++)
                {
                    a[col, j] /= p;
                }
                for (int row = 0; row < 4; row++)
                {
                    if (row == col || a[row, col] == 0)
                    {
                        continue;
                    }
                    double f = a[row, col];
                    for (int j = 0; j < 8; j++)
                    {
                        a[row, j] -= f * a[col, j];
                    }
                }
            }
            var r = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i * 4 + j] = a[i, 4 + j];
                }
            }
            return new Matrix3d(r);
        }

        internal Point3d Apply(Point3d p)
        {
            double x = this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3];
            double y = this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3];
            double z = this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3];
            double w = this[3, 0] * p.X + this[3, 1] * p.Y + this[3, 2] * p.Z + this[3, 3];
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        internal Vector3d Apply(Vector3d v)
        {
            return new Vector3d(
                this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
                this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
                this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
        }

        public override string ToString()
        {
            var rows = new string[4];
            for (int i = 0; i < 4; i++)
            {
                rows[i] = GeometryValues.Format(this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
            }
            return "(" + string.Join(",", rows) + ")";
        }
    }

    /// <summary>A circular arc in space, here built through three points.</summary>
    [Serializable]
    public class CircularArc3d
    {
        /// <summary>The arc from the start point through the middle point to the end point.</summary>
        public CircularArc3d(Point3d startPoint, Point3d pointOnArc, Point3d endPoint)
        {
            // Circumcentre of the triangle (a, b, c), computed in the triangle's own plane.
            Vector3d ab = startPoint.GetVectorTo(pointOnArc);
            Vector3d ac = startPoint.GetVectorTo(endPoint);
            Vector3d n = ab.CrossProduct(ac);
            double n2 = n.DotProduct(n);
            if (n2 < 1e-20)
            {
                throw new ArgumentException("The three points are collinear or coincide.");
            }
            Vector3d toCenter = (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n2);
            Center = startPoint + toCenter;
            Radius = toCenter.Length;
        }

        public Point3d Center { get; private set; }

        public double Radius { get; private set; }
    }

    /// <summary>A list of 3D points (the plug-in only reads one).</summary>
    [Serializable]
    public class Point3dCollection
    {
        /// <summary>
        /// The stub gives no way to fill this list: there is no Add and no constructor that takes
        /// points, so Count is 0 for every new instance and the indexer throws. In AutoCAD, a
        /// Point3dCollection can be filled with Add.
        /// </summary>
        private readonly List<Point3d> items = new List<Point3d>();

        public int Count
        {
            get { return items.Count; }
        }

        public Point3d this[int index]
        {
            get { return items[index]; }
        }
    }

    /// <summary>A growable list of 2D points.</summary>
    [Serializable]
    public class Point2dCollection
    {
        private readonly List<Point2d> items;

        public Point2dCollection()
        {
            items = new List<Point2d>();
        }

        public Point2dCollection(int capacity)
        {
            items = new List<Point2d>(capacity);
        }

        public Point2dCollection(Point2d[] points)
        {
            items = new List<Point2d>(points);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Point2d this[int index]
        {
            get { return items[index]; }
        }

        public int Add(Point2d point)
        {
            items.Add(point);
            return items.Count - 1;
        }
    }
}
