// Stand-in for the AutoCAD .NET API: text entities (DBText, MText, AttributeDefinition, AttributeReference) and their enums.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Horizontal alignment of single-line text.</summary>
    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2,
        TextAlign = 3,
        TextMid = 4,
        TextFit = 5,
    }

    /// <summary>Vertical alignment of single-line text.</summary>
    public enum TextVerticalMode
    {
        TextBase = 0,
        TextVerticalMid = 2,
        TextTop = 3,
    }

    /// <summary>Where multiline text is anchored at its location.</summary>
    public enum AttachmentPoint
    {
        TopLeft = 1,
        MiddleCenter = 5,
    }

    /// <summary>How the distance between lines of multiline text is applied.</summary>
    public enum LineSpacingStyle
    {
        AtLeast = 1,
        Exactly = 2,
    }

    /// <summary>Rough text measures shared by the text entities.</summary>
    internal static class TextMeasure
    {
        /// <summary>Approximate width of a line of text in units of the text height (wide characters count 1, others 0.7).</summary>
        public static double Width(string text)
        {
            double w = 0;
            foreach (char ch in text ?? string.Empty)
            {
                w += ch >= 0x2E80 ? 1.0 : 0.7;
            }
            return w;
        }

        public static void AddBox(ExtentsBuilder ext, Point3d origin, double rotation, double x0, double y0, double x1, double y1)
        {
            var dx = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);
            var dy = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0);
            ext.Add(origin + dx * x0 + dy * y0).Add(origin + dx * x1 + dy * y0);
            ext.Add(origin + dx * x1 + dy * y1).Add(origin + dx * x0 + dy * y1);
        }

        /// <summary>The new rotation, the factor along the text direction and the factor across it after a transform.</summary>
        public static void Transform(Matrix3d m, ref double rotation, out double alongScale, out double acrossScale)
        {
            Vector3d along = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0).TransformBy(m);
            Vector3d across = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0).TransformBy(m);
            rotation = Ocs.Angle(along, Vector3d.ZAxis);
            alongScale = along.Length;
            acrossScale = across.Length;
        }
    }

    /// <summary>Single-line text.</summary>
    [Serializable]
    public class DBText : Entity
    {
        private Point3d position;
        private Point3d alignmentPoint;
        private TextHorizontalMode horizontalMode = TextHorizontalMode.TextLeft;
        private TextVerticalMode verticalMode = TextVerticalMode.TextBase;
        private double height = 2.5;
        private double widthFactor = 1.0;
        private double rotation;
        private string textString = string.Empty;
        private ObjectId textStyleId;

        public string TextString
        {
            get { return textString; }
            set { CheckWrite(); textString = value ?? string.Empty; }
        }

        /// <summary>The insertion point; for aligned modes (other than align and fit) it follows from the alignment point.</summary>
        public Point3d Position
        {
            // For the aligned modes this getter works out the insertion point from the alignment
            // point on every read, so it follows each edit at once; AutoCAD keeps the stored
            // Position until AdjustAlignment recomputes it.
            get { return IsLeftBase || horizontalMode == TextHorizontalMode.TextAlign || horizontalMode == TextHorizontalMode.TextFit ? position : AlignedPosition(); }
            set { CheckWrite(); position = value; }
        }

        public Point3d AlignmentPoint
        {
            get { return IsLeftBase ? position : alignmentPoint; }
            set { CheckWrite(); alignmentPoint = value; }
        }

        public TextHorizontalMode HorizontalMode
        {
            get { return horizontalMode; }
            set { CheckWrite(); horizontalMode = value; }
        }

        public TextVerticalMode VerticalMode
        {
            get { return verticalMode; }
            set { CheckWrite(); verticalMode = value; }
        }

        public double Height
        {
            get { return height; }
            set { CheckWrite(); height = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { CheckWrite(); rotation = value; }
        }

        public ObjectId TextStyleId
        {
            get { return textStyleId; }
            set { CheckWrite(); textStyleId = value; }
        }

        /// <summary>Recomputes the insertion point from the alignment point, as the host does after an edit.</summary>
        public void AdjustAlignment(Database alignmentDb)
        {
            CheckWrite();
            position = Position;
        }

        private bool IsLeftBase
        {
            get { return horizontalMode == TextHorizontalMode.TextLeft && verticalMode == TextVerticalMode.TextBase; }
        }

        private double TextWidth
        {
            get
            {
                if (horizontalMode == TextHorizontalMode.TextAlign || horizontalMode == TextHorizontalMode.TextFit)
                {
                    return position.DistanceTo(alignmentPoint);
                }
                // Width is estimated from the character count alone (0.7 or 1 times the height per
                // character, times the width factor), while AutoCAD measures the glyphs of the
                // text style's font, so extents and aligned positions here are approximate.
                return TextMeasure.Width(textString) * height * widthFactor;
            }
        }

        private Point3d AlignedPosition()
        {
            double w = TextWidth;
            double x = horizontalMode == TextHorizontalMode.TextRight ? w : horizontalMode == TextHorizontalMode.TextLeft ? 0 : w / 2;
            double y = verticalMode == TextVerticalMode.TextTop ? height : verticalMode == TextVerticalMode.TextVerticalMid ? height / 2 : 0;
            if (horizontalMode == TextHorizontalMode.TextMid)
            {
                y = height / 2;
            }
            var dx = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);
            var dy = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0);
            return alignmentPoint - dx * x - dy * y;
        }

        /// <summary>Copies the text properties of another text (used for attributes).</summary>
        internal void CopyTextFrom(DBText other)
        {
            position = other.position;
            alignmentPoint = other.alignmentPoint;
            horizontalMode = other.horizontalMode;
            verticalMode = other.verticalMode;
            height = other.height;
            widthFactor = other.widthFactor;
            rotation = other.rotation;
            textString = other.textString;
            textStyleId = other.textStyleId;
        }

        internal override ExtentsBuilder GetExtents()
        {
            var ext = new ExtentsBuilder();
            double rot = rotation;
            if (horizontalMode == TextHorizontalMode.TextAlign || horizontalMode == TextHorizontalMode.TextFit)
            {
                rot = Ocs.Angle(alignmentPoint - position, Vector3d.ZAxis);
            }
            TextMeasure.AddBox(ext, Position, rot, 0, 0, TextWidth, height);
            return ext;
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            position = Position.TransformBy(transform);
            alignmentPoint = alignmentPoint.TransformBy(transform);
            double along, across;
            TextMeasure.Transform(transform, ref rotation, out along, out across);
            height *= across;
            if (across > 0)
            {
                widthFactor *= along / across;
            }
        }
    }

    /// <summary>An attribute template of a block definition.</summary>
    [Serializable]
    public class AttributeDefinition : DBText
    {
        private string tag = string.Empty;
        private bool constant;
        private bool invisible;

        public string Tag
        {
            get { return tag; }
            set { CheckWrite(); tag = (value ?? string.Empty).ToUpperInvariant(); }
        }

        /// <summary>
        /// Constant and Invisible have no setters here and so always read false, whereas AutoCAD
        /// lets a definition set both.
        /// </summary>
        public bool Constant
        {
            get { return constant; }
        }

        public bool Invisible
        {
            get { return invisible; }
        }
    }

    /// <summary>An attribute value of a block reference.</summary>
    [Serializable]
    public class AttributeReference : DBText
    {
        private string tag = string.Empty;
        private bool invisible;

        /// <summary>
        /// Tag and Invisible can only be read here and are set only by SetAttributeFromBlock;
        /// AutoCAD's AttributeReference lets both be set directly.
        /// </summary>
        public string Tag
        {
            get { return tag; }
        }

        public bool Invisible
        {
            get { return invisible; }
        }

        /// <summary>Takes tag, text, style and placement from a definition, placed by the block transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            CheckWrite();
            CopyTextFrom(attributeDefinition);
            CopyEntityProperties(attributeDefinition);
            tag = attributeDefinition.Tag;
            invisible = attributeDefinition.Invisible;
            ApplyTransform(blockTransform);
        }
    }

    /// <summary>Multiline text; lines are separated by "\P" or new lines.</summary>
    [Serializable]
    public class MText : Entity
    {
        /// <summary>
        /// No property exposes this field, so an MText stays anchored at the origin until
        /// ApplyTransform moves it; AutoCAD's MText has a settable Location.
        /// </summary>
        private Point3d location;
        private string contents = string.Empty;
        private double textHeight = 2.5;
        private double rotation;
        private AttachmentPoint attachment = AttachmentPoint.TopLeft;
        private LineSpacingStyle lineSpacingStyle = LineSpacingStyle.AtLeast;
        private ObjectId textStyleId;

        public string Contents
        {
            get { return contents; }
            set { CheckWrite(); contents = value ?? string.Empty; }
        }

        public double TextHeight
        {
            get { return textHeight; }
            set { CheckWrite(); textHeight = value; }
        }

        public AttachmentPoint Attachment
        {
            get { return attachment; }
            set { CheckWrite(); attachment = value; }
        }

        public LineSpacingStyle LineSpacingStyle
        {
            get { return lineSpacingStyle; }
            set { CheckWrite(); lineSpacingStyle = value; }
        }

        public ObjectId TextStyleId
        {
            get { return textStyleId; }
            set { CheckWrite(); textStyleId = value; }
        }

        private string[] Lines
        {
            get { return contents.Replace("\\P", "\n").Replace("\r", string.Empty).Split('\n'); }
        }

        internal override ExtentsBuilder GetExtents()
        {
            string[] lines = Lines;
            double w = 0;
            foreach (string line in lines)
            {
                w = Math.Max(w, TextMeasure.Width(line) * textHeight);
            }
            // Each further line adds 5/3 of the text height whatever LineSpacingStyle holds, and
            // lines never wrap, whereas AutoCAD spaces lines by the spacing style and factor and
            // wraps text at the MText width.
            double h = textHeight + (lines.Length - 1) * textHeight * 5.0 / 3.0;
            int a = (int)attachment - 1;
            double ax = w * (a % 3) / 2.0;
            double ay = -h * (a / 3) / 2.0;
            var ext = new ExtentsBuilder();
            TextMeasure.AddBox(ext, location, rotation, -ax, -h - ay, w - ax, -ay);
            return ext;
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            location = location.TransformBy(transform);
            double along, across;
            TextMeasure.Transform(transform, ref rotation, out along, out across);
            textHeight *= across;
        }
    }
}
