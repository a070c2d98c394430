/*
 * Gathers in one mutable object the AutoCAD handles and spacing lists for an axis grid. These are
 * its style, insertion point, name, AxisAttr, the ObjectId of a new axis entity and a list of
 * block references. It also keeps the grid's old widths and depths next to new ones. The accessors
 * only read and write the fields. They do no validation, copying or change notification, so any
 * pairing of old and new values rests with the code that fills them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZenleVio.Model
{
    public class AxisStatusAttr
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private emEntityStyle _style;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point3d _axisPosition;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AxisAttr _attr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObjectId _newAxisObj;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<BlockReference> _devices;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _oldWidths;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _oldDepths;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _newGridWidths;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _newGridDepths;

        public emEntityStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        public Point3d AxisPosition
        {
            get
            {
                return _axisPosition;
            }
            set
            {
                _axisPosition = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public AxisAttr Attr
        {
            get
            {
                return _attr;
            }
            set
            {
                _attr = value;
            }
        }

        public ObjectId NewAxisObj
        {
            get
            {
                return _newAxisObj;
            }
            set
            {
                _newAxisObj = value;
            }
        }

        public List<BlockReference> Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                _devices = value;
            }
        }
        public List<int> oldWidths
        {
            get
            {
                return _oldWidths;
            }
            set
            {
                _oldWidths = value;
            }
        }
        public List<int> oldDepths
        {
            get
            {
                return _oldDepths;
            }
            set
            {
                _oldDepths = value;
            }
        }
        public List<int> newGridWidths
        {
            get
            {
                return _newGridWidths;
            }
            set
            {
                _newGridWidths = value;
            }
        }
        public List<int> newGridDepths
        {
            get
            {
                return _newGridDepths;
            }
            set
            {
                _newGridDepths = value;
            }
        }
    }
}
