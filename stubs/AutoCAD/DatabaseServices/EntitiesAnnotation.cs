// Stand-in for the AutoCAD .NET API: annotation entities (Dimension, AlignedDimension, MLeader), MLeaderStyle and their enums.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>What a multileader carries at its landing.</summary>
    public enum ContentType
    {
        /// <summary>
        /// This stub declares only the MText content. AutoCAD's ContentType also has members for no
        /// content, block content and tolerance content.
        /// </summary>
        MTextContent = 2,
    }

    /// <summary>Where a multileader's landing meets its text.</summary>
    public enum TextAttachmentType
    {
        AttachmentMiddle = 2,
        AttachmentBottomOfBottom = 4,
    }

    /// <summary>The side of the content a leader comes from.</summary>
    public enum LeaderDirectionType
    {
        LeftLeader = 1,
        RightLeader = 2,
    }

    /// <summary>A dimension with a style.</summary>
    [Serializable]
    public abstract class Dimension : Entity
    {
        private ObjectId dimensionStyle;

        public ObjectId DimensionStyle
        {
            get { return dimensionStyle; }
            set { CheckWrite(); dimensionStyle = value; }
        }
    }

    /// <summary>A linear dimension parallel to the line between its two extension line origins.</summary>
    [Serializable]
    public class AlignedDimension : Dimension
    {
        private Point3d xLine1Point;
        private Point3d xLine2Point;
        private Point3d dimLinePoint;

        public Point3d XLine1Point
        {
            get { return xLine1Point; }
            set { CheckWrite(); xLine1Point = value; }
        }

        public Point3d XLine2Point
        {
            get { return xLine2Point; }
            set { CheckWrite(); xLine2Point = value; }
        }

        public Point3d DimLinePoint
        {
            get { return dimLinePoint; }
            set { CheckWrite(); dimLinePoint = value; }
        }

        /// <summary>
        /// The extents in this stub cover only the two measured points and their projections onto
        /// the dimension line, with no text or arrowheads. In AutoCAD, the extents of a dimension
        /// also take in its text and arrowheads.
        /// </summary>
        internal override ExtentsBuilder GetExtents()
        {
            // The dimension line runs through DimLinePoint parallel to the measured points.
            Vector3d dir = xLine1Point.GetVectorTo(xLine2Point);
            Vector3d off = xLine1Point.GetVectorTo(dimLinePoint);
            if (dir.Length > 0)
            {
                Vector3d u = dir.GetNormal();
                off = off - u * off.DotProduct(u);
            }
            return new ExtentsBuilder().Add(xLine1Point).Add(xLine2Point).Add(xLine1Point + off).Add(xLine2Point + off);
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            xLine1Point = xLine1Point.TransformBy(transform);
            xLine2Point = xLine2Point.TransformBy(transform);
            dimLinePoint = dimLinePoint.TransformBy(transform);
        }
    }

    /// <summary>A multileader: leaders made of leader lines (vertex lists) pointing at a content.</summary>
    [Serializable]
    public class MLeader : Entity
    {
        private ObjectId mleaderStyle;
        private int leaderCount;
        private List<List<Point3d>> lines = new List<List<Point3d>>();
        private ContentType contentType = ContentType.MTextContent;
        private MText mtext;

        public ObjectId MLeaderStyle
        {
            get { return mleaderStyle; }
            set { CheckWrite(); mleaderStyle = value; }
        }

        public ContentType ContentType
        {
            get { return contentType; }
            set { CheckWrite(); contentType = value; }
        }

        /// <summary>A copy of the text content; setting stores a copy.</summary>
        public MText MText
        {
            get { return mtext == null ? null : (MText)mtext.Clone(); }
            set { CheckWrite(); mtext = value == null ? null : (MText)value.Clone(); }
        }

        /// <summary>Adds a leader and returns its index.</summary>
        public int AddLeader()
        {
            CheckWrite();
            return leaderCount++;
        }

        /// <summary>Adds a leader line to a leader and returns the line's index.</summary>
        public int AddLeaderLine(int leaderIndex)
        {
            CheckWrite();
            if (leaderIndex < 0 || leaderIndex >= leaderCount)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            }
            lines.Add(new List<Point3d>());
            return lines.Count - 1;
        }

        public void AddFirstVertex(int leaderLineIndex, Point3d point)
        {
            CheckWrite();
            Line(leaderLineIndex).Insert(0, point);
        }

        public void AddLastVertex(int leaderLineIndex, Point3d point)
        {
            CheckWrite();
            Line(leaderLineIndex).Add(point);
        }

        private List<Point3d> Line(int index)
        {
            if (index < 0 || index >= lines.Count)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            }
            return lines[index];
        }

        internal override Entity GeometryCopy()
        {
            return (Entity)Clone();
        }

        internal override ExtentsBuilder GetExtents()
        {
            var ext = new ExtentsBuilder();
            foreach (var line in lines)
            {
                line.ForEach(p => ext.Add(p));
            }
            if (contentType == ContentType.MTextContent && mtext != null)
            {
                ext.Add(mtext.GetExtents());
            }
            return ext;
        }

        internal override void ApplyTransform(Matrix3d transform)
        {
            lines = lines.ConvertAll(line => line.ConvertAll(p => p.TransformBy(transform)));
            if (mtext != null)
            {
                mtext.ApplyTransform(transform);
            }
        }
    }

    /// <summary>A named multileader style, kept in the database's multileader style dictionary.</summary>
    [Serializable]
    public class MLeaderStyle : DBObject
    {
        private double arrowSize = 4;
        private bool enableDogleg = true;
        private double landingGap = 2;
        private double textHeight = 4;
        private ObjectId textStyleId;
        private TextAttachmentType leftAttachment = TextAttachmentType.AttachmentMiddle;
        private TextAttachmentType rightAttachment = TextAttachmentType.AttachmentMiddle;

        public MLeaderStyle()
        {
        }

        /// <summary>A new style with the settings of another one.</summary>
        public MLeaderStyle(MLeaderStyle other)
        {
            arrowSize = other.arrowSize;
            enableDogleg = other.enableDogleg;
            landingGap = other.landingGap;
            textHeight = other.textHeight;
            textStyleId = other.textStyleId;
            leftAttachment = other.leftAttachment;
            rightAttachment = other.rightAttachment;
        }

        public double ArrowSize
        {
            get { return arrowSize; }
            set { AssertWriteEnabled(); arrowSize = value; }
        }

        public bool EnableDogleg
        {
            get { return enableDogleg; }
            set { AssertWriteEnabled(); enableDogleg = value; }
        }

        public double LandingGap
        {
            get { return landingGap; }
            set { AssertWriteEnabled(); landingGap = value; }
        }

        public double TextHeight
        {
            get { return textHeight; }
            set { AssertWriteEnabled(); textHeight = value; }
        }

        public ObjectId TextStyleId
        {
            get { return textStyleId; }
            set { AssertWriteEnabled(); textStyleId = value; }
        }

        public void SetTextAttachmentType(TextAttachmentType textAttachmentType, LeaderDirectionType leaderDirection)
        {
            AssertWriteEnabled();
            if (leaderDirection == LeaderDirectionType.LeftLeader)
            {
                leftAttachment = textAttachmentType;
            }
            else if (leaderDirection == LeaderDirectionType.RightLeader)
            {
                rightAttachment = textAttachmentType;
            }
            else
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            }
        }

        /// <summary>Stores the style under the name in the database's multileader style dictionary; returns its id.</summary>
        public ObjectId PostMLeaderStyleToDb(Database db, string styleName)
        {
            var dict = (DBDictionary)db.MLeaderStyleDictionaryId.GetObject(OpenMode.ForWrite);
            return dict.SetAt(styleName, this);
        }
    }
}
