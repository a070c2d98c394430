using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.Model;
using ZenleVio.Property;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 19, 32, 33 and 35: attribute models and their JSON, groups, geometry, prompts and axis lookups.
    /// </summary>
    public class ModelAndToolsTests
    {
        /// <summary>
        /// Job 19: an entity attribute goes to JSON and back without its JsonIgnore'd members; the instance form always
        /// gives a BaseAttr, and no object gives no text.
        /// </summary>
        [Fact]
        public void AttributeModelsGoToJsonAndBack()
        {
            EntityAttr attr = new EntityAttr { DeviceModel = "M-100", Title = "提升机", DeviceFloor = emFloor.F3, DrawingType = emEntityType.DEVICE, OffsetHeight = 300, GroupName = "G1" };
            string json = attr.ToJson();
            EntityAttr back = (EntityAttr)BaseAttr.ToObject(json, typeof(EntityAttr));
            Assert.Equal(new object[] { "M-100", "提升机", emFloor.F3, emEntityType.DEVICE, 0.0, null }, new object[] { back.DeviceModel, back.Title, back.DeviceFloor, back.DrawingType, back.OffsetHeight, back.GroupName });
            Assert.Equal(typeof(BaseAttr), attr.ToObject(json).GetType());
            Assert.Null(BaseAttr.ToJson(null));
        }

        /// <summary>Job 19: the property grid shows and accepts an enum's description, each value once.</summary>
        [Fact]
        public void PropertyGridShowsAndAcceptsEnumDescriptions()
        {
            TypeConverter codePos = TypeDescriptor.GetProperties(typeof(EntityAttr))["CodePos"].Converter;
            Assert.Equal("设备右面", codePos.ConvertToString(emCodePos.Right));
            Assert.Equal(emCodePos.Left, codePos.ConvertFromString("设备左面"));
            Assert.Equal(emCodePos.Top, codePos.ConvertFromString("Top"));
            TypeConverter floor = TypeDescriptor.GetProperties(typeof(EntityAttr))["DeviceFloor"].Converter;
            Assert.Equal(new[] { "本层", "地坪层", "一层", "二层", "地下室", "整体" }, floor.GetStandardValues().Cast<object>().Select(floor.ConvertToString));
        }

        /// <summary>
        /// Job 19: saving a device's attribute (PropertyHandler.SaveModel) puts the entity on the layer that the attribute
        /// names, creating the standard layers first; an entity already on 待定义图层 stays there.
        /// </summary>
        [Fact]
        public void SavedAttributePutsTheEntityOnItsLayer()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId reserved = LinqToCAD.AddToModelSpace(db, new Line(Point3d.Origin, new Point3d(10, 0, 0)));
                PropertyHandler.SaveModel(tr, new EntityAttr { DrawingType = emEntityType.DEVICE, IsReserve = true, Handle = reserved.Handle.Value });
                ObjectId pending = LinqToCAD.AddToModelSpace(db, new Line(Point3d.Origin, new Point3d(0, 10, 0)) { Layer = "待定义图层" });
                PropertyHandler.SaveModel(tr, new EntityAttr { DrawingType = emEntityType.DEVICE, IsReserve = true, Handle = pending.Handle.Value });

                Assert.Equal("预留图层", ((Entity)tr.GetObject(reserved, OpenMode.ForRead)).Layer);
                Assert.Equal("待定义图层", ((Entity)tr.GetObject(pending, OpenMode.ForRead)).Layer);
                tr.Commit();
            }
        }

        /// <summary>Job 32: objects are grouped (leaving their old groups), a group is found from a member, emptied and deleted.</summary>
        [Fact]
        public void GroupsAreCreatedQueriedEmptiedAndDeleted()
        {
            Database db = TestHost.NewDrawing().Database;
            ObjectId[] ids = LinqToCAD.AddToModelSpace(db, Enumerable.Range(0, 4).Select(i => (Entity)new Line(new Point3d(i, 0, 0), new Point3d(i, 5, 0))).ToArray()).Cast<ObjectId>().ToArray();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Assert.False(GroupTools.AddGroup(tr, "H_A", new List<ObjectId>()));
                Assert.True(GroupTools.AddGroup(tr, "H_A", new List<ObjectId> { ids[0], ids[1] }));
                Assert.True(GroupTools.AddGroup(tr, "PART-B", new List<ObjectId> { ids[1], ids[2] }));
                Assert.True(GroupTools.IsGroupExists(tr, "H_A"));
                Assert.Equal(new[] { ids[0] }, GroupTools.GetGroupItem(tr, ids[0]));
                Assert.Null(GroupTools.GetGroupItem(tr, ids[2]));
                Assert.Equal("PART-B", GroupTools.GetGroupName(tr, ids[2].GetGroupFromID().Single()));

                GroupTools.DeleteEntityFromGroup(tr, ids[0]);
                Assert.False(GroupTools.IsGroupExists(tr, "H_A"));

                // as MakeDrawingBase removes the groups of the chosen objects; then a part group is broken with its members
                GroupTools.DeleteGroup(tr, new List<ObjectId> { ids[2] });
                Assert.False(GroupTools.IsGroupExists(tr, "PART-B"));
                Assert.False(ids[2].IsErased);
                GroupTools.AddGroup(tr, "PART-C", new List<ObjectId> { ids[2], ids[3] });
                GroupTools.AddGroup(tr, "PART-D", new List<ObjectId> { ids[0], ids[1] });
                GroupTools.DeleteGroup(tr, "PART-C", false);
                Assert.False(GroupTools.IsGroupExists(tr, "PART-C"));
                Assert.True(GroupTools.IsGroupExists(tr, "PART-D"));
                Assert.True(ids[3].IsErased);
                Assert.False(ids[1].IsErased);
                tr.Commit();
            }
        }

        /// <summary>Job 33: arcs through three points and by a sweep, a rectangle from two corners, a polygon and a polyline arc.</summary>
        [Fact]
        public void ArcsAndPolylinesAreBuilt()
        {
            Arc arc = new Arc();
            arc.CreateArc(new Point3d(10, 0, 0), new Point3d(0, 10, 0), new Point3d(-10, 0, 0));
            Assert.Equal(0, arc.Center.DistanceTo(Point3d.Origin), 9);
            Assert.Equal(10, arc.Radius, 9);
            Assert.Equal(0, arc.StartAngle, 9);
            Assert.Equal(Math.PI, arc.EndAngle, 9);
            // through the same top point, given clockwise: still the upper half
            arc.CreateArc(new Point3d(-10, 0, 0), new Point3d(0, 10, 0), new Point3d(10, 0, 0));
            Assert.Equal(new[] { 0, Math.PI }, new[] { arc.StartAngle, arc.EndAngle });
            arc.CreateArc(new Point3d(0, 5, 0), Point3d.Origin, Math.PI / 2);
            Assert.Equal(Math.PI, arc.EndAngle, 9);

            Polyline rect = new Polyline();
            rect.CreateRectangle(new Point3d(5, 1, 0), new Point3d(2, 4, 0));
            Assert.Equal(new[] { new Point2d(2, 1), new Point2d(2, 4), new Point2d(5, 4), new Point2d(5, 1) }, Enumerable.Range(0, 4).Select(rect.GetPoint2dAt));
            Assert.True(rect.Closed);
            Polyline square = new Polyline();
            square.CreatePolygon(new Point2d(1, 1), 4, 2);
            Assert.Equal(4, square.NumberOfVertices);
            Assert.Equal(0, square.GetPoint2dAt(1).DistanceTo(new Point2d(1, 3)), 9);
            Polyline quarter = new Polyline();
            quarter.CreatePolyArc(Point2d.Origin, 4, 0, Math.PI / 2);
            Assert.Equal(Math.Tan(Math.PI / 8), quarter.GetBulgeAt(0), 9);
            Assert.Equal(0, quarter.EndPoint.DistanceTo(new Point3d(0, 4, 0)), 9);
        }

        /// <summary>Job 33: the dashed rectangle is dragged from two typed corners into model space; an empty answer cancels it.</summary>
        [Fact]
        public void DashedRectangleIsDraggedFromTwoCorners()
        {
            Document doc = TestHost.NewDrawing();
            TestHost.Answer("10,10", "40,30");
            Polyline dragged = PolylineTools.DrawRectangle();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Polyline drawn = (Polyline)tr.GetObject(dragged.ObjectId, OpenMode.ForRead);
                Assert.Equal(new Point3d(10, 10, 0), drawn.GeometricExtents.MinPoint);
                Assert.Equal(new Point3d(40, 30, 0), drawn.GeometricExtents.MaxPoint);
                Assert.Equal("DASHED", drawn.Linetype);
                tr.Commit();
            }
            TestHost.Answer("");
            Assert.Null(PolylineTools.DrawRectangle());
        }

        /// <summary>
        /// Job 35: a point, a configured line type, a custom keyword, a selection and a string are asked for in turn; an
        /// empty answer cancels a string or a selection and takes the first line type, and an unknown handle selects nothing.
        /// </summary>
        [Fact]
        public void PromptsReadWhatTheUserTypesOrCancel()
        {
            Document doc = TestHost.NewDrawing();
            ObjectId lineId = LinqToCAD.AddToModelSpace(doc.Database, new Line(Point3d.Origin, new Point3d(1, 1, 0)));
            TestHost.Answer("5,6", "1", "右", lineId.Handle.ToString(), "A-01");
            Assert.Equal(new Point3d(5, 6, 0), PromptTools.SelectPoint("插入点").Value);
            Assert.Equal("1", PromptTools.SelectLineType().StringResult);
            Assert.Equal("1", PromptTools.CustomWordsSelect("方向", new Dictionary<string, string> { { "左面", "左" }, { "右面", "右" } }, "0").StringResult);
            Assert.Equal(new List<ObjectId> { lineId }, PromptTools.SelectObjectList("选择对象"));
            Assert.Equal("A-01", PromptTools.InputString("名称"));
            // a keyword typed at a selection prompt reaches the caller
            TestHost.Answer("右");
            Assert.Equal("1", Assert.Throws<Autodesk.AutoCAD.Runtime.Exception>(() => PromptTools.CustomSelSelect("选择对象或方向", new Dictionary<string, string> { { "左面", "左" }, { "右面", "右" } }, "0")).Message);

            TestHost.Answer("", "", "", "FFFFF");
            Assert.Null(PromptTools.InputString("名称"));
            Assert.Null(PromptTools.SelectObjectList("选择对象"));
            Assert.Equal("0", PromptTools.SelectLineType().StringResult);
            Assert.Null(PromptTools.SelectObjectList("选择对象"));
        }

        /// <summary>
        /// Job 35: the axis grids are found by their AxisTag (each given its Handle), by style and type (alias spellings
        /// agree), and by the user's pick; nothing found or picked gives null; a grid's name is its block name.
        /// </summary>
        [Fact]
        public void AxisGridsAreFoundByTagStyleAndPick()
        {
            Document doc = TestHost.NewDrawing();
            Database db = doc.Database;
            ObjectId blockId;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                BlockTableRecord grid = new BlockTableRecord { Name = "GRID_1F" };
                blockId = table.Add(grid);
                tr.AddNewlyCreatedDBObject(grid, true);
                Line line = new Line(Point3d.Origin, new Point3d(6000, 0, 0));
                grid.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
            }
            ObjectId axis = LinqToCAD.AddToModelSpace(db, new BlockReference(Point3d.Origin, blockId));
            ObjectId plain = LinqToCAD.AddToModelSpace(db, new BlockReference(new Point3d(0, 9000, 0), blockId));
            Assert.Null(AxisTools.FindAllAxis());
            XDataTools.AddXData(axis, "AxisTag", "AxisTag");
            XDataTools.AddXData(axis, "DrawingStyle", emEntityStyle.AXIS.ToString());
            XDataTools.AddXData(axis, "DrawingType", emEntityType.AXIS.ToString());

            Assert.Equal(new List<ObjectId> { axis }, AxisTools.FindAllAxis());
            Assert.Equal(axis.Handle.Value.ToString(), XDataTools.GetXDataValue(axis, "Handle"));
            Assert.Equal(new List<ObjectId> { axis }, AxisTools.FindAllAxis(emEntityStyle.Axis, emEntityType.Axis));
            Assert.Null(AxisTools.FindAllAxis(emEntityStyle.LOCATE, emEntityType.AXIS));
            Assert.Null(AxisTools.FindOtherAxis());
            Assert.Equal("GRID_1F", BlockTools.BlockName(axis));

            // nothing picked gives null; a pick keeps grids of the style drawn for architecture; YD keeps whatever is picked
            Assert.Null(AxisTools.GetSelectedAxis(emEntityStyle.AXIS));
            doc.Editor.SetImpliedSelection(new[] { axis, plain });
            Assert.Empty(AxisTools.GetSelectedAxis(emEntityStyle.AXIS));
            XDataTools.ModXData(axis, "DrawingType", emEntityType.ARCHI.ToString());
            Assert.Equal(new List<ObjectId> { axis }, AxisTools.GetSelectedAxis(emEntityStyle.AXIS));
            Assert.Equal(new List<ObjectId> { axis, plain }, AxisTools.GetSelectedAxis(emEntityStyle.YD));
        }
    }
}
