// Stand-in for the AutoCAD .NET API: Entity and Curve, and the shared geometry helpers of the entity classes.
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A drawable database object with layer, colour, linetype and real geometry.</summary>
    [Serializable]
    public abstract class Entity : DBObject
    {
        private string layer = "0";
        private string linetype = "ByLayer";
        private Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private bool visible = true;
        [NonSerialized]
        private bool highlighted;

        public string Layer
        {
            get { return layer; }
            set { CheckWrite(); layer = value; }
        }

        public Color Color
        {
            get { return color; }
            set { CheckWrite(); color = value ?? Color.FromColorIndex(ColorMethod.ByLayer, 256); }
        }

        public int ColorIndex
        {
            get { return color.ColorIndex; }
            set { Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        }

        public string Linetype
        {
            get { return linetype; }
            set { CheckWrite(); linetype = value; }
        }

        public ObjectId LinetypeId
        {
            get { return EntityDb.LookUp(Database, Database == null ? ObjectId.Null : Database.LinetypeTableId, linetype); }
            set { Linetype = EntityDb.NameOf(value); }
        }

        public bool Visible
        {
            get { return visible; }
            set { CheckWrite(); visible = value; }
        }

        internal bool IsHighlighted
        {
            get { return highlighted; }
        }

        /// <summary>As in the host, only an open entity can be highlighted.</summary>
        public void Highlight()
        {
            AssertOpen();
            highlighted = true;
        }

        public void Unhighlight()
        {
            AssertOpen();
            highlighted = false;
        }

        private void AssertOpen()
        {
            if (db != null && openMode == 0)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
        }

        /// <summary>The world box of the entity; throws NullExtents for an entity without geometry.</summary>
        public virtual Extents3d GeometricExtents
        {
            get { return GetExtents().ToExtents(); }
        }

        public void TransformBy(Matrix3d transform)
        {
            CheckWrite();
            ApplyTransform(transform);
        }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.ApplyTransform(transform);
            return copy;
        }

        /// <summary>The points of the entity's geometry, gathered into a box.</summary>
        internal abstract ExtentsBuilder GetExtents();

        /// <summary>Moves the geometry by a matrix (the open mode is checked by the caller).</summary>
        internal abstract void ApplyTransform(Matrix3d transform);

        /// <summary>The box of the entity as if transformed by a matrix, leaving it unchanged.</summary>
        internal virtual ExtentsBuilder GetExtents(Matrix3d transform)
        {
            if (Ocs.IsIdentity(transform))
            {
                return GetExtents();
            }
            Entity copy = GeometryCopy();
            copy.ApplyTransform(transform);
            return copy.GetExtents();
        }

        /// <summary>A throw-away copy whose geometry can be transformed without touching this entity.</summary>
        internal virtual Entity GeometryCopy()
        {
            return (Entity)MemberwiseClone();
        }

        /// <summary>Takes layer, colour, linetype and visibility from another entity.</summary>
        internal void CopyEntityProperties(Entity other)
        {
            layer = other.layer;
            linetype = other.linetype;
            color = other.color;
            visible = other.visible;
        }

        internal void CheckWrite()
        {
            AssertWriteEnabled();
        }
    }

    /// <summary>An entity with a start and an end point.</summary>
    [Serializable]
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint
        {
            get { throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable); }
            set { throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable); }
        }

        public virtual Point3d EndPoint
        {
            get { throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable); }
            set { throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable); }
        }
    }

    /// <summary>Accumulates points into a box; empty until the first point.</summary>
    internal sealed class ExtentsBuilder
    {
        private double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
        private double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;

        public bool IsEmpty
        {
            get { return minX > maxX; }
        }

        public ExtentsBuilder Add(Point3d p)
        {
            minX = Math.Min(minX, p.X); minY = Math.Min(minY, p.Y); minZ = Math.Min(minZ, p.Z);
            maxX = Math.Max(maxX, p.X); maxY = Math.Max(maxY, p.Y); maxZ = Math.Max(maxZ, p.Z);
            return this;
        }

        public ExtentsBuilder Add(ExtentsBuilder other)
        {
            if (other != null && !other.IsEmpty)
            {
                Add(new Point3d(other.minX, other.minY, other.minZ));
                Add(new Point3d(other.maxX, other.maxY, other.maxZ));
            }
            return this;
        }

        public Extents3d ToExtents()
        {
            if (IsEmpty)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullExtents);
            }
            return new Extents3d(new Point3d(minX, minY, minZ), new Point3d(maxX, maxY, maxZ));
        }
    }

    /// <summary>Plane maths shared by the planar entities.</summary>
    internal static class Ocs
    {
        /// <summary>The X and Y axes of the object coordinate system of a normal (arbitrary axis rule).</summary>
        public static void Axes(Vector3d normal, out Vector3d xAxis, out Vector3d yAxis)
        {
            Vector3d n = normal.GetNormal();
            xAxis = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64
                ? Vector3d.YAxis.CrossProduct(n).GetNormal()
                : Vector3d.ZAxis.CrossProduct(n).GetNormal();
            yAxis = n.CrossProduct(xAxis).GetNormal();
        }

        /// <summary>The point at an angle on a circle of a plane.</summary>
        public static Point3d OnCircle(Point3d center, Vector3d normal, double radius, double angle)
        {
            Vector3d x, y;
            Axes(normal, out x, out y);
            return center + x * (radius * Math.Cos(angle)) + y * (radius * Math.Sin(angle));
        }

        /// <summary>The angle of a world direction in the plane of a normal, in [0, 2π).</summary>
        public static double Angle(Vector3d direction, Vector3d normal)
        {
            Vector3d x, y;
            Axes(normal, out x, out y);
            return Normalize(Math.Atan2(direction.DotProduct(y), direction.DotProduct(x)));
        }

        public static bool IsIdentity(Matrix3d m)
        {
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (Math.Abs(m[i, j] - (i == j ? 1 : 0)) > 1e-12)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static double Normalize(double angle)
        {
            double a = angle % (2 * Math.PI);
            return a < 0 ? a + 2 * Math.PI : a;
        }

        /// <summary>The normal of a plane after a transform; mirrored tells that the plane's turn is reversed about it.</summary>
        public static Vector3d TransformNormal(Vector3d normal, Matrix3d m, out bool mirrored)
        {
            Vector3d x, y;
            Axes(normal, out x, out y);
            Vector3d turn = x.TransformBy(m).CrossProduct(y.TransformBy(m));
            Vector3d n = normal.TransformBy(m);
            if (n.Length < 1e-12)
            {
                n = turn;
            }
            mirrored = turn.DotProduct(n) < 0;
            return n.Length < 1e-12 ? normal : n.GetNormal();
        }

        /// <summary>The length factor of a transform inside a plane (mean of its two axis factors).</summary>
        public static double Scale(Vector3d normal, Matrix3d m)
        {
            Vector3d x, y;
            Axes(normal, out x, out y);
            return (x.TransformBy(m).Length + y.TransformBy(m).Length) / 2;
        }

        /// <summary>Adds an arc's end points and the quadrant points of its plane lying inside its sweep.</summary>
        public static void AddArc(ExtentsBuilder ext, Point3d center, Vector3d normal, double radius, double start, double end)
        {
            start = Normalize(start);
            double sweep = Normalize(end - start);
            if (sweep == 0)
            {
                sweep = 2 * Math.PI;
            }
            ext.Add(OnCircle(center, normal, radius, start));
            ext.Add(OnCircle(center, normal, radius, start + sweep));
            for (int q = 0; q < 4; q++)
            {
                double a = q * Math.PI / 2;
                if (Normalize(a - start) <= sweep)
                {
                    ext.Add(OnCircle(center, normal, radius, a));
                }
            }
        }
    }

    /// <summary>Access of the entity classes to other database objects, without changing their open state.</summary>
    internal static class EntityDb
    {
        /// <summary>The live object of an id (null when null, missing or erased).</summary>
        public static DBObject Open(ObjectId id)
        {
            DBObject obj = id.Peek();
            return obj == null || obj.IsErased ? null : obj;
        }

        public static ObjectId LookUp(Database db, ObjectId tableId, string name)
        {
            var table = db == null ? null : Open(tableId) as SymbolTable;
            SymbolTableRecord record = table == null || name == null ? null : table.Find(name);
            return record == null ? ObjectId.Null : record.ObjectId;
        }

        public static string NameOf(ObjectId recordId)
        {
            var record = Open(recordId) as SymbolTableRecord;
            if (record == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            }
            return record.Name;
        }

        /// <summary>Changes a resident object as if opened for write: in the top transaction, or else with an immediate ObjectModified.</summary>
        public static void Modify(DBObject obj, Action change)
        {
            Database db = obj.Database;
            Transaction tx = db == null ? null : db.TopTx;
            if (tx != null && obj.writer != tx)
            {
                tx.Track(obj, true);
            }
            change();
            if (db != null && tx == null)
            {
                obj.modified = true;
                if (obj.openMode != 2)
                {
                    db.FireModified(obj);
                }
            }
        }
    }
}
