// Stand-in for the AutoCAD .NET API: block references, their attributes and dynamic-block properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An insert of a block definition, placed by position, rotation, scale and normal.</summary>
    [Serializable]
    public class BlockReference : Entity
    {
        [ThreadStatic]
        private static int depth;

        private ObjectId blockTableRecord;
        private ObjectId dynamicBlockTableRecord;
        private Point3d position;
        private double rotation;
        private Scale3d scaleFactors = new Scale3d(1, 1, 1);
        private Vector3d normal = Vector3d.ZAxis;
        private List<ObjectId> attributeIds = new List<ObjectId>();
        // Attributes appended while the reference is not resident; they become resident with it.
        private List<AttributeReference> pendingAttributes = new List<AttributeReference>();
        private List<DynamicBlockReferenceProperty> dynamicProperties = new List<DynamicBlockReferenceProperty>();

        /// <summary>A reference to a definition; a dynamic definition gives it copies of its dynamic properties.</summary>
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position;
            this.blockTableRecord = blockTableRecord;
            dynamicBlockTableRecord = blockTableRecord;
            var record = EntityDb.Open(blockTableRecord) as BlockTableRecord;
            if (record != null)
            {
                dynamicProperties.AddRange(record.DynamicPropertyDefinitions.Select(p => p.Copy()));
            }
        }

        /// <summary>The name of the definition shown (an anonymous "*U" name once dynamic properties were changed).</summary>
        public string Name
        {
            get
            {
                var record = EntityDb.Open(blockTableRecord) as BlockTableRecord;
                return record == null ? string.Empty : record.Name;
            }
        }

        public ObjectId BlockTableRecord
        {
            get { return blockTableRecord; }
        }

        /// <summary>The dynamic definition this reference was made from (the same as BlockTableRecord for plain blocks).</summary>
        public ObjectId DynamicBlockTableRecord
        {
            get { return dynamicBlockTableRecord; }
        }

        public Point3d Position
        {
            get { return position; }
            set { CheckWrite(); position = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { CheckWrite(); rotation = Ocs.Normalize(value); }
        }

        public Scale3d ScaleFactors
        {
            get { return scaleFactors; }
            set { CheckWrite(); scaleFactors = value; }
        }

        /// <summary>Maps definition coordinates to the world: base point to Position, then scale, rotation and normal.
        /// Setting it sets Position, Rotation, ScaleFactors and the normal (a mirror gives a negative X scale).</summary>
        public Matrix3d BlockTransform
        {
            get { return Insertion() * Matrix3d.Displacement(Point3d.Origin - Origin()); }
            set
            {
                CheckWrite();
                SetInsertion(value * Matrix3d.Displacement(Origin().GetAsVector()), 1, 1);
            }
        }

        private Point3d Origin()
        {
            var record = EntityDb.Open(blockTableRecord) as BlockTableRecord;
            return record == null ? Point3d.Origin : record.Origin;
        }

        /// <summary>The placement without the base point: scale, rotation in the plane of the normal, then Position.</summary>
        private Matrix3d Insertion()
        {
            Vector3d x, y;
            Ocs.Axes(normal, out x, out y);
            Vector3d ex = (x * Math.Cos(rotation) + y * Math.Sin(rotation)) * scaleFactors.X;
            Vector3d ey = (y * Math.Cos(rotation) - x * Math.Sin(rotation)) * scaleFactors.Y;
            Vector3d ez = normal * scaleFactors.Z;
            return new Matrix3d(new double[]
            {
                ex.X, ey.X, ez.X, position.X,
                ex.Y, ey.Y, ez.Y, position.Y,
                ex.Z, ey.Z, ez.Z, position.Z,
                0, 0, 0, 1,
            });
        }

        /// <summary>Takes Position, the normal, Rotation and ScaleFactors from a placement matrix; the Y and Z scales get the given signs.</summary>
        private void SetInsertion(Matrix3d m, double signY, double signZ)
        {
            var cx = new Vector3d(m[0, 0], m[1, 0], m[2, 0]);
            var cy = new Vector3d(m[0, 1], m[1, 1], m[2, 1]);
            var cz = new Vector3d(m[0, 2], m[1, 2], m[2, 2]);
            position = new Point3d(m[0, 3], m[1, 3], m[2, 3]);
            Vector3d n = cz.Length > 1e-12 ? cz.GetNormal() * signZ : cx.CrossProduct(cy).GetNormal();
            normal = n.Length > 0 ? n : Vector3d.ZAxis;
            Vector3d x, y;
            Ocs.Axes(normal, out x, out y);
            double sy = signY < 0 ? -cy.Length : cy.Length;
            Vector3d up = sy == 0 ? y : cy / sy;
            rotation = Ocs.Normalize(Math.Atan2(up.DotProduct(y), up.DotProduct(x)) - Math.PI / 2);
            Vector3d dirX = x * Math.Cos(rotation) + y * Math.Sin(rotation);
            double sx = cx.DotProduct(dirX) < 0 ? -cx.Length : cx.Length;
            scaleFactors = new Scale3d(sx, sy, cz.DotProduct(normal));
        }

        public AttributeCollection AttributeCollection
        {
            get { return new AttributeCollection(this); }
        }

        public bool IsDynamicBlock
        {
            get { return dynamicProperties.Count > 0; }
        }

        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection
        {
            get
            {
                dynamicProperties.ForEach(p => p.Owner = this);
                return new DynamicBlockReferencePropertyCollection(dynamicProperties);
            }
        }

        internal List<ObjectId> AttributeIds
        {
            get { return attributeIds; }
        }

        internal List<AttributeReference> PendingAttributes
        {
            get { return pendingAttributes; }
        }

        internal ObjectId AddAttribute(AttributeReference attribute)
        {
            if (Database == null)
            {
                pendingAttributes.Add(attribute);
                return ObjectId.Null;
            }
            return Database.AddObject(attribute, ObjectId, id => attributeIds.Add(id));
        }

        /// <summary>Called after a dynamic property value changed: a value that differs from the definition's
        /// makes the reference show an anonymous copy of the definition.</summary>
        internal void DynamicValueChanged()
        {
            var definition = EntityDb.Open(dynamicBlockTableRecord) as BlockTableRecord;
            if (Database == null || definition == null || blockTableRecord != dynamicBlockTableRecord)
            {
                return;
            }
            bool differs = dynamicProperties.Any(p =>
            {
                var d = definition.DynamicPropertyDefinitions.FirstOrDefault(q => q.PropertyName == p.PropertyName);
                return d == null || !Equals(d.Value, p.Value);
            });
            if (!differs)
            {
                return;
            }
            var table = (BlockTable)EntityDb.Open(Database.BlockTableId);
            var anonymous = new BlockTableRecord();
            anonymous.name = "*U";
            anonymous.Origin = definition.Origin;
            table.Prepare(anonymous);
            table.Attach(anonymous);
            // In this stub the anonymous copy holds the definition's entities unchanged, while
            // AutoCAD reshapes the anonymous block's geometry by the block's actions for the new
            // property values.
            foreach (ObjectId id in definition)
            {
                var entity = EntityDb.Open(id) as Entity;
                if (entity != null)
                {
                    anonymous.AppendEntity((Entity)entity.Clone());
                }
            }
            blockTableRecord = anonymous.ObjectId;
        }

        /// <summary>A deep copy: attributes are copied too and become resident with the copy.</summary>
        public override object Clone()
        {
            var copy = (BlockReference)base.Clone();
            copy.attributeIds = new List<ObjectId>();
            foreach (ObjectId id in attributeIds)
            {
                var attribute = EntityDb.Open(id) as AttributeReference;
                if (attribute != null)
                {
                    copy.pendingAttributes.Add((AttributeReference)attribute.Clone());
                }
            }
            return copy;
        }

        protected internal override IEnumerable<ObjectId> OwnedIds()
        {
            return base.OwnedIds().Concat(attributeIds);
        }

        protected internal override void OnAppended()
        {
            base.OnAppended();
            List<AttributeReference> pending = pendingAttributes;
            pendingAttributes = new List<AttributeReference>();
            pending.ForEach(a => AddAttribute(a));
            DynamicValueChanged();
        }

        internal override ExtentsBuilder GetExtents()
        {
            return GetExtents(Matrix3d.Identity);
        }

        internal override ExtentsBuilder GetExtents(Matrix3d transform)
        {
            var ext = new ExtentsBuilder();
            var record = EntityDb.Open(blockTableRecord) as BlockTableRecord;
            if (record != null && depth < 32)
            {
                Matrix3d inner = transform * BlockTransform;
                depth++;
                try
                {
                    foreach (ObjectId id in record)
                    {
                        var entity = EntityDb.Open(id) as Entity;
                        var definition = entity as AttributeDefinition;
                        if (entity != null && entity.Visible && (definition == null || (definition.Constant && !definition.Invisible)))
                        {
                            ext.Add(entity.GetExtents(inner));
                        }
                    }
                }
                finally
                {
                    depth--;
                }
            }
            foreach (AttributeReference attribute in Attributes())
            {
                if (attribute.Visible && !attribute.Invisible)
                {
                    ext.Add(attribute.GetExtents(transform));
                }
            }
            return ext;
        }

        private IEnumerable<AttributeReference> Attributes()
        {
            return attributeIds.Select(id => EntityDb.Open(id) as AttributeReference).Where(a => a != null).Concat(pendingAttributes);
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            SetInsertion(transform * Insertion(), scaleFactors.Y < 0 ? -1 : 1, scaleFactors.Z < 0 ? -1 : 1);
            foreach (ObjectId id in attributeIds)
            {
                var attribute = EntityDb.Open(id) as AttributeReference;
                if (attribute != null)
                {
                    EntityDb.Modify(attribute, () => attribute.ApplyTransform(transform));
                }
            }
            pendingAttributes.ForEach(p => p.ApplyTransform(transform));
        }
    }

    /// <summary>The attribute ids of a block reference.</summary>
    public class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference owner;

        internal AttributeCollection(BlockReference owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return Live().Count + owner.PendingAttributes.Count; }
        }

        /// <summary>Adds an attribute owned by the reference (resident now, or when the reference is appended).</summary>
        public ObjectId AppendAttribute(AttributeReference attributeReference)
        {
            owner.CheckWrite();
            if (attributeReference == null || attributeReference.Database != null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(attributeReference == null ? ErrorStatus.InvalidInput : ErrorStatus.AlreadyInDb);
            }
            return owner.AddAttribute(attributeReference);
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return Live().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private List<ObjectId> Live()
        {
            return owner.AttributeIds.Where(id => !id.IsErased).ToList();
        }
    }

    /// <summary>
    /// A dynamic-block parameter of a reference. The stand-in-only constructor lets a test author the
    /// definitions (BlockTableRecord.DynamicPropertyDefinitions) that new references copy.
    /// </summary>
    [Serializable]
    public class DynamicBlockReferenceProperty
    {
        private readonly string propertyName;
        private readonly string description;
        private readonly short propertyTypeCode;
        private readonly bool readOnly;
        private readonly object[] allowedValues;
        private object value;
        [NonSerialized]
        internal BlockReference Owner;

        /// <summary>Stand-in only: a parameter with its value, type code (40 real, 70 short, 90 long, 1 text...), and allowed values (none: any).</summary>
        public DynamicBlockReferenceProperty(string propertyName, object value, short propertyTypeCode, bool readOnly, string description, params object[] allowedValues)
        {
            this.propertyName = propertyName;
            this.value = value;
            this.propertyTypeCode = propertyTypeCode;
            this.readOnly = readOnly;
            this.description = description ?? string.Empty;
            this.allowedValues = allowedValues ?? new object[0];
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public string Description
        {
            get { return description; }
        }

        public short PropertyTypeCode
        {
            get { return propertyTypeCode; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
        }

        /// <summary>The value; setting checks read-only, the value's type against the type code, and the allowed values.</summary>
        public object Value
        {
            get { return value; }
            set
            {
                if (readOnly || value == null || !TypeFits(value) || (allowedValues.Length > 0 && !allowedValues.Contains(value)))
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
                }
                BlockReference owner = Owner;
                if (owner == null || owner.Database == null)
                {
                    this.value = value;
                    return;
                }
                EntityDb.Modify(owner, () =>
                {
                    this.value = value;
                    owner.DynamicValueChanged();
                });
            }
        }

        public object[] GetAllowedValues()
        {
            return (object[])allowedValues.Clone();
        }

        internal DynamicBlockReferenceProperty Copy()
        {
            return new DynamicBlockReferenceProperty(propertyName, value, propertyTypeCode, readOnly, description, allowedValues);
        }

        private bool TypeFits(object v)
        {
            switch (propertyTypeCode)
            {
                case 40:
                    return v is double;
                case 70:
                    return v is short;
                case 90:
                    return v is int || v is long;
                default:
                    return value == null || v.GetType() == value.GetType();
            }
        }
    }

    /// <summary>The dynamic-block parameters of a reference.</summary>
    public class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>
    {
        private readonly List<DynamicBlockReferenceProperty> items;

        internal DynamicBlockReferencePropertyCollection(List<DynamicBlockReferenceProperty> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public DynamicBlockReferenceProperty this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
