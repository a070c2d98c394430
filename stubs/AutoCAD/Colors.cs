// Stand-in for the AutoCAD .NET API: entity and layer colours (Autodesk.AutoCAD.Colors).
using System;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>How a colour is given.</summary>
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195,
    }

    /// <summary>A colour: by layer, by block, or an AutoCAD colour index.</summary>
    [Serializable]
    public sealed class Color
    {
        private Color(ColorMethod method, short index)
        {
            ColorMethod = method;
            ColorIndex = index;
        }

        public ColorMethod ColorMethod { get; private set; }

        /// <summary>The colour index: 0 by block, 256 by layer, 1..255 a colour.</summary>
        public short ColorIndex { get; private set; }

        /// <summary>A colour from a method and an index; index 0 means by block and 256 by layer.</summary>
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorMethod == ColorMethod.ByLayer || colorIndex == 256)
            {
                return new Color(ColorMethod.ByLayer, 256);
            }
            if (colorMethod == ColorMethod.ByBlock || colorIndex == 0)
            {
                return new Color(ColorMethod.ByBlock, 0);
            }
            if (colorIndex < 0 || colorIndex > 256)
            {
                throw new ArgumentOutOfRangeException("colorIndex");
            }
            return new Color(colorMethod, colorIndex);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Color;
            return other != null && other.ColorMethod == ColorMethod && other.ColorIndex == ColorIndex;
        }

        public override int GetHashCode()
        {
            return ((int)ColorMethod << 16) | (ushort)ColorIndex;
        }

        public override string ToString()
        {
            switch (ColorMethod)
            {
                case ColorMethod.ByLayer:
                    return "BYLAYER";
                case ColorMethod.ByBlock:
                    return "BYBLOCK";
                default:
                    return ColorIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
