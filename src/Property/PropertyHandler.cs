/*
 * Moves product data between picker dialogs, the local material database and the property records
 * stored on CAD entities. The Select methods show a modal dialog, copy the chosen row or item into
 * an EntityAttr, and return the new model text. If the user cancels or nothing matches, they
 * return the passed-in default instead, so callers can always use the return value as the
 * displayed value. SaveModel and SaveConfig write an EntityAttr back onto the entity found by its
 * handle through PropertyTools and BlockTools, then hand focus back via BaseTools.SetFocus.
 * LoadConfig chooses which ProdConfig loader fills the configuration, and FixFloor fills the floor
 * fields from the DeviceFloor XData value.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.CAD;
using ZenleVio.UserCtrl;
using FSConfig.Config;
using ZenleVio.Model;
using System.Data;
using FSCommon.DB;
using System.Windows.Forms;
using CZStudio.CommonLibrary.GeneralLibrary;
using FSCommon;

namespace ZenleVio.Property
{
    /// <summary>
    /// Holds no state; every member is static and works only on the arguments and shared helpers.
    /// </summary>
    public class PropertyHandler
    {
        /// <summary>
        /// 保存样板信息
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="attr">分类库实体属性</param>
        public static void SaveModel(Transaction trans, EntityAttr attr)
        {
            // This return happens before the try, so a null attribute or handle 0 skips the
            // SetFocus call in the finally block.
            if (attr == null || attr.Handle == 0) return;
            try
            {
                ObjectId id = BlockTools.GetObjectId(attr.Handle);
                // An unresolved handle returns inside the try, so focus is still restored by the
                // finally block.
                if (id == ObjectId.Null) return;
                // Properties are written before the layer is set, so SetLayer sees the entity with
                // its updated properties.
                PropertyTools.AddUpdateProperty(id, attr);
                BlockTools.SetLayer(id, attr);
            }
            catch (Exception ex)
            {
                // The error is only shown to the user and not rethrown, so the caller cannot tell
                // that the save failed.
                CADUtilities.CADMsgBox(ex.Message);
            }
            finally
            {
                BaseTools.SetFocus();
            }
        }

        /// <summary>
        /// 选择配置样板的数据
        /// </summary>
        /// <param name="desc">实体属性</param>
        /// <returns>用户选择后返回的物料型号</returns>
        public static object SelectConfigModel(EntityAttr desc, object defaultValue)
        {
            // The dialog opens on the entity's current material number.
            FrmPopupConfig popup = new FrmPopupConfig(desc.MaterialNo);
            try
            {
                if (DialogResult.OK == popup.ShowDialog())
                {
                    // ORDER BY ORDER_BY DESC plus reading only row 0 means that, when several rows
                    // share a material number, the one with the highest ORDER_BY wins.
                    string sql = @"SELECT MATERIAL_ID, ZH_CN, MATERIAL_MODEL, TEXTURE, POWER, ORDER_BY FROM MM_MATERIALS WHERE MATERIAL_NO = '{0}' ORDER BY ORDER_BY DESC";

                    // Quotes are doubled so the value stays inside the SQL string literal, for
                    // example O'Neil becomes O''Neil, and a null number is sent as an empty
                    // string.
                    DataSet dsConfigure = FSCommon.AppInstance.localdb.Execute(string.Format(sql, (popup.ProdMaterialNo ?? string.Empty).Replace("'", "''")));

                    if (dsConfigure == null || dsConfigure.Tables.Count == 0 || dsConfigure.Tables[0].Rows.Count == 0)
                    {
                        // On no match the attribute is left unchanged and the caller's value is
                        // handed back.
                        return defaultValue;
                    }

                    desc.ProductID = dsConfigure.Tables[0].Rows[0]["MATERIAL_ID"].ToString();
                    desc.MaterialNo = popup.ProdMaterialNo;
                    desc.DeviceModel = dsConfigure.Tables[0].Rows[0]["MATERIAL_MODEL"] == DBNull.Value ? string.Empty : dsConfigure.Tables[0].Rows[0]["MATERIAL_MODEL"].ToString();
                    desc.DeviceName = dsConfigure.Tables[0].Rows[0]["ZH_CN"].ToString();
                    // Choosing a new material drops any earlier configuration: both flags are
                    // cleared and ConfigData and ConfigInfo are emptied.
                    desc.IsNeedConfig = false;
                    desc.IsMustConfig = false;

                    desc.ConfigData = string.Empty;
                    desc.ConfigInfo = string.Empty;

                    bool isNumber = DataTypeHelper.IsDouble(popup.ProdPower);
                    // Power comes from the dialog's text: "1.5" gives 1.5, while empty or
                    // non-numeric text gives 0.
                    desc.Power = isNumber ? (double.Parse(popup.ProdPower)) : 0;

                    // The return value becomes the model, so an empty model gives an empty return
                    // value even after a successful pick.
                    defaultValue = desc.DeviceModel;
                }
            }
            finally
            {
                if (popup != null) popup.Dispose();
            }


            return defaultValue;

        }

        /// <summary>
        /// 选择物料样板的数据
        /// </summary>
        public static object SelectMaterialsModel(EntityAttr desc, object defaultValue)
        {
            // Only rows with STATUS '0' that join to a material group are listed, capped at 50
            // rows by LIMIT 0, 50.
            string sql = @"SELECT MATERIAL_ID, MATERIAL_NO, a.ZH_CN, a.EN_US, a.MATERIAL_MODEL, a.POWER, D_TEXTURE_NO, D_TEXTURE_NAME FROM MM_MATERIALS a, BASE_MAT_GROUP b WHERE a.STATUS = '0' AND a.GROUP_ID = b.MAT_GROUP_ID {0} ORDER BY ORDER_BY DESC LIMIT 0, 50";
            // Each grid column binds to a query column through DataPropertyName. MATERIAL_ID and
            // POWER are queried but not shown, yet they are read back from ReturnRow below.
            List<DataGridViewTextBoxColumn> columns = new List<DataGridViewTextBoxColumn>();
            DataGridViewTextBoxColumn column;

            column = new DataGridViewTextBoxColumn();
            column.HeaderText = "物料编码";
            column.Width = 100;
            column.DataPropertyName = "MATERIAL_NO";
            columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.HeaderText = "物料型号";
            column.Width = 80;
            column.DataPropertyName = "MATERIAL_MODEL";
            columns.Add(column);


            column = new DataGridViewTextBoxColumn();
            column.HeaderText = "物料描述";
            column.Width = 150;
            column.DataPropertyName = "ZH_CN";
            columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.HeaderText = "材质";
            column.Width = 60;
            column.DataPropertyName = "D_TEXTURE_NAME";
            columns.Add(column);

            List<string> selectFields = new List<string>();
            selectFields.Add("a.MATERIAL_NO");
            selectFields.Add("a.MATERIAL_MODEL");
            selectFields.Add("a.ZH_CN");

            // The group filter is prefixed with AND so it joins the query's other conditions.
            string whereFilters = " AND " + BuildGroupFilter();
            FrmCustomSelectData popup = new FrmCustomSelectData(emDBSearchType.AND, sql, columns, selectFields, null, whereFilters, null, null, false);

            try
            {
                if (DialogResult.OK == popup.ShowDialog())
                {
                    DataRow row = popup.ReturnRow;
                    desc.ProductID = row["MATERIAL_ID"].ToString();
                    desc.MaterialNo = row["MATERIAL_NO"].ToString();
                    desc.DeviceModel = row["MATERIAL_MODEL"] == DBNull.Value ? string.Empty : row["MATERIAL_MODEL"].ToString();
                    desc.DeviceName = row["ZH_CN"].ToString();
                    desc.IsNeedConfig = false;
                    desc.IsMustConfig = false;
                    desc.ConfigData = string.Empty;
                    desc.ConfigInfo = string.Empty;
                    // A DBNull POWER turns into empty text, fails the number check, and leaves
                    // Power at 0.
                    bool isNumber = DataTypeHelper.IsDouble(row["POWER"].ToString());

                    desc.Power = isNumber ? (double.Parse(row["POWER"].ToString())) : 0;
                    defaultValue = desc.DeviceModel;
                }
            }
            finally
            {
                if (popup != null) popup.Dispose();
            }


            return defaultValue;
        }

        /// <summary>
        /// Builds an OR list of every catalog group id inside parentheses, for example groups G1
        /// and G2 give (a.GROUP_ID = 'G1' OR a.GROUP_ID = 'G2'). The parentheses stop the ORs from
        /// binding to the surrounding AND conditions. A null or empty table gives an empty string.
        /// </summary>
        private static string BuildGroupFilter()
        {
            System.Data.DataTable groups = FSCommon.DataBufferUtilities.LoadCatalogGroup();
            string catalogGroup = string.Empty;

            if (groups != null && groups.Rows.Count > 0)
            {
                foreach (DataRow row in groups.Rows)
                {
                    // Quotes in group ids are doubled for the same reason as in the material
                    // lookup.
                    string groupId = row["MAT_GROUP_ID"].ToString().Replace("'", "''");

                    catalogGroup = string.IsNullOrEmpty(catalogGroup) ? ("a.GROUP_ID = '" + groupId + "'") : (catalogGroup + " OR a.GROUP_ID = '" + groupId + "'");
                }

                catalogGroup = string.Concat("(", catalogGroup, ")");
            }
            else
            {
                catalogGroup = string.Empty;
            }
            return catalogGroup;
        }

        /// <summary>
        /// 选择样板的数据
        /// </summary>
        public static object SelectModel(EntityAttr desc, object defaultValue)
        {
            // The dialog receives the catalog number and the current value as text, with null
            // turned into an empty string.
            FrmProduct popup = new FrmProduct(desc == null ? null : desc.CatalogNo, defaultValue == null ? string.Empty : defaultValue.ToString());
            try
            {
                // Pressing OK with no item selected is handled like a cancel.
                if (DialogResult.OK == popup.ShowDialog() && popup.SelectItem != null)
                {
                    ProductAttr result = popup.SelectItem;
                    // Picking the model that is already current changes nothing and returns the
                    // same value.
                    if (!result.MATERIAL_MODEL.Equals(defaultValue))
                    {
                        desc.ProductID = result.PRODUCT_ID;
                        desc.CatalogName = result.CATALOG_NAME;
                        desc.CatalogNo = result.CATALOG_NO;
                        desc.MaterialNo = result.MATERIAL_NO;
                        desc.UnitName = result.UNIT_NAME;
                        desc.DeviceModel = result.MATERIAL_MODEL;
                        desc.DeviceName = result.DEVICE_NAME;
                        // Unlike the other pickers, the configuration flags are taken from the
                        // product rather than cleared.
                        desc.IsNeedConfig = result.ISNEEDCONFIG;
                        desc.IsMustConfig = result.ISMUSTCONFIG;
                        desc.SubjectsNo = result.SUBJECTS_NO;
                        desc.SubjectsName = result.FI_ZH_CN;
                        desc.Capacity = result.OUTPUT_STANDARD;
                        desc.Volume = result.PROD_VOLUME;
                        desc.Texture = result.D_TEXTURE_NAME;
                        desc.TextureNo = result.D_TEXTURE_NO;
                        desc.ConfigData = string.Empty;
                        desc.ConfigInfo = string.Empty;
                        // Power is reset first, so a non-numeric POWER_STANDARD leaves it at 0.
                        desc.Power = 0.0;
                        bool isNumber = DataTypeHelper.IsDouble(result.POWER_STANDARD);
                        if (isNumber) desc.Power = double.Parse(result.POWER_STANDARD);

                        defaultValue = result.MATERIAL_MODEL;
                    }
                }
            }
            finally
            {
                if (popup != null) popup.Dispose();
            }


            return defaultValue;


        }

        /// <summary>
        /// 加载配置
        /// </summary>
        public static bool LoadConfig(ProdConfig prodCfg, BaseAttr attr)
        {
            // The cast below relies on equipment attributes being EntityAttr instances.
            if (attr.DrawingType != emEntityType.Equipment) return false;

            EntityAttr desc = (EntityAttr)attr;
            // The configuration is cleared before the checks, so it stays empty when loading is
            // refused.
            prodCfg.Clear();

            // Temporary entities may have no material number; all others must have one.
            if (string.IsNullOrEmpty(desc.MaterialNo) && !desc.IsTemp)
            {
                CADUtilities.CADMsgBox(Internationalize.GetResourceString("ERR_NOTPRODUCT"));
                return false;
            }

            // The saved configuration is loaded only for existing, non-temporary entities that
            // need one; every other case uses LoadSpecialConfig.
            if (desc.IsNeedConfig && !desc.IsTemp && !desc.IsNew)
            {
                prodCfg.LoadConfig(desc);
            }
            else
            {
                prodCfg.LoadSpecialConfig(desc);
            }

            return true;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public static void SaveConfig(ProductConfig cfg, EntityAttr attr)
        {
            // The document is locked for the whole transaction and released in the outer finally
            // block, even if an exception escapes.
            var documentLock = BaseTools.ActiveDocument.LockDocument();
            try
            {
                using (Transaction tr = BaseTools.CADDB.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // A config price of 0 falls back to the standard price, for example config
                        // 0 and sales 1200 give 1200.
                        attr.SalePrice = cfg.ConfigSalesPrice == 0 ? cfg.SalesPrice : cfg.ConfigSalesPrice;

                        // A remark the user already entered is kept; the product remark only fills
                        // an empty one.
                        if (string.IsNullOrEmpty(attr.Remark)) attr.Remark = cfg.ProductRemark;

                        attr.CfgRemark = cfg.ConfigRemark;
                        attr.Customize = cfg.SpecialRemark;
                        attr.ConfigData = cfg.ToJson();
                        attr.Power = cfg.TotalPower;

                        // Standard and configured prices are stored together as JSON in
                        // ConfigInfo.
                        PriceConfig price = new PriceConfig();
                        price.StandardPrice = cfg.SalesPrice;
                        price.StandardIniorPrice = cfg.InnorPrice;
                        price.ConfigPrice = cfg.ConfigSalesPrice;
                        price.ConfigIniorPrice = cfg.ConfigInnorPrice;
                        attr.ConfigInfo = price.ToJson();

                        attr.IsConfig = true;

                        // IsCustomize follows whether a special remark is present.
                        if (!string.IsNullOrEmpty(attr.Customize))
                            attr.IsCustomize = true;
                        else
                            attr.IsCustomize = false;

                        ObjectId id = BlockTools.GetObjectId(attr.Handle);

                        PropertyTools.AddUpdateProperty(id, attr);
                        BlockTools.SetLayer(id, attr);

                        // Commit is reached only when every step succeeds. On an exception the
                        // transaction is disposed without committing, but the attr fields set
                        // above stay changed in memory.
                        tr.Commit();
                    }
                    catch (Exception ex)
                    {
                        CADUtilities.CADMsgBox(ex.Message);
                    }
                    finally
                    {
                        BaseTools.SetFocus();
                    }
                }
            }
            finally
            {
                documentLock.Dispose();
            }
        }

        /// <summary>
        /// 修正图元楼层为FloorNo字段
        /// </summary>
        /// <param name="id">校验图元的ID</param>
        public static void FixFloor(ObjectId id)
        {
            // Null or erased entities are skipped.
            if (id.IsNull || id.IsErased) return;
            string deviceFloor = XDataTools.GetXDataValue(id, "DeviceFloor", false);
            string floor = string.Empty;

            if (string.IsNullOrEmpty(deviceFloor)) return;

            string floorNo = XDataTools.GetXDataValue(id, "FloorNo", false);
            // An existing FloorNo is never overwritten, so repeated calls write the floor only
            // once.
            if (!string.IsNullOrEmpty(floorNo)) return;

            // The DeviceFloor value is mapped through emFloor to its description text, which is
            // then used to look up the floor number.
            floor = EnumUtilities.GetEnumDescriptionString(typeof(emFloor), deviceFloor);
            floorNo = DataBufferUtilities.GetFloorNo(floor);

            // Both FloorNo and Floor are written, keeping the number and its text consistent.
            PropertyTools.AddUpdateProperty(id, "FloorNo", floorNo);
            PropertyTools.AddUpdateProperty(id, "Floor", floor);

        }
    }

}
