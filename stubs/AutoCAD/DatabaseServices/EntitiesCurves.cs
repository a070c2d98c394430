// Stand-in for the AutoCAD .NET API: curve entities (Line, Arc, Circle, Polyline) and Hatch.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A straight segment between two points.</summary>
    [Serializable]
    public class Line : Curve
    {
        private Point3d start;
        private Point3d end;

        public Line()
        {
        }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            start = pointer1;
            end = pointer2;
        }

        public override Point3d StartPoint
        {
            get { return start; }
            set { CheckWrite(); start = value; }
        }

        public override Point3d EndPoint
        {
            get { return end; }
            set { CheckWrite(); end = value; }
        }

        internal override ExtentsBuilder GetExtents()
        {
            return new ExtentsBuilder().Add(start).Add(end);
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            start = start.TransformBy(transform);
            end = end.TransformBy(transform);
        }
    }

    /// <summary>A full circle in the plane of its normal.</summary>
    [Serializable]
    public class Circle : Curve
    {
        private Point3d center;
        private double radius;
        private Vector3d normal = Vector3d.ZAxis;

        public Circle()
        {
        }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            this.center = center;
            this.normal = normal.GetNormal();
            this.radius = radius;
        }

        public Point3d Center
        {
            get { return center; }
            set { CheckWrite(); center = value; }
        }

        public double Radius
        {
            get { return radius; }
            set { CheckWrite(); radius = value; }
        }

        public override Point3d StartPoint
        {
            get { return Ocs.OnCircle(center, normal, radius, 0); }
        }

        public override Point3d EndPoint
        {
            get { return StartPoint; }
        }

        internal override ExtentsBuilder GetExtents()
        {
            // The half size of a circle along a world axis is r·sqrt(1 - n²) of that axis.
            var half = new Vector3d(
                radius * Math.Sqrt(Math.Max(0, 1 - normal.X * normal.X)),
                radius * Math.Sqrt(Math.Max(0, 1 - normal.Y * normal.Y)),
                radius * Math.Sqrt(Math.Max(0, 1 - normal.Z * normal.Z)));
            return new ExtentsBuilder().Add(center - half).Add(center + half);
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            bool mirrored;
            radius *= Ocs.Scale(normal, transform);
            normal = Ocs.TransformNormal(normal, transform, out mirrored);
            center = center.TransformBy(transform);
        }
    }

    /// <summary>A circular arc running counter-clockwise about its normal from StartAngle to EndAngle.</summary>
    [Serializable]
    public class Arc : Curve
    {
        /// <summary>
        /// Arc has only the implicit parameterless constructor here, so an arc starts at the origin
        /// with zero radius and zero angles and must be shaped through the setters; AutoCAD's Arc
        /// also has constructors that take the centre, radius and angles.
        /// </summary>
        private Point3d center;
        private double radius;
        private double startAngle;
        private double endAngle;
        private Vector3d normal = Vector3d.ZAxis;

        public Point3d Center
        {
            get { return center; }
            set { CheckWrite(); center = value; }
        }

        public double Radius
        {
            get { return radius; }
            set { CheckWrite(); radius = value; }
        }

        public double StartAngle
        {
            get { return startAngle; }
            set { CheckWrite(); startAngle = Ocs.Normalize(value); }
        }

        public double EndAngle
        {
            get { return endAngle; }
            set { CheckWrite(); endAngle = Ocs.Normalize(value); }
        }

        public override Point3d StartPoint
        {
            get { return Ocs.OnCircle(center, normal, radius, startAngle); }
        }

        public override Point3d EndPoint
        {
            get { return Ocs.OnCircle(center, normal, radius, endAngle); }
        }

        internal override ExtentsBuilder GetExtents()
        {
            var ext = new ExtentsBuilder();
            Ocs.AddArc(ext, center, normal, radius, startAngle, endAngle);
            return ext;
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            Point3d s = StartPoint.TransformBy(transform);
            Point3d e = EndPoint.TransformBy(transform);
            bool mirrored;
            radius *= Ocs.Scale(normal, transform);
            normal = Ocs.TransformNormal(normal, transform, out mirrored);
            center = center.TransformBy(transform);
            // A mirrored arc runs the other way about its normal: its ends swap.
            startAngle = Ocs.Angle((mirrored ? e : s) - center, normal);
            endAngle = Ocs.Angle((mirrored ? s : e) - center, normal);
        }
    }

    /// <summary>One vertex of a lightweight polyline: a point of its plane, the bulge and widths of the next segment.</summary>
    [Serializable]
    internal struct PolyVertex
    {
        public Point2d Point;
        public double Bulge;
        public double StartWidth;
        public double EndWidth;
    }

    /// <summary>The plane geometry of a polyline: vertices with bulges, elevation and normal.</summary>
    [Serializable]
    internal sealed class PlaneChain
    {
        public List<PolyVertex> Vertices = new List<PolyVertex>();
        public bool Closed;
        public double Elevation;
        public Vector3d Normal = Vector3d.ZAxis;

        public PlaneChain Copy()
        {
            var copy = (PlaneChain)MemberwiseClone();
            copy.Vertices = new List<PolyVertex>(Vertices);
            return copy;
        }

        public Point3d ToWorld(Point2d p)
        {
            Vector3d x, y;
            Ocs.Axes(Normal, out x, out y);
            return Point3d.Origin + x * p.X + y * p.Y + Normal * Elevation;
        }

        public void AddExtents(ExtentsBuilder ext)
        {
            int n = Vertices.Count;
            for (int i = 0; i < n; i++)
            {
                ext.Add(ToWorld(Vertices[i].Point));
                double b = Vertices[i].Bulge;
                if (b == 0 || (i == n - 1 && !Closed))
                {
                    continue;
                }
                Point2d p1 = Vertices[i].Point;
                Point2d p2 = Vertices[(i + 1) % n].Point;
                Vector2d chord = p2 - p1;
                double c = chord.Length;
                if (c == 0)
                {
                    continue;
                }
                // The centre lies left of the chord for a counter-clockwise (positive) bulge.
                var left = new Vector2d(-chord.Y / c, chord.X / c);
                Point2d mid = new Point2d((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
                Point2d center = mid + left * ((1 - b * b) / (4 * b) * c);
                double radius = center.DistanceTo(p1);
                double a1 = (p1 - center).Angle;
                double a2 = (p2 - center).Angle;
                if (b > 0)
                {
                    Ocs.AddArc(ext, ToWorld(center), Normal, radius, a1, a2);
                }
                else
                {
                    Ocs.AddArc(ext, ToWorld(center), Normal, radius, a2, a1);
                }
            }
        }

        public void Transform(Matrix3d m)
        {
            double scale = Ocs.Scale(Normal, m);
            var world = new List<Point3d>();
            foreach (var v in Vertices)
            {
                world.Add(ToWorld(v.Point).TransformBy(m));
            }
            Point3d planePoint = (Point3d.Origin + Normal * Elevation).TransformBy(m);
            bool mirrored;
            Normal = Ocs.TransformNormal(Normal, m, out mirrored);
            Elevation = planePoint.GetAsVector().DotProduct(Normal);
            Vector3d x, y;
            Ocs.Axes(Normal, out x, out y);
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector3d w = world[i].GetAsVector();
                PolyVertex v = Vertices[i];
                v.Point = new Point2d(w.DotProduct(x), w.DotProduct(y));
                v.StartWidth *= scale;
                v.EndWidth *= scale;
                v.Bulge = mirrored ? -v.Bulge : v.Bulge;
                Vertices[i] = v;
            }
        }
    }

    /// <summary>A lightweight polyline: vertices of one plane joined by straight or arc segments.</summary>
    [Serializable]
    public class Polyline : Curve
    {
        private PlaneChain chain = new PlaneChain();

        public Polyline()
        {
        }

        public int NumberOfVertices
        {
            get { return chain.Vertices.Count; }
        }

        public bool Closed
        {
            get { return chain.Closed; }
            set { CheckWrite(); chain.Closed = value; }
        }

        public double Elevation
        {
            get { return chain.Elevation; }
            set { CheckWrite(); chain.Elevation = value; }
        }

        public Vector3d Normal
        {
            get { return chain.Normal; }
            set { CheckWrite(); chain.Normal = value.GetNormal(); }
        }

        /// <summary>The common width of all segments (0 when they differ); setting it sets every width.</summary>
        public double ConstantWidth
        {
            get
            {
                if (chain.Vertices.Count == 0)
                {
                    return 0;
                }
                double w = chain.Vertices[0].StartWidth;
                return chain.Vertices.TrueForAll(v => v.StartWidth == w && v.EndWidth == w) ? w : 0;
            }
            set
            {
                CheckWrite();
                for (int i = 0; i < chain.Vertices.Count; i++)
                {
                    PolyVertex v = chain.Vertices[i];
                    v.StartWidth = value;
                    v.EndWidth = value;
                    chain.Vertices[i] = v;
                }
            }
        }

        public override Point3d StartPoint
        {
            get { return GetPoint3dAt(0); }
        }

        public override Point3d EndPoint
        {
            get { return GetPoint3dAt(Closed ? 0 : NumberOfVertices - 1); }
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            CheckWrite();
            if (index < 0 || index > chain.Vertices.Count)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            }
            chain.Vertices.Insert(index, new PolyVertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }

        public Point2d GetPoint2dAt(int index)
        {
            return chain.Vertices[CheckIndex(index)].Point;
        }

        public Point3d GetPoint3dAt(int index)
        {
            return chain.ToWorld(chain.Vertices[CheckIndex(index)].Point);
        }

        public void SetPointAt(int index, Point2d point)
        {
            CheckWrite();
            PolyVertex v = chain.Vertices[CheckIndex(index)];
            v.Point = point;
            chain.Vertices[index] = v;
        }

        public double GetBulgeAt(int index)
        {
            return chain.Vertices[CheckIndex(index)].Bulge;
        }

        public void SetBulgeAt(int index, double bulge)
        {
            CheckWrite();
            PolyVertex v = chain.Vertices[CheckIndex(index)];
            v.Bulge = bulge;
            chain.Vertices[index] = v;
        }

        internal override Entity GeometryCopy()
        {
            var copy = (Polyline)MemberwiseClone();
            copy.chain = chain.Copy();
            return copy;
        }

        private int CheckIndex(int index)
        {
            if (index < 0 || index >= chain.Vertices.Count)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            }
            return index;
        }

        internal override ExtentsBuilder GetExtents()
        {
            var ext = new ExtentsBuilder();
            chain.AddExtents(ext);
            return ext;
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            chain.Transform(transform);
        }
    }

    /// <summary>
    /// A filled area. The plug-in only reads hatches that a drawing holds, and the stand-in has no way to give one a
    /// boundary, so a hatch here has no geometry (its extents throw NullExtents, as an empty hatch's do).
    /// </summary>
    [Serializable]
    public class Hatch : Entity
    {
        internal override ExtentsBuilder GetExtents()
        {
            return new ExtentsBuilder();
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
        }
    }
}
