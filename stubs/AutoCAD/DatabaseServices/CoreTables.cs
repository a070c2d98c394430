// Stand-in for the AutoCAD .NET API: symbol tables and their records (block, layer, linetype, text style, dim style, regapp, view).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Table of named records with case-insensitive names.</summary>
    [Serializable]
    public abstract class SymbolTable : DBObject
    {
        internal readonly List<ObjectId> records = new List<ObjectId>();

        internal abstract Type RecordType { get; }

        public ObjectId this[string key]
        {
            get
            {
                SymbolTableRecord r = Find(key);
                if (r == null)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + key);
                }
                return r.ObjectId;
            }
        }

        public bool Has(string key)
        {
            return Find(key) != null;
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            AssertWriteEnabled();
            if (db == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase);
            }
            if (value == null || !RecordType.IsInstanceOfType(value))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WrongObjectType);
            }
            if (value.db != null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            Prepare(value);
            if (string.IsNullOrEmpty(value.name))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            }
            if (Find(value.name) != null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName: " + value.name);
            }
            ObjectId added = Attach(value);
            BlockTableRecord block = value as BlockTableRecord;
            if (block != null && block.pendingEntities != null)
            {
                // Entities appended before the record was added join the database with it.
                foreach (Entity entity in block.pendingEntities)
                {
                    block.AppendEntity(entity);
                }
                block.pendingEntities = null;
            }
            return added;
        }

        public SymbolTableEnumerator GetEnumerator()
        {
            return new SymbolTableEnumerator(records.ToList());
        }

        /// <summary>The live record of a name (null when none).</summary>
        internal SymbolTableRecord Find(string name)
        {
            foreach (ObjectId id in records)
            {
                var r = id.Peek() as SymbolTableRecord;
                if (r != null && !r.erased && string.Equals(r.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>Makes a record resident in this table without open checks.</summary>
        internal ObjectId Attach(SymbolTableRecord record)
        {
            db.Touch(this);
            return db.AddObject(record, ObjectId, id => records.Add(id));
        }

        /// <summary>Fills in what a record needs before it is added.</summary>
        internal virtual void Prepare(SymbolTableRecord record)
        {
        }

        protected internal override IEnumerable<ObjectId> OwnedIds()
        {
            return base.OwnedIds().Concat(records);
        }
    }

    /// <summary>Enumerates the live record ids of a symbol table.</summary>
    public class SymbolTableEnumerator : IEnumerator, IDisposable
    {
        private readonly List<ObjectId> ids;
        private int index = -1;

        internal SymbolTableEnumerator(List<ObjectId> ids)
        {
            this.ids = ids;
        }

        public ObjectId Current
        {
            get { return ids[index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            do
            {
                index++;
            }
            while (index < ids.Count && ids[index].IsErased);
            return index < ids.Count;
        }

        public void Reset()
        {
            index = -1;
        }

        /// <summary>
        /// Dispose is empty and frees nothing in this stub; in AutoCAD the enumerator wraps a
        /// native iterator, and Dispose releases it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Named record of a symbol table.</summary>
    [Serializable]
    public abstract class SymbolTableRecord : DBObject
    {
        internal string name = "";

        public string Name
        {
            get { return name; }
            set
            {
                AssertWriteEnabled();
                if (string.IsNullOrEmpty(value))
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
                }
                var table = ownerId.Peek() as SymbolTable;
                SymbolTableRecord other = table == null ? null : table.Find(value);
                if (other != null && other != this)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName: " + value);
                }
                name = value;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>Table of block definitions.</summary>
    [Serializable]
    public class BlockTable : SymbolTable
    {
        internal override Type RecordType
        {
            get { return typeof(BlockTableRecord); }
        }

        internal override void Prepare(SymbolTableRecord record)
        {
            if (string.Equals(record.name, "*U", StringComparison.OrdinalIgnoreCase))
            {
                int n = 1;
                while (Find("*U" + n) != null)
                {
                    n++;
                }
                record.name = "*U" + n;
            }
        }
    }

    /// <summary>Block definition: an ordered list of owned entities with a base point.</summary>
    [Serializable]
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        private readonly List<ObjectId> entities = new List<ObjectId>();
        private readonly List<DynamicBlockReferenceProperty> dynamicProperties = new List<DynamicBlockReferenceProperty>();
        internal Point3d origin;
        private bool explodable = true;
        [NonSerialized]
        internal List<Entity> pendingEntities;

        public static string ModelSpace
        {
            get { return "*Model_Space"; }
        }

        public static string PaperSpace
        {
            get { return "*Paper_Space"; }
        }

        public Point3d Origin
        {
            get { return origin; }
            set { AssertWriteEnabled(); origin = value; }
        }

        public bool Explodable
        {
            get { return explodable; }
            set { AssertWriteEnabled(); explodable = value; }
        }

        public bool IsLayout
        {
            get
            {
                return name.Equals(ModelSpace, StringComparison.OrdinalIgnoreCase)
                    || name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsAnonymous
        {
            get { return name.StartsWith("*", StringComparison.Ordinal) && !IsLayout; }
        }

        public bool HasAttributeDefinitions
        {
            get { return entities.Any(id => !id.IsErased && id.Peek() is AttributeDefinition); }
        }

        /// <summary>Stand-in only: the dynamic properties that references of this block get.</summary>
        public List<DynamicBlockReferenceProperty> DynamicPropertyDefinitions
        {
            get { return dynamicProperties; }
        }

        public ObjectId AppendEntity(Entity entity)
        {
            AssertWriteEnabled();
            if (entity.Database != null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            if (db == null)
            {
                // A record not yet in a database keeps the entity until the block table adds it.
                (pendingEntities ?? (pendingEntities = new List<Entity>())).Add(entity);
                return ObjectId.Null;
            }
            return db.AddObject(entity, ObjectId, id => entities.Add(id));
        }

        public BlockTableRecordEnumerator GetEnumerator()
        {
            return new BlockTableRecordEnumerator(entities.ToList());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Adds an entity id to the list without open checks (cloning).</summary>
        internal void Link(ObjectId id)
        {
            entities.Add(id);
        }

        /// <summary>Erases and forgets every entity (redefinition).</summary>
        internal void Clear()
        {
            foreach (DBObject e in entities.Select(i => i.Peek()).Where(e => e != null && !e.erased))
            {
                db.SetErased(e, true);
            }
            entities.Clear();
        }

        protected internal override IEnumerable<ObjectId> OwnedIds()
        {
            return base.OwnedIds().Concat(entities);
        }
    }

    /// <summary>Enumerates the live entity ids of a block definition.</summary>
    public class BlockTableRecordEnumerator : SymbolTableEnumerator
    {
        internal BlockTableRecordEnumerator(List<ObjectId> ids)
            : base(ids)
        {
        }
    }

    /// <summary>Table of layers.</summary>
    [Serializable]
    public class LayerTable : SymbolTable
    {
        internal override Type RecordType
        {
            get { return typeof(LayerTableRecord); }
        }

        internal override void Prepare(SymbolTableRecord record)
        {
            var layer = (LayerTableRecord)record;
            if (layer.linetype.IsNull)
            {
                var lt = db.LinetypeTableId.Peek() as SymbolTable;
                SymbolTableRecord continuous = lt == null ? null : lt.Find("Continuous");
                layer.linetype = continuous == null ? ObjectId.Null : continuous.ObjectId;
            }
        }

        /// <summary>Sets IsUsed of every layer: layer 0, the current layer and layers of live entities.</summary>
        public void GenerateUsageData()
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "0" };
            foreach (Entity e in db.Objects.OfType<Entity>().Where(e => !e.IsErased))
            {
                used.Add(e.Layer ?? "");
            }
            foreach (LayerTableRecord layer in records.Select(i => i.Peek()).OfType<LayerTableRecord>())
            {
                layer.used = used.Contains(layer.name) || layer.ObjectId == db.Clayer;
            }
        }
    }

    /// <summary>Layer: colour, linetype, lineweight and visibility flags.</summary>
    [Serializable]
    public class LayerTableRecord : SymbolTableRecord
    {
        internal ObjectId linetype;
        private Color color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        private LineWeight lineWeight = LineWeight.ByLineWeightDefault;
        private bool off;
        [NonSerialized] internal bool used;

        public Color Color
        {
            get { return color; }
            set { AssertWriteEnabled(); color = value; }
        }

        public ObjectId LinetypeObjectId
        {
            get { return linetype; }
            set { AssertWriteEnabled(); linetype = value; }
        }

        public LineWeight LineWeight
        {
            get { return lineWeight; }
            set { AssertWriteEnabled(); lineWeight = value; }
        }

        public bool IsOff
        {
            get { return off; }
            set { AssertWriteEnabled(); off = value; }
        }

        /// <summary>Valid after LayerTable.GenerateUsageData.</summary>
        public bool IsUsed
        {
            get { return used; }
        }
    }

    /// <summary>Table of linetypes.</summary>
    [Serializable]
    public class LinetypeTable : SymbolTable
    {
        internal override Type RecordType
        {
            get { return typeof(LinetypeTableRecord); }
        }
    }

    /// <summary>Linetype: description and a dash pattern whose dashes may carry a shape or a text.</summary>
    [Serializable]
    public class LinetypeTableRecord : SymbolTableRecord
    {
        [Serializable]
        internal sealed class Dash
        {
            internal double Length;
            internal ObjectId Style;
            internal Vector2d Offset;
            internal double Scale = 1;
            internal double Rotation;
            internal string Text = "";
        }

        internal readonly List<Dash> dashes = new List<Dash>();
        private string description = "";
        private double patternLength;

        public string AsciiDescription
        {
            get { return description; }
            set { AssertWriteEnabled(); description = value ?? ""; }
        }

        public double PatternLength
        {
            get { return patternLength; }
            set { AssertWriteEnabled(); patternLength = value; }
        }

        public int NumDashes
        {
            get { return dashes.Count; }
            set
            {
                AssertWriteEnabled();
                while (dashes.Count > Math.Max(0, value))
                {
                    dashes.RemoveAt(dashes.Count - 1);
                }
                while (dashes.Count < value)
                {
                    dashes.Add(new Dash());
                }
            }
        }

        public double DashLengthAt(int index)
        {
            return At(index).Length;
        }

        public void SetDashLengthAt(int index, double value)
        {
            AssertWriteEnabled();
            At(index).Length = value;
        }

        public void SetShapeStyleAt(int index, ObjectId value)
        {
            AssertWriteEnabled();
            At(index).Style = value;
        }

        public void SetShapeOffsetAt(int index, Vector2d value)
        {
            AssertWriteEnabled();
            At(index).Offset = value;
        }

        public void SetShapeScaleAt(int index, double value)
        {
            AssertWriteEnabled();
            At(index).Scale = value;
        }

        public void SetShapeRotationAt(int index, double value)
        {
            AssertWriteEnabled();
            At(index).Rotation = value;
        }

        public string TextAt(int index)
        {
            return At(index).Text;
        }

        public void SetTextAt(int index, string value)
        {
            AssertWriteEnabled();
            At(index).Text = value ?? "";
        }

        private Dash At(int index)
        {
            if (index < 0 || index >= dashes.Count)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            }
            return dashes[index];
        }
    }

    /// <summary>Table of text styles.</summary>
    [Serializable]
    public class TextStyleTable : SymbolTable
    {
        internal override Type RecordType
        {
            get { return typeof(TextStyleTableRecord); }
        }
    }

    /// <summary>Text style: font files, fixed height and width factor.</summary>
    [Serializable]
    public class TextStyleTableRecord : SymbolTableRecord
    {
        private string fileName = "txt";
        private string bigFontFileName = "";
        private double textSize;
        private double xScale = 1;

        public string FileName
        {
            get { return fileName; }
            set { AssertWriteEnabled(); fileName = value ?? ""; }
        }

        public string BigFontFileName
        {
            get { return bigFontFileName; }
            set { AssertWriteEnabled(); bigFontFileName = value ?? ""; }
        }

        public double TextSize
        {
            get { return textSize; }
            set { AssertWriteEnabled(); textSize = value; }
        }

        public double XScale
        {
            get { return xScale; }
            set { AssertWriteEnabled(); xScale = value; }
        }
    }

    /// <summary>Table of dimension styles.</summary>
    [Serializable]
    public class DimStyleTable : SymbolTable
    {
        internal override Type RecordType
        {
            get { return typeof(DimStyleTableRecord); }
        }
    }

    /// <summary>Dimension style: the DIMxxx variables the plug-in sets (metric defaults).</summary>
    [Serializable]
    public class DimStyleTableRecord : SymbolTableRecord
    {
        /// <summary>
        /// These starting values are metric ones, for example an arrow and text size of 2.5, DIMTAD
        /// 1 and DIMTIH off. A new DimStyleTableRecord in AutoCAD starts from the imperial DIMxxx
        /// defaults instead, such as 0.18 for those sizes, DIMTAD 0 and DIMTIH on.
        /// </summary>
        private double dimasz = 2.5;
        private ObjectId dimblk;
        private Color dimclrt = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        private int dimdec = 2;
        private double dimexe = 1.25;
        private double dimexo = 0.625;
        private double dimgap = 0.625;
        private double dimscale = 1;
        private int dimtad = 1;
        private bool dimtih;
        private ObjectId dimtxsty;
        private double dimtxt = 2.5;

        public double Dimasz
        {
            get { return dimasz; }
            set { AssertWriteEnabled(); dimasz = value; }
        }

        public ObjectId Dimblk
        {
            get { return dimblk; }
            set { AssertWriteEnabled(); dimblk = value; }
        }

        public Color Dimclrt
        {
            get { return dimclrt; }
            set { AssertWriteEnabled(); dimclrt = value; }
        }

        public int Dimdec
        {
            get { return dimdec; }
            set { AssertWriteEnabled(); dimdec = value; }
        }

        public double Dimexe
        {
            get { return dimexe; }
            set { AssertWriteEnabled(); dimexe = value; }
        }

        public double Dimexo
        {
            get { return dimexo; }
            set { AssertWriteEnabled(); dimexo = value; }
        }

        public double Dimgap
        {
            get { return dimgap; }
            set { AssertWriteEnabled(); dimgap = value; }
        }

        public double Dimscale
        {
            get { return dimscale; }
            set { AssertWriteEnabled(); dimscale = value; }
        }

        public int Dimtad
        {
            get { return dimtad; }
            set { AssertWriteEnabled(); dimtad = value; }
        }

        public bool Dimtih
        {
            get { return dimtih; }
            set { AssertWriteEnabled(); dimtih = value; }
        }

        public ObjectId Dimtxsty
        {
            get { return dimtxsty; }
            set { AssertWriteEnabled(); dimtxsty = value; }
        }

        public double Dimtxt
        {
            get { return dimtxt; }
            set { AssertWriteEnabled(); dimtxt = value; }
        }
    }

    /// <summary>Table of registered applications (XData owners).</summary>
    [Serializable]
    public class RegAppTable : SymbolTable
    {
        internal override Type RecordType
        {
            get { return typeof(RegAppTableRecord); }
        }
    }

    /// <summary>Registered application name.</summary>
    [Serializable]
    public class RegAppTableRecord : SymbolTableRecord
    {
    }

    /// <summary>Table of named views.</summary>
    [Serializable]
    public class ViewTable : SymbolTable
    {
        internal override Type RecordType
        {
            get { return typeof(ViewTableRecord); }
        }
    }

    /// <summary>View: centre and size of the visible area.</summary>
    [Serializable]
    public class ViewTableRecord : SymbolTableRecord
    {
        private Point2d centerPoint;
        private double height = 1;
        private double width = 1;

        public Point2d CenterPoint
        {
            get { return centerPoint; }
            set { AssertWriteEnabled(); centerPoint = value; }
        }

        public double Height
        {
            get { return height; }
            set { AssertWriteEnabled(); height = value; }
        }

        public double Width
        {
            get { return width; }
            set { AssertWriteEnabled(); width = value; }
        }
    }
}
