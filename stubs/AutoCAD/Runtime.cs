// Stand-in for the AutoCAD .NET API: Autodesk.AutoCAD.Runtime (wrapper base classes, RX classes with the DXF name table, errors, command attributes).
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Base of the API's wrapper objects: disposable and remembers it.</summary>
    [Serializable]
    public class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; protected set; }

        public virtual void Dispose()
        {
            // Only marks the wrapper as disposed, whereas AutoCAD's wrapper also deals with the
            // unmanaged object behind it.
            IsDisposed = true;
        }
    }

    /// <summary>Base of every runtime-typed object.</summary>
    [Serializable]
    public class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type)
        {
            return RXClass.For(type);
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>Runtime class of a managed type: its AcDb class name and its DXF name.</summary>
    public sealed class RXClass : RXObject
    {
        // type name -> AcDb class name, DXF name
        private static readonly Dictionary<string, string[]> Names = new Dictionary<string, string[]>
        {
            { "DBObject", new[] { "AcDbObject", "" } },
            { "Entity", new[] { "AcDbEntity", "" } },
            { "Curve", new[] { "AcDbCurve", "" } },
            { "Line", new[] { "AcDbLine", "LINE" } },
            { "Arc", new[] { "AcDbArc", "ARC" } },
            { "Circle", new[] { "AcDbCircle", "CIRCLE" } },
            { "Polyline", new[] { "AcDbPolyline", "LWPOLYLINE" } },
            { "BlockReference", new[] { "AcDbBlockReference", "INSERT" } },
            { "DBText", new[] { "AcDbText", "TEXT" } },
            { "MText", new[] { "AcDbMText", "MTEXT" } },
            { "AttributeReference", new[] { "AcDbAttribute", "ATTRIB" } },
            { "AttributeDefinition", new[] { "AcDbAttributeDefinition", "ATTDEF" } },
            { "Hatch", new[] { "AcDbHatch", "HATCH" } },
            { "Dimension", new[] { "AcDbDimension", "DIMENSION" } },
            { "AlignedDimension", new[] { "AcDbAlignedDimension", "DIMENSION" } },
            { "MLeader", new[] { "AcDbMLeader", "MULTILEADER" } },
            { "MLeaderStyle", new[] { "AcDbMLeaderStyle", "MLEADERSTYLE" } },
            { "Xrecord", new[] { "AcDbXrecord", "XRECORD" } },
            { "DBDictionary", new[] { "AcDbDictionary", "DICTIONARY" } },
            { "Group", new[] { "AcDbGroup", "GROUP" } },
            { "SymbolTable", new[] { "AcDbSymbolTable", "TABLE" } },
            { "BlockTable", new[] { "AcDbBlockTable", "TABLE" } },
            { "LayerTable", new[] { "AcDbLayerTable", "TABLE" } },
            { "LinetypeTable", new[] { "AcDbLinetypeTable", "TABLE" } },
            { "TextStyleTable", new[] { "AcDbTextStyleTable", "TABLE" } },
            { "DimStyleTable", new[] { "AcDbDimStyleTable", "TABLE" } },
            { "RegAppTable", new[] { "AcDbRegAppTable", "TABLE" } },
            { "ViewTable", new[] { "AcDbViewTable", "TABLE" } },
            { "SymbolTableRecord", new[] { "AcDbSymbolTableRecord", "" } },
            { "BlockTableRecord", new[] { "AcDbBlockTableRecord", "BLOCK_RECORD" } },
            { "LayerTableRecord", new[] { "AcDbLayerTableRecord", "LAYER" } },
            { "LinetypeTableRecord", new[] { "AcDbLinetypeTableRecord", "LTYPE" } },
            { "TextStyleTableRecord", new[] { "AcDbTextStyleTableRecord", "STYLE" } },
            { "DimStyleTableRecord", new[] { "AcDbDimStyleTableRecord", "DIMSTYLE" } },
            { "RegAppTableRecord", new[] { "AcDbRegAppTableRecord", "APPID" } },
            { "ViewTableRecord", new[] { "AcDbViewTableRecord", "VIEW" } },
        };

        private static readonly Dictionary<Type, RXClass> Classes = new Dictionary<Type, RXClass>();

        private RXClass(Type type)
        {
            string[] names;
            if (Names.TryGetValue(type.Name, out names))
            {
                Name = names[0];
                DxfName = names[1];
            }
            else
            {
                // Types missing from the table get names built from their type name here, whereas
                // AutoCAD takes both names from the native class registered for the type.
                Name = "AcDb" + type.Name;
                DxfName = type.IsAbstract ? "" : type.Name.ToUpperInvariant();
            }
        }

        public string Name { get; private set; }

        public string DxfName { get; private set; }

        internal static RXClass For(Type type)
        {
            lock (Classes)
            {
                RXClass c;
                if (!Classes.TryGetValue(type, out c))
                {
                    c = new RXClass(type);
                    Classes[type] = c;
                }
                return c;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>Error raised by the host, carrying its status code.</summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus)
            : this(errorStatus, "e" + errorStatus)
        {
        }

        public Exception(ErrorStatus errorStatus, string message)
            : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; private set; }
    }

    /// <summary>Status codes of the host's errors.</summary>
    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 3,
        KeyNotFound = 8,
        InvalidIndex = 10,
        NullObjectId = 13,
        WrongObjectType = 20,
        WasErased = 81,
        NotOpenForWrite = 82,
        NotOpenForRead = 83,
        NoDatabase = 88,
        WrongDatabase = 90,
        AlreadyInDb = 99,
        FileNotFound = 107,
        DuplicateRecordName = 125,
        UndefinedLineType = 132,
        UnknownHandle = 187,
        BadDwgHeader = 251,
        RegappIdNotFound = 337,
        NullExtents = 359,
        NotApplicable = 360,
    }

    /// <summary>Marks a method as an AutoCAD command.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
            : this(globalName, CommandFlags.Modal)
        {
        }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            // The flags are dropped here, whereas AutoCAD's attribute keeps them in its Flags
            // property; AutoCAD's attribute also has constructors taking a group name and a local
            // name, which this one lacks.
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    /// <summary>How a command runs.</summary>
    [Flags]
    public enum CommandFlags
    {
        /// <summary>
        /// Only Modal is defined here, whereas AutoCAD's enum has many more flags, such as
        /// Transparent and UsePickSet.
        /// </summary>
        Modal = 0,
    }

    /// <summary>Entry point of a plug-in assembly.</summary>
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }
}
