/*
 * Shows a list of drawing objects in a combo box and binds the chosen object's attribute object to
 * a property grid, with a second tab for product configuration. RefreshData fills the ids list and
 * the combo box in the same order, so combo index i always names ids[i], and Clear empties both
 * together. Picking an entry reads its attributes in a transaction and shows them. Editing a grid
 * value writes it back under a document lock, then spreads the change to other listed devices,
 * referenced devices, axes and floors in that same transaction. Saving the config tab copies the
 * config fields to last-selected devices that share the edited ProductID.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio.CAD.DrawingTools;
using ZenleVio.Model;
using ZenleVio.Property;
using ZenleVio.UserCtrl;
using FSCommon;
using FSConfig.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenleVio.CAD
{
    /// <summary>
    /// Panel overriding Init, RefreshData, Close and Clear from PaletteBase; every grid or combo
    /// action relies on ids and cbIDs.Items staying parallel.
    /// </summary>
    public class EntityPalette : PaletteBase
    {
        /// <summary>
        /// Last combo index seen by cbIDs_SelectedIndexChanged; it starts at 0 because an int field
        /// defaults to 0.
        /// </summary>
        private int OldSelectItemIndex;
        /// <summary>
        /// Objects shown in the panel, in the same order as cbIDs.Items. RefreshData stores the
        /// caller's list itself, not a copy, and Clear sets this to null.
        /// </summary>
        private List<ObjectId> ids;
        /// <summary>
        /// Disposed in Dispose only when not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        /// <summary>
        /// Drop-down list holding one name per entry of ids. Its SelectedIndex is the index into
        /// ids used by CurrentObject and by every handler below.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox cbIDs;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tbBasic;
        private System.Windows.Forms.TabPage tbConfig;
        /// <summary>
        /// Holds the BaseAttr of the selected object. Edits raise PropertyValueChanged, and that
        /// handler writes them to the drawing.
        /// </summary>
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        /// <summary>
        /// Config panel placed inside the config tab; it is filled by LoadConfig and emptied by
        /// Clear.
        /// </summary>
        private ProdConfig prodConfig1;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityPalette()
        {
            // Creates the controls and wires the combo, tab, grid and config handlers; every
            // control field stays null until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// 选中的项
        /// </summary>
        public ObjectId CurrentObject
        {
            // Returns ObjectId.Null when the combo is missing or nothing is selected. Otherwise it
            // returns the id at the same index, which holds because RefreshData fills ids and the
            // items together.
            get
            {
                if (cbIDs == null || cbIDs.SelectedIndex == -1) return ObjectId.Null;
                return ids[cbIDs.SelectedIndex];
            }
        }

        /// <summary>
        /// Does nothing; all setup happens in the constructor.
        /// </summary>
        public override void Init()
        {
        }

        public override void RefreshData(List<ObjectId> ids)
        {
            // When UIUtilities.CheckValid is false the method returns before Clear, so the panel
            // keeps showing its previous content.
            if (!UIUtilities.CheckValid) return;
            // Clearing first keeps names and ids from an earlier call from mixing with the new
            // ones. A null or empty list therefore leaves the panel empty, with ids set to null.
            Clear();
            if (ids != null && ids.Count > 0)
            {
                // ids must be set before ListObjectNames, because selecting index 0 there triggers
                // the handler that reads ids[0].
                this.ids = ids;
                ListObjectNames();
            }
        }

        /// <summary>
        /// Adds one combo item per id, in list order, to keep the index mapping. Equal names may
        /// repeat, since entries are told apart by index, not by text.
        /// </summary>
        private void ListObjectNames()
        {
            foreach (ObjectId id in this.ids)
            {
                string structName;
                // Reads the value stored under "BlockName" for the object; false is passed through
                // as XDataTools.GetXDataValue's third argument.
                structName = XDataTools.GetXDataValue(id, "BlockName", false);
                if (string.IsNullOrEmpty(structName))
                {
                    // An object with no name still needs an item; skipping it would shift every
                    // later index out of step with ids.
                    structName = "undefined";
                }
                cbIDs.Items.Add(structName);
            }
            if (cbIDs.Items.Count > 0)
            {
                // Setting the index raises cbIDs_SelectedIndexChanged, so a refresh also loads the
                // first object into the grid.
                cbIDs.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Closing only empties the panel; the controls themselves stay alive.
        /// </summary>
        public override void Close()
        {
            this.Clear();
        }

        /// <summary>
        /// Clears the grid and config panel before the items. Emptying the items drops
        /// SelectedIndex to -1, and ids is set to null last.
        /// </summary>
        public override void Clear()
        {
            propertyGrid1.SelectedObject = null;
            prodConfig1.Clear();
            cbIDs.Items.Clear();
            this.ids = null;
        }

        /// <summary>
        /// Copies the config-related fields of entity onto every device in CADInstance.LastSelIds
        /// (not this.ids) whose ProductID matches. Example: devices with ProductIDs A, A and B,
        /// with entity's ProductID A, update both A devices and skip B. IsConfig is forced to true
        /// on each copy. A selection of fewer than two ids returns at once.
        /// </summary>
        private void CopyConfigToSameProduct(EntityAttr entity)
        {
            List<ObjectId> ids;
            ids = CADInstance.LastSelIds;
            if (ids == null || ids.Count <= 1) return;
            // Writing from a palette event needs the active document locked, because no command
            // context holds it.
            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock l = BaseTools.ActiveDocument.LockDocument())
            using (Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    BaseAttr bc = null;
                    foreach (ObjectId id in ids)
                    {
                        bc = PropertyTools.GetProperty(id, trans);
                        // Skips ids with no attributes, non-Device types, and attributes that are
                        // not EntityAttr before the cast below.
                        if (bc == null || bc.DrawingType != emEntityType.Device || !(bc is EntityAttr)) continue;
                        EntityAttr attr = (EntityAttr)bc;
                        if (attr.ProductID != entity.ProductID) continue;
                        attr.SalePrice = entity.SalePrice;
                        attr.Remark = entity.Remark;
                        attr.CfgRemark = entity.CfgRemark;
                        attr.Customize = entity.Customize;
                        attr.ConfigData = entity.ConfigData;
                        attr.ConfigInfo = entity.ConfigInfo;
                        attr.Power = entity.Power;
                        attr.IsCustomize = entity.IsCustomize;
                        attr.IsConfig = true;
                        PropertyHandler.SaveModel(trans, attr);
                    }
                }
                catch (Exception ex)
                {
                    // Errors only show a message. The finally block below still commits, so
                    // devices saved before the failure keep their changes.
                    CADUtilities.CADMsgBox(ex.Message);
                }
                finally
                {
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Pushes one changed grid property from obj to the other devices listed in the panel. Keys
        /// in neither list are ignored. Keys in deviceKeys go to every device. Keys in catalogKeys go
        /// only to devices with the same CatalogNo as obj.
        /// </summary>
        private void PushChangeToDevices(Transaction trans, String key, EntityAttr obj)
        {
            // Only a Device source with a non-empty panel list can push changes.
            if (obj == null || obj.DrawingType != emEntityType.Device) return;
            if (this.ids == null || this.ids.Count <= 0) return;
            // Keys copied to every other Device in the panel, whatever its catalog. Neither list
            // shares a key with the other, so the order of the checks below never changes which
            // branch a key takes.
            string[] deviceKeys = new string[] {
                "CodePos", "Floor", "IsOnlyOffer", "IsMakeHole", "DeviceFloor",
                "IsReserve", "IsSelf", "IsOption", "IsTemp", "IsNotDynamic", "OffsetHeight","DeviceHeight",
                "IsInvertedEmbed","CalcFloorPosition"
            };
            // Keys copied only to Devices whose CatalogNo equals the source's CatalogNo.
            string[] catalogKeys = new string[] {
                "DeviceName", "SalePrice", "Power","Capacity","Volume","SubjectsNo","SubjectsName","Remark"
            };
            // Any other grid property stops here, so editing it touches only the selected object.
            if (!deviceKeys.Contains(key) && !catalogKeys.Contains(key)) return;

            BaseAttr bc = null;
            bool doUpdate = false;
            foreach (ObjectId id in this.ids)
            {
                // Reset for each device so a save from the previous pass never carries over.
                doUpdate = false;
                bc = PropertyTools.GetProperty(id, trans);
                if (bc == null || bc.DrawingType != emEntityType.Device || !(bc is EntityAttr)) continue;
                EntityAttr attr = (EntityAttr)bc;
                // The edited device already holds the new value, so it only hands the key to its
                // referenced devices. UpdateRefDevices acts on six flag keys and ignores the rest.
                if (attr.Handle == obj.Handle)
                {
                    UpdateRefDevices(trans, id, key, obj);
                    continue;
                }

                // Device keys apply to each other Device in the panel. The flag cases also update
                // that device's referenced devices.
                if (deviceKeys.Contains(key))
                {
                    switch (key)
                    {
                        case "CodePos":
                            attr.CodePos = obj.CodePos;
                            doUpdate = true;
                            break;
                        case "Floor":
                            attr.Floor = obj.Floor;
                            doUpdate = true;
                            break;
                        case "IsOnlyOffer":
                            attr.IsOnlyOffer = obj.IsOnlyOffer;
                            doUpdate = true;
                            UpdateRefDevices(trans, id, key, obj);
                            break;
                        case "IsMakeHole":
                            attr.IsMakeHole = obj.IsMakeHole;
                            doUpdate = true;
                            break;
                        case "DeviceFloor":
                            attr.DeviceFloor = obj.DeviceFloor;
                            // DeviceFloor is turned into its enum description, which gives both
                            // Floor and FloorNo, so all three floor fields on the copy agree.
                            string floor = EnumUtilities.GetEnumDescriptionString(typeof(emFloor), attr.DeviceFloor.ToString());
                            attr.FloorNo = DataBufferUtilities.GetFloorNo(floor);
                            attr.Floor = floor;
                            doUpdate = true;
                            break;
                        case "IsReserve":
                            attr.IsReserve = obj.IsReserve;
                            doUpdate = true;
                            UpdateRefDevices(trans, id, key, obj);
                            break;
                        case "IsSelf":
                            attr.IsSelf = obj.IsSelf;
                            doUpdate = true;
                            UpdateRefDevices(trans, id, key, obj);
                            break;
                        case "IsOption":
                            attr.IsOption = obj.IsOption;
                            doUpdate = true;
                            UpdateRefDevices(trans, id, key, obj);
                            break;
                        case "IsTemp":
                            attr.IsTemp = obj.IsTemp;
                            doUpdate = true;
                            UpdateRefDevices(trans, id, key, obj);
                            break;
                        case "IsNotDynamic":
                            attr.IsNotDynamic = obj.IsNotDynamic;
                            doUpdate = true;
                            break;
                        case "OffsetHeight":
                            attr.OffsetHeight = obj.OffsetHeight;
                            doUpdate = true;
                            break;
                        case "DeviceHeight":
                            attr.DeviceHeight = obj.DeviceHeight;
                            doUpdate = true;
                            break;
                        case "IsInvertedEmbed":
                            attr.IsInvertedEmbed = obj.IsInvertedEmbed;
                            doUpdate = true;
                            break;
                        case "CalcFloorPosition":
                            attr.CalcFloorPosition = obj.CalcFloorPosition;
                            UpdateRefDevices(trans, id, key, obj);
                            doUpdate = true;
                            break;
                    }
                }
                else if (catalogKeys.Contains(key))
                {
                    // Devices from another catalog are skipped before the switch, so they are
                    // never saved.
                    if (attr.CatalogNo != obj.CatalogNo) continue;
                    switch (key)
                    {
                        case "DeviceName":
                            attr.DeviceName = obj.DeviceName;
                            doUpdate = true;
                            break;
                        case "SalePrice":
                            attr.SalePrice = obj.SalePrice;
                            doUpdate = true;
                            break;
                        case "Power":
                            attr.Power = obj.Power;
                            doUpdate = true;
                            break;
                        case "Capacity":
                            attr.Capacity = obj.Capacity;
                            doUpdate = true;
                            break;
                        case "Volume":
                            attr.Volume = obj.Volume;
                            doUpdate = true;
                            break;
                        case "SubjectsNo":
                            attr.SubjectsNo = obj.SubjectsNo;
                            doUpdate = true;
                            break;
                        case "SubjectsName":
                            attr.SubjectsName = obj.SubjectsName;
                            doUpdate = true;
                            break;
                        case "Remark":
                            attr.Remark = obj.Remark;
                            doUpdate = true;
                            break;
                    }
                }

                // Saves only when a case matched, so a device is written at most once per call.
                if (doUpdate)
                {
                    PropertyHandler.SaveModel(trans, attr);
                }
            }
        }

        /// <summary>
        /// Copies one of six flags (IsOnlyOffer, IsReserve, CalcFloorPosition, IsSelf, IsOption,
        /// IsTemp) from obj to each device that MakeDrawingBase.GetRefHandleDevice returns for id.
        /// Any other key finds no matching case and saves nothing.
        /// </summary>
        private void UpdateRefDevices(Transaction trans, ObjectId id, string key, EntityAttr obj)
        {
            List<ObjectId> lids = MakeDrawingBase.GetRefHandleDevice(trans, id, false);
            if (lids == null || lids.Count == 0) return;
            bool doUpdate = false;
            BaseAttr ba = null;
            foreach (ObjectId lid in lids)
            {
                // Null and erased ids are skipped before their attributes are read.
                if (lid == ObjectId.Null || lid.IsErased) continue;
                doUpdate = false;
                ba = PropertyTools.GetProperty(lid, trans);
                // Each referenced object must yield an EntityAttr, or the cast throws and the
                // caller's catch shows the message.
                EntityAttr attr = (EntityAttr)ba;
                switch (key)
                {
                    case "IsOnlyOffer":
                        attr.IsOnlyOffer = obj.IsOnlyOffer;
                        doUpdate = true;
                        break;
                    case "IsReserve":
                        attr.IsReserve = obj.IsReserve;
                        doUpdate = true;
                        break;
                    case "CalcFloorPosition":
                        attr.CalcFloorPosition = obj.CalcFloorPosition;
                        doUpdate = true;
                        break;
                    case "IsSelf":
                        attr.IsSelf = obj.IsSelf;
                        doUpdate = true;
                        break;
                    case "IsOption":
                        attr.IsOption = obj.IsOption;
                        doUpdate = true;
                        break;
                    case "IsTemp":
                        attr.IsTemp = obj.IsTemp;
                        doUpdate = true;
                        break;
                }
                if (doUpdate)
                {
                    PropertyHandler.SaveModel(trans, attr);
                }
            }
        }

        /// <summary>
        /// Loads the object at the new combo index into the grid, and into the config panel when
        /// that tab is open.
        /// </summary>
        private void cbIDs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Records the index; nothing else in the class reads this field.
            if (OldSelectItemIndex != cbIDs.SelectedIndex)
            {
                OldSelectItemIndex = cbIDs.SelectedIndex;
            }
            // Clear empties the list, which raises this handler with index -1 and nothing to show.
            if (cbIDs.SelectedIndex == -1) return;
            // The index maps to ids because ListObjectNames added the items in the same order.
            ObjectId id = ids[cbIDs.SelectedIndex];
            if (id == ObjectId.Null) return;
            using (Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    BaseAttr attr = PropertyTools.GetProperty(id, trans);
                    // For dynamic blocks, appends every dynamic name to the static list
                    // PropertyDynamicComboSelector.datas. It also sets DynamicName from the
                    // block's current dynamic value before the grid binds the attributes.
                    if (DynamicBlockTools.IsDynamic(id))
                    {
                        List<string> names = DynamicBlockTools.GetAllDynamicNames(id);
                        if (names != null && names.Count > 0)
                        {
                            foreach (string name in names)
                            {
                                PropertyDynamicComboSelector.datas.Add(name);
                            }
                            attr.DynamicName = DynamicBlockTools.GetCurrentDynamic(id).Value.ToString();
                        }
                    }
                    // Assigning SelectedObject makes the grid show the attributes just read.
                    propertyGrid1.SelectedObject = attr;
                    // When the config tab is open its panel is reloaded. If LoadConfig returns
                    // false the palette falls back to the basic tab, and
                    // tabControl1_SelectedIndexChanged loads nothing for index 0.
                    if (tabControl1.SelectedIndex == 1)
                    {
                        if (!PropertyHandler.LoadConfig(prodConfig1, attr)) tabControl1.SelectedIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    CADUtilities.CADMsgBox(ex.Message);
                }
                finally
                {
                    // Commit runs in finally, so it also runs after an error has been reported.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the grid's object back to the selected id. SelectedObject must be an EntityAttr,
        /// or the cast fails before any transaction starts.
        /// </summary>
        private void SaveProperty_Click(object sender, EventArgs e)
        {
            if (cbIDs.SelectedIndex == -1) return;
            EntityAttr entity = (EntityAttr)propertyGrid1.SelectedObject;
            ObjectId id = ids[cbIDs.SelectedIndex];
            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock l = BaseTools.ActiveDocument.LockDocument())
            using (Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    PropertyTools.AddUpdateProperty(id, entity);
                }
                catch (Exception ex)
                {
                    CADUtilities.CADMsgBox(ex.Message);
                }
                finally
                {
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the grid's changed attributes to the drawing, then follows the changed key. The
        /// key can spread the value to other devices, rename or rebuild axes, move floor data, or
        /// shift offsets. Everything runs in one transaction under a document lock. Several
        /// independent checks below can match the same key.
        /// </summary>
        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (cbIDs.SelectedIndex == -1) return;
            // On the basic tab the config panel is emptied. Opening the config tab later reloads
            // it from the changed attributes.
            if (tabControl1.SelectedIndex == 0)
            {
                prodConfig1.Clear();
            }
            // Collects dynamic-block items from ReSetAllCopyVirtualDevice and CopyDeviceForFloor.
            // They are restored only after the transaction commits and the lock is released.
            List<DynamicItem> definedlist = null;
            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock l = BaseTools.ActiveDocument.LockDocument())
            using (Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    int oldFloorIndex = -1;
                    int newFloorIndex = -1;
                    ObjectId id = ids[cbIDs.SelectedIndex];
                    // The selected object must be a block reference. Its position is saved before
                    // any change so the axis can be found again by base point after a rebuild.
                    BlockReference block = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                    Autodesk.AutoCAD.Geometry.Point3d position = block.Position;
                    // Read from the drawing before the new grid value is written, so it holds the
                    // old values. These are used to revert the grid, for the old OffsetHeight and
                    // for the old Floor.
                    BaseAttr oldAttr = PropertyTools.GetProperty(id, trans);
                    PropertyHandler.FixFloor(id);
                    // The grid property's name; every branch below tests it.
                    string key = e.ChangedItem.PropertyDescriptor.Name;

                    // IsInvertedEmbed cannot change on a plane-view object. The old attributes are
                    // put back in the grid and the handler returns before the new value is
                    // written.
                    if ("IsInvertedEmbed".Equals(key) && emEntityStyle.PlaneView == oldAttr.DrawingStyle)
                    {
                        FSCommon.Utilities.MsgBox(FSCommon.Internationalize.GetResourceString("ERR_VIRTUALNOTCHANGEINVERTED"));
                        propertyGrid1.SelectedObject = oldAttr;
                        return;
                    }

                    BaseAttr attr = (BaseAttr)propertyGrid1.SelectedObject;
                    // Writes the whole grid object, then sets the object's layer from the new
                    // attributes.
                    PropertyTools.AddUpdateProperty(id, attr);
                    BlockTools.SetLayer(id, attr);
                    if (attr is EntityAttr)
                    {
                        PushChangeToDevices(trans, key, (EntityAttr)attr);
                        if ("CalcFloorPosition".Equals(key))
                        {
                            // Recalculates floor positions for every object in the panel, not just
                            // the edited one.
                            MakeDrawingBase.ReCalcFloorPosition(trans, ids, attr.CalcFloorPosition);
                        }
                    }

                    if (attr is AxisAttr)
                    {
                        AxisAttr axis = (AxisAttr)attr;
                        if ("Name".Equals(key))
                        {
                            AxisDrawingTools.ChangeAxisName(trans, id, axis.Name);
                        }
                        if ("PickHigh".Equals(key))
                        {
                            // PickHigh may change only on a one-floor axis; otherwise the old
                            // attributes are put back in the grid.
                            if (axis.DeviceFloor != emFloor.OneFloor)
                            {
                                FSCommon.Utilities.MsgBox(FSCommon.Internationalize.GetResourceString("ERR_ONLYONEFLOORCHANGE"));
                                propertyGrid1.SelectedObject = oldAttr;
                                return;
                            }
                            // double.Parse uses the current culture; text that is not a number
                            // throws, and the catch below reports it.
                            axis.PickHigh = double.Parse(e.ChangedItem.Value.ToString());
                            // Rejects a negative pick height, a zero floor height or an empty
                            // floor, reverting the grid as above.
                            if (axis.PickHigh < 0 || axis.FloorHeight == 0 || string.IsNullOrEmpty(axis.Floor))
                            {
                                FSCommon.Utilities.MsgBox(FSCommon.Internationalize.GetResourceString("ERR_ONLYONEFLOORCHANGE"));
                                propertyGrid1.SelectedObject = oldAttr;
                                return;
                            }
                            PropertyTools.AddUpdateProperty(id, "PickHigh", axis.PickHigh.ToString());
                            // OldFloor is read before ChangeAllDesignHeight and NewFloor after it,
                            // so the pair brackets the height change. oldFloorIndex from the first
                            // read is what the elevation rebuild receives.
                            AxisDrawingTools.OldFloor = AxisDrawingTools.GetFloorDesignHeights(trans, ref oldFloorIndex);
                            AxisDrawingTools.ChangeAllDesignHeight(trans, axis.DrawingStyle, axis.FloorHeight, axis.PickHigh);
                            AxisDrawingTools.NewFloor = AxisDrawingTools.GetFloorDesignHeights(trans, ref newFloorIndex);
                            AxisDrawingTools.ReBuildElevationViewForFloorHeightChanged(trans, oldFloorIndex);
                            // The axis is found again by the position saved earlier and the panel
                            // is reloaded with it alone; if none is found the panel is cleared.
                            ObjectId axisId = AxisDrawingTools.GetAxisFromBasePoint(trans, position);
                            if (axisId != ObjectId.Null)
                            {
                                RefreshData(new List<ObjectId>() { axisId });
                            }
                            else Clear();
                        }
                        else if ("FloorHeight".Equals(key))
                        {
                            // Same height sequence as PickHigh. It also resets copied virtual
                            // devices, which adds their items to definedlist.
                            AxisDrawingTools.OldFloor = AxisDrawingTools.GetFloorDesignHeights(trans, ref oldFloorIndex);
                            AxisDrawingTools.ChangeAllDesignHeight(trans, axis.DrawingStyle, axis.FloorHeight, axis.PickHigh);
                            AxisDrawingTools.NewFloor = AxisDrawingTools.GetFloorDesignHeights(trans, ref newFloorIndex);
                            AxisDrawingTools.ReBuildElevationViewForFloorHeightChanged(trans, oldFloorIndex);
                            DeviceDrawingTools.ReSetAllCopyVirtualDevice(trans, ref definedlist);
                            ObjectId axisId = AxisDrawingTools.GetAxisFromBasePoint(trans, position);
                            if (axisId != ObjectId.Null)
                            {
                                RefreshData(new List<ObjectId>() { axisId });
                            }
                            else Clear();
                        }
                    }

                    if ("DeviceFloor".Equals(key))
                    {
                        // Floor and FloorNo are derived from the DeviceFloor enum description, as
                        // PushChangeToDevices does for copies.
                        string floor = EnumUtilities.GetEnumDescriptionString(typeof(emFloor), attr.DeviceFloor.ToString());
                        attr.FloorNo = DataBufferUtilities.GetFloorNo(floor);
                        attr.Floor = floor;
                        if (attr is AxisAttr)
                        {
                            AxisAttr axis = (AxisAttr)attr;
                            PropertyTools.AddUpdateProperty(id, "Floor", axis.Floor);
                            PropertyTools.AddUpdateProperty(id, "FloorNo", axis.FloorNo);
                            // Section, side, detail and system views keep their name. Other axes
                            // are named style description, "_", floor description, "_", handle.
                            // Example: style text S, floor text F, handle 2A3 gives "S_F_2A3",
                            // while a Whole floor gives "S_2A3".
                            if (attr.DrawingStyle != emEntityStyle.SectionView && attr.DrawingStyle != emEntityStyle.SideView
                                && attr.DrawingStyle != emEntityStyle.DetailView && attr.DrawingStyle != emEntityStyle.SystemView)
                            {
                                if (attr.DeviceFloor != emFloor.Whole)
                                {
                                    axis.Name = string.Concat(
                                        EnumUtilities.GetEnumDescriptionString(typeof(emEntityStyle), attr.DrawingStyle.ToString()), "_",
                                        EnumUtilities.GetEnumDescriptionString(typeof(emFloor), attr.DeviceFloor.ToString()), "_",
                                        attr.Handle.ToString());
                                }
                                else
                                {
                                    axis.Name = string.Concat(
                                        EnumUtilities.GetEnumDescriptionString(typeof(emEntityStyle), attr.DrawingStyle.ToString()), "_",
                                        attr.Handle.ToString());
                                }
                                PropertyTools.AddUpdateProperty(id, "Name", axis.Name);
                            }
                            // Every device tied to this axis handle gets the new floor fields, and
                            // then the design heights are recomputed.
                            AxisDrawingTools.ChangeAllDeviceFloor(trans, attr.Handle, attr.DeviceFloor, attr.FloorNo, attr.Floor);
                            AxisDrawingTools.ChangeAllDesignHeight(trans, attr.DrawingStyle, axis.FloorHeight, axis.PickHigh);
                            if (axis.DrawingStyle == emEntityStyle.PlaneView)
                            {
                                ObjectId planeAxisId = BlockTools.GetObjectId(attr.Handle);
                                if (planeAxisId != ObjectId.Null)
                                {
                                    List<ObjectId> objIds = AxisTools.FindAllAxis();
                                    // The elevation-view axis is looked up by oldAttr.Floor,
                                    // because attr.Floor already holds the new floor. It then
                                    // takes the plane axis's Floor, FloorNo and DeviceFloor values
                                    // before both axes are rebuilt together.
                                    BlockReference br = MakeDrawingBase.GetAxis(trans, objIds, emEntityStyle.ElevationView, oldAttr.Floor);
                                    List<ObjectId> axisIds = new List<ObjectId>() { planeAxisId };
                                    if (br != null)
                                    {
                                        PropertyTools.AddUpdateProperty(br.ObjectId, "Floor", XDataTools.GetXDataValue(planeAxisId, "Floor", false));
                                        PropertyTools.AddUpdateProperty(br.ObjectId, "FloorNo", XDataTools.GetXDataValue(planeAxisId, "FloorNo", false));
                                        PropertyTools.AddUpdateProperty(br.ObjectId, "DeviceFloor", XDataTools.GetXDataValue(planeAxisId, "DeviceFloor", false));
                                        axisIds.Add(br.ObjectId);
                                    }
                                    List<ObjectId> axislist = AxisDrawingTools.EditAndPutAxisNew(trans, axisIds, false, false);
                                    if (axislist != null && axislist.Count > 0)
                                    {
                                        // After the rebuild the axis is found again by the saved
                                        // position and the panel is reloaded with it; if none is
                                        // found the panel is cleared.
                                        ObjectId newAxisId = AxisDrawingTools.GetAxisFromBasePoint(trans, position);
                                        if (newAxisId != ObjectId.Null)
                                        {
                                            RefreshData(new List<ObjectId>() { newAxisId });
                                        }
                                        else Clear();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Objects other than axes only store the derived Floor and FloorNo.
                            PropertyTools.AddUpdateProperty(id, "Floor", attr.Floor);
                            PropertyTools.AddUpdateProperty(id, "FloorNo", attr.FloorNo);
                        }
                    }

                    //如果是强弱电箱层高偏移变化，则重新调整这些实体及其相关虚拟设备的位置
                    if ("IsInvertedEmbed".Equals(key) && attr is EntityAttr && ((EntityAttr)attr).OffsetHeight > 0)
                    {
                        // Runs only for an EntityAttr whose OffsetHeight is above 0.
                        MakeDrawingBase.ModifyOffsetHeightForInvertedEmbed(id, trans);
                    }

                    // 如果修改了设备的偏移高度(层高偏移)，则需要修改虚拟设备的偏移高度
                    if ("OffsetHeight".Equals(key) && !string.IsNullOrEmpty(attr.RefHandle))
                    {
                        // For each Device in the panel, this passes the old offset from oldAttr
                        // and the grid's new value, so the shift can be worked out from both.
                        foreach (ObjectId panelId in ids)
                        {
                            if (!emEntityType.Device.ToString().Equals(XDataTools.GetXDataValue(panelId, "DrawingType", false))) continue;
                            MakeDrawingBase.ModifyOffsetHeight(trans, panelId, ((EntityAttr)oldAttr).OffsetHeight, e.ChangedItem.Value);
                        }
                    }

                    // attr must be an EntityAttr here. Copy-vertical devices that have a FloorNo
                    // are copied again for their floor, and the elevation bin style is updated for
                    // each panel object.
                    if ("DeviceHeight".Equals(key) && ((EntityAttr)attr).IsCopyVirtical && !string.IsNullOrEmpty(attr.FloorNo))
                    {
                        BaseAttr ba = null;
                        foreach (ObjectId panelId in ids)
                        {
                            ba = PropertyTools.GetProperty(panelId, trans);
                            DeviceDrawingTools.CopyDeviceForFloor(trans, ba, ref definedlist);
                            BinDrawingTools.UpdateElevationBinStyle(trans, new List<ObjectId>() { panelId });
                        }
                    }

                    //是否修改强弱电箱为层间展开
                    if ("IsInvertedEmbed".Equals(key))
                    {
                        // IsInvertedEmbed is written to each Device found by reference handle. The
                        // root object found from id is then moved, unless it is null or erased.
                        List<ObjectId> refIds = MakeDrawingBase.FindAllDeviceByRefHandle(trans, id, true);
                        foreach (ObjectId lid in refIds)
                        {
                            if (!emEntityType.Device.ToString().Equals(XDataTools.GetXDataValue(lid, "DrawingType", false))) continue;
                            PropertyTools.AddUpdateProperty(lid, "IsInvertedEmbed", ((EntityAttr)attr).IsInvertedEmbed.ToString());
                        }
                        ObjectId oid = MakeDrawingBase.FindRootObjByRefHandle(id);
                        if (!oid.IsNull && !oid.IsErased)
                        {
                            MakeDrawingBase.MoveObject(trans, new List<ObjectId>() { oid }, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CADUtilities.CADMsgBox(ex.Message);
                }
                finally
                {
                    // Committing in finally keeps every write made before an error, since the
                    // catch only shows a message.
                    trans.Commit();
                    BaseTools.SetFocus();
                }
            }
            // Runs after the using blocks have closed the transaction and released the lock.
            MakeDrawingBase.RestoreDynamic(definedlist);
        }

        /// <summary>
        /// Raised by the config panel's OnConfigComplete. The config is saved into the grid's
        /// EntityAttr, copied to same-product devices, and the object is reassigned so the grid
        /// shows the updated values.
        /// </summary>
        private void prodConfig1_SaveConfig(ProductConfig config)
        {
            EntityAttr entity = (EntityAttr)propertyGrid1.SelectedObject;
            PropertyHandler.SaveConfig(config, entity);
            CopyConfigToSameProduct(entity);
            propertyGrid1.SelectedObject = entity;
        }

        /// <summary>
        /// Only switching to the config tab loads anything. A grid object that is not an EntityAttr
        /// fails the cast, and the catch shows the message.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (propertyGrid1.SelectedObject == null) return;
            try
            {
                if (tabControl1.SelectedIndex == 1)
                {
                    PropertyHandler.LoadConfig(prodConfig1, (EntityAttr)propertyGrid1.SelectedObject);
                }
            }
            catch (Exception err)
            {
                CADUtilities.CADMsgBox(err.Message);
            }
        }

        /// <summary>
        /// Disposes the designer container, then lets the base class dispose the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires four handlers: combo selection, tab change, config
        /// completion and grid value change. tabControl1 is added before toolStrip1, so the
        /// top-docked strip is laid out first and the tabs fill the space below it.
        /// </summary>
        private void InitializeComponent()
        {
            this.listView1 = new System.Windows.Forms.ListView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cbIDs = new System.Windows.Forms.ToolStripComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tbBasic = new System.Windows.Forms.TabPage();
            this.tbConfig = new System.Windows.Forms.TabPage();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.prodConfig1 = new ZenleVio.UserCtrl.ProdConfig();
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tbBasic.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(0, 25);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(219, 296);
            this.listView1.TabIndex = 14;
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cbIDs});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(219, 25);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cbIDs
            // 
            this.cbIDs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbIDs.Name = "cbIDs";
            this.cbIDs.Size = new System.Drawing.Size(130, 25);
            this.cbIDs.SelectedIndexChanged += new System.EventHandler(this.cbIDs_SelectedIndexChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tbBasic);
            this.tabControl1.Controls.Add(this.tbConfig);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 25);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(219, 675);
            this.tabControl1.TabIndex = 7;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tbBasic
            // 
            this.tbBasic.Controls.Add(this.propertyGrid1);
            this.tbBasic.Location = new System.Drawing.Point(4, 22);
            this.tbBasic.Name = "tbBasic";
            this.tbBasic.Padding = new System.Windows.Forms.Padding(3);
            this.tbBasic.Size = new System.Drawing.Size(211, 649);
            this.tbBasic.TabIndex = 0;
            this.tbBasic.Text = "基本信息";
            this.tbBasic.UseVisualStyleBackColor = true;
            this.tbConfig.Controls.Add(this.prodConfig1);
            // 
            // tbConfig
            // 
            this.tbConfig.Location = new System.Drawing.Point(4, 22);
            this.tbConfig.Name = "tbConfig";
            this.tbConfig.Padding = new System.Windows.Forms.Padding(3);
            this.tbConfig.Size = new System.Drawing.Size(211, 643);
            this.tbConfig.TabIndex = 1;
            this.tbConfig.Text = "产品配置";
            this.tbConfig.UseVisualStyleBackColor = true;
            // 
            // prodConfig1
            // 
            this.prodConfig1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.prodConfig1.Name = "prodConfig1";
            this.prodConfig1.OnConfigComplete += new ZenleVio.UserCtrl.ConfigComplete(this.prodConfig1_SaveConfig);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(3, 3);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(205, 643);
            this.propertyGrid1.TabIndex = 10;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // EntityPalette
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "EntityPalette";
            this.Size = new System.Drawing.Size(219, 700);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tbBasic.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
