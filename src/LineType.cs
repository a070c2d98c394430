/*
 * Plain data holder describing a line type: its name, description, colour index, dash pattern,
 * text and shape fields, and the AutoCAD ObjectId it maps to. Nothing is computed, and the two
 * getter methods simply return the matching properties.
 */
namespace ZenleVio
{
    using System.Collections.Generic;
    using Autodesk.AutoCAD.DatabaseServices;

    public class LineType
    {
        public string Name
        {
            get;
            set;
        }

        public string Desp
        {
            get;
            set;
        }

        public int ColorIndex
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public double PatternLength
        {
            get;
            set;
        }

        public int NumDashes
        {
            get;
            set;
        }

        /// <summary>
        /// As reference-type auto-properties, this list and ShapeOffset stay null until a caller
        /// assigns them.
        /// </summary>
        public List<double> DashLength
        {
            get;
            set;
        }

        public List<double> ShapeOffset
        {
            get;
            set;
        }

        public string FontName
        {
            get;
            set;
        }

        public double Scale
        {
            get;
            set;
        }

        public double Rotate
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the default ObjectId value until it is assigned.
        /// </summary>
        public ObjectId LineTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// 线型名
        /// </summary>
        public string GetName()
        {
            // Returns Name unchanged, so it always agrees with the property.
            return Name;
        }

        /// <summary>
        /// 线型所用的颜色号
        /// </summary>
        public int GetColorIndex()
        {
            return ColorIndex;
        }
    }
}
