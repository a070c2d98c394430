/*
 * A WinForms control that lets the user pick one option per configuration item of a product and
 * tick special requirements, then computes price, power, remarks and a bill of materials and
 * exports them as a ProductConfig. InitControl, or InitSpecialRemark for specials alone, reads the
 * product, items and specials through the DBHandler into PickItem and SpecialItem lists. FillGrid
 * shows each one as a combo or check-box row and keeps the object in the row's Tag; grid edits
 * write back to those objects and call ApplyLayout, which reruns Export to refresh the totals.
 * m_isLoaded gates the public operations, m_isFilling mutes change events during a rebuild, and
 * every selection change drops the cached BOM.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using CZStudio.CommonLibrary.DataBaseService;
using FSCommon;
using FSCommon.DB;

namespace FSConfig.Config
{
    /// <summary>
    /// 产品配置选择控件：从本地数据库读取产品的配置项和特殊要求，
    /// 按选择计算价格、功率和备注，导出为ProductConfig
    /// </summary>
    public class DataPicker : UserControl
    {
        /// <summary>
        /// 配置项的一个选项（DSBASE_PRODUCT_CONFIGDATA_MAT）
        /// </summary>
        private class PickOption
        {
            public string Id;
            public string MaterialNo;
            public string Name;
            public string Model;
            public double Qty;
            public double Price;
            public double IniorPrice;
            public double Power;
            public string Remark;
            public bool IsDefault;

            /// <summary>
            /// 选项显示文字：名称和型号
            /// </summary>
            public string Text
            {
                get { return string.IsNullOrEmpty(this.Model) ? this.Name : (this.Name + " " + this.Model).Trim(); }
            }
        }

        /// <summary>
        /// 配置项（DSBASE_PRODUCT_CONFIGDATA）及所选选项
        /// </summary>
        private class PickItem
        {
            public string Id;
            public string Name;
            public List<PickOption> Options = new List<PickOption>();
            /// <summary>
            /// Index into Options; -1 means nothing is picked, and the cell then shows empty.
            /// </summary>
            public int Picked = -1;

            /// <summary>
            /// 默认选项的下标，没有时为第一项
            /// </summary>
            public int DefaultIndex
            {
                get
                {
                    // The first option flagged as default wins; without one the first option is
                    // used, and -1 comes back only when the item has no options.
                    int index = this.Options.FindIndex(o => o.IsDefault);
                    return index < 0 && this.Options.Count > 0 ? 0 : index;
                }
            }

            /// <summary>
            /// 所选选项，没有时为null
            /// </summary>
            public PickOption PickedOption
            {
                // Any index outside Options, including -1, gives null, so callers can test for a
                // pick with a single null check.
                get { return this.Picked >= 0 && this.Picked < this.Options.Count ? this.Options[this.Picked] : null; }
            }
        }

        /// <summary>
        /// 特殊要求（DSBASE_PRODUCT_SPECIAL）及是否选中
        /// </summary>
        private class SpecialItem
        {
            public string Id;
            public string Name;
            public double Price;
            public double IniorPrice;
            public bool Picked;
        }

        /// <summary>
        /// 配置的产品（没有产品时为物料）
        /// </summary>
        private class ProductInfo
        {
            public string MaterialNo;
            public string Name;
            public string Model;
            public double Price;
            public double IniorPrice;
            public double Power;
        }

        private Label lblCaption;
        private Label lblTotal;
        private DataGridView grid;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colValue;
        private DataGridViewTextBoxColumn colPrice;
        private DataGridViewTextBoxColumn colIniorPrice;

        /// <summary>
        /// Set by InitControl or InitSpecialRemark; Query uses it, so it must be set before any
        /// load.
        /// </summary>
        private DBHandler m_db;
        private ProductInfo m_product;
        private List<PickItem> m_items = new List<PickItem>();
        private List<SpecialItem> m_specials = new List<SpecialItem>();
        /// <summary>
        /// Built by MakeBOM, cleared by every selection change, LoadConfig and RestoreDefaultValue,
        /// and handed to Export as it stands.
        /// </summary>
        private DataTable m_bom;
        private string m_caption = string.Empty;
        /// <summary>
        /// m_isFilling is true while FillGrid rebuilds rows, so grid_CellValueChanged ignores
        /// values the code writes itself.
        /// </summary>
        private bool m_isLoaded, m_isAuthPrice, m_isEnglish, m_isFilling, m_isSimpleShow;
        private emPriceShowPolicy m_priceShowPolicy;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataPicker()
        {
            // ApplyLayout has to run after InitializeComponent, because it works on the grid and
            // the columns.
            this.InitializeComponent();
            this.ApplyLayout();
        }

        #region 属性
        /// <summary>
        /// 简洁显示：只显示配置项和配置值
        /// </summary>
        public bool IsSimpleShow
        {
            get { return this.m_isSimpleShow; }
            set
            {
                this.m_isSimpleShow = value;
                // Both setters lay the control out again at once, so column visibility and totals
                // follow the new setting.
                this.ApplyLayout();
            }
        }

        /// <summary>
        /// 价格显示策略
        /// </summary>
        public emPriceShowPolicy PriceShowPolicy
        {
            get { return this.m_priceShowPolicy; }
            set
            {
                this.m_priceShowPolicy = value;
                this.ApplyLayout();
            }
        }

        /// <summary>
        /// 可显示销售价
        /// </summary>
        private bool IsSalesAllowed
        {
            // Flag test: a policy of Sales | Inior passes both this check and the policy part of
            // IsIniorAllowed.
            get { return (this.m_priceShowPolicy & emPriceShowPolicy.Sales) == emPriceShowPolicy.Sales; }
        }

        /// <summary>
        /// 可显示内部价：策略允许且有内部价权限
        /// </summary>
        private bool IsIniorAllowed
        {
            // Internal prices need both the permission passed to InitControl and the policy bit;
            // sales prices depend on the policy alone.
            get { return this.m_isAuthPrice && (this.m_priceShowPolicy & emPriceShowPolicy.Inior) == emPriceShowPolicy.Inior; }
        }
        #endregion

        #region 功能函数
        /// <summary>
        /// 初始化：载入产品的配置项并显示，失败时返回false并给出errMsg
        /// </summary>
        public bool InitControl(DBHandler db, string costTemplateItemId, string productId, emPriceShowPolicy policy, emGetDataType dataType, bool isLoadDefault, bool isAuthPrice, ref string errMsg, bool isReadOnly, bool isLoadSpecial, ProductConfig config, bool isEnglish)
        {
            DataTable dt;
            string subject;

            // The control is emptied first, so after any failure below it stays unloaded and shows
            // nothing.
            this.ClearControl();
            this.m_isEnglish = isEnglish;
            errMsg = string.Empty;
            if (db == null)
            {
                errMsg = this.T("本地数据库未打开", "The local database is not open");
                return false;
            }
            this.m_db = db;
            this.m_isAuthPrice = isAuthPrice;
            // Assigning through the property runs ApplyLayout; m_isLoaded is still false here, so
            // no totals are computed yet.
            this.PriceShowPolicy = policy;

            // When Query returns null, errMsg already holds the database's last error text.
            dt = this.Query(ref errMsg, "SELECT FI_ZH_CN, FI_EN_US FROM COBASE_COST_TEMPLATE_ITEM WHERE COST_TEMPLATE_ITEM_ID = @COST_TEMPLATE_ITEM_ID",
                Param("@COST_TEMPLATE_ITEM_ID", costTemplateItemId));
            if (dt == null)
            {
                return false;
            }
            if (dt.Rows.Count == 0)
            {
                errMsg = this.T("未找到造价模板项：", "Cost template item not found: ") + costTemplateItemId;
                return false;
            }
            // The template item's name, in the UI language, becomes the first part of the caption.
            subject = this.Lang(dt.Rows[0], "FI_ZH_CN", "FI_EN_US");

            // The product key is a PRODUCT_ID (emGetDataType.ID).
            this.m_product = this.LoadProduct(productId, ref errMsg);
            if (this.m_product == null)
            {
                if (string.IsNullOrEmpty(errMsg))
                {
                    errMsg = this.T("未找到产品：", "Product not found: ") + productId;
                }
                return false;
            }
            // Items and their options are loaded before specials; any failure returns false with
            // the message in errMsg.
            if (!this.LoadItems(productId, ref errMsg))
            {
                return false;
            }
            // Specials are loaded only on request and match either the product id or the product's
            // material number.
            if (isLoadSpecial && !this.LoadSpecials(productId, this.m_product.MaterialNo, ref errMsg))
            {
                return false;
            }
            // Without isLoadDefault every item keeps Picked = -1, so the value cells start empty.
            if (isLoadDefault)
            {
                foreach (PickItem item in this.m_items)
                {
                    item.Picked = item.DefaultIndex;
                }
            }

            // For example, subject "Pump" with product name "P1" and model "X" gives the caption
            // "Pump P1 X".
            this.m_caption = (subject + " " + this.ProductText()).Trim();
            this.grid.ReadOnly = isReadOnly;
            // m_isLoaded must be true before FillGrid, so that ApplyLayout computes totals, and
            // before LoadConfig, which returns early otherwise.
            this.m_isLoaded = true;
            this.FillGrid();
            if (config != null)
            {
                this.LoadConfig(config);
            }
            return true;
        }

        /// <summary>
        /// 初始化特殊要求：只显示产品（或物料）的特殊要求
        /// </summary>
        public void InitSpecialRemark(string productId, string materialNo)
        {
            string errMsg = string.Empty;

            // ResetData keeps the current price permission; the grid is refreshed only by FillGrid
            // at the end.
            this.ResetData();
            // Unlike InitControl, this takes the global local database and language, and reports
            // failures by throwing.
            this.m_db = AppInstance.localdb;
            this.m_isEnglish = AppInstance.IsEnglish;
            if (this.m_db == null)
            {
                throw new Exception(this.T("本地数据库未打开", "The local database is not open"));
            }

            if (!string.IsNullOrEmpty(productId))
            {
                this.m_product = this.LoadProduct(productId, ref errMsg);
            }
            // Falls back to the material only when the product lookup found nothing and raised no
            // database error.
            if (this.m_product == null && string.IsNullOrEmpty(errMsg) && !string.IsNullOrEmpty(materialNo))
            {
                this.m_product = this.LoadMaterial(materialNo, ref errMsg);
            }
            if (!string.IsNullOrEmpty(errMsg))
            {
                throw new Exception(errMsg);
            }
            // When no material number is given, the one found on the product is used to match
            // specials.
            if (this.m_product != null && string.IsNullOrEmpty(materialNo))
            {
                materialNo = this.m_product.MaterialNo;
            }
            // No configuration items are loaded here, so the grid shows only the
            // special-requirement check boxes.
            if (!this.LoadSpecials(productId, materialNo, ref errMsg))
            {
                throw new Exception(errMsg);
            }

            this.m_caption = this.ProductText();
            // The grid is always editable here so the check boxes can be ticked.
            this.grid.ReadOnly = false;
            this.m_isLoaded = true;
            this.FillGrid();
        }

        /// <summary>
        /// 加载配置：按已存的配置选中选项和特殊要求
        /// </summary>
        public void LoadConfig(ProductConfig config)
        {
            if (config == null || !this.m_isLoaded)
            {
                return;
            }

            // Both id columns are required; rows whose item or option id is not loaded are
            // skipped, and those items keep their current pick.
            DataTable items = config.ConfigItems;
            if (items != null && items.Columns.Contains("CONFIGDATA_ID") && items.Columns.Contains("CONFIGDATA_MAT_ID"))
            {
                foreach (DataRow row in items.Rows)
                {
                    PickItem item = this.m_items.Find(p => p.Id == row["CONFIGDATA_ID"].ToString());
                    if (item == null)
                    {
                        continue;
                    }
                    int index = item.Options.FindIndex(o => o.Id == row["CONFIGDATA_MAT_ID"].ToString());
                    if (index >= 0)
                    {
                        item.Picked = index;
                    }
                }
            }

            DataTable specials = config.SpecialConfig;
            if (specials != null && specials.Columns.Contains("SPECIAL_ID"))
            {
                // When a SpecialConfig table is present, every special is unticked first so only
                // the listed ones end up picked; with no table, specials stay as they are.
                foreach (SpecialItem special in this.m_specials)
                {
                    special.Picked = false;
                }
                foreach (DataRow row in specials.Rows)
                {
                    SpecialItem special = this.m_specials.Find(s => s.Id == row["SPECIAL_ID"].ToString());
                    if (special != null)
                    {
                        special.Picked = true;
                    }
                }
            }

            // Restoring a saved configuration drops any cached BOM, which MakeBOM has to rebuild.
            this.m_bom = null;
            this.FillGrid();
        }

        /// <summary>
        /// 导出配置；未载入时返回null
        /// </summary>
        public object Export(emGetRemarkPolicy policy)
        {
            if (!this.m_isLoaded)
            {
                return null;
            }

            // Prices the user may not see are written as 0 in the exported rows and totals, but
            // they are still added into the sums below.
            bool isSales = this.IsSalesAllowed;
            bool isInior = this.IsIniorAllowed;
            double optionPrice = 0, optionInior = 0, optionPower = 0, specialPrice = 0, specialInior = 0;
            List<string> remarks = new List<string>();
            List<string> specialNames = new List<string>();
            ProductConfig config = new ProductConfig();

            config.ConfigItems = new DataTable("ConfigItems");
            config.ConfigItems.Columns.Add("CONFIGDATA_ID", typeof(string));
            config.ConfigItems.Columns.Add("CONFIGDATA_MAT_ID", typeof(string));
            config.ConfigItems.Columns.Add("CONFIG_NAME", typeof(string));
            config.ConfigItems.Columns.Add("VALUE_NAME", typeof(string));
            config.ConfigItems.Columns.Add("PRICE", typeof(double));
            config.ConfigItems.Columns.Add("INIOR_PRICE", typeof(double));
            foreach (PickItem item in this.m_items)
            {
                PickOption option = item.PickedOption;
                if (option == null)
                {
                    continue;
                }
                // One row for each item that has a picked option; items with nothing picked are
                // left out of the table, the sums and the remark.
                config.ConfigItems.Rows.Add(item.Id, option.Id, item.Name, option.Text, isSales ? option.Price : 0d, isInior ? option.IniorPrice : 0d);
                // Sums collect every price whatever the permission; the permission is applied when
                // the totals are set below.
                optionPrice += option.Price;
                optionInior += option.IniorPrice;
                // Power counts the quantity: two options of 1.5 each in one pick add 3.
                optionPower += option.Power * option.Qty;
                // emGetRemarkPolicy.MemoRemark: the option's memo, or "item: option" without one.
                remarks.Add(string.IsNullOrEmpty(option.Remark) ? item.Name + ": " + option.Text : option.Remark);
            }

            config.SpecialConfig = new DataTable("SpecialConfig");
            config.SpecialConfig.Columns.Add("SPECIAL_ID", typeof(string));
            config.SpecialConfig.Columns.Add("SPECIAL_NAME", typeof(string));
            config.SpecialConfig.Columns.Add("PRICE", typeof(double));
            config.SpecialConfig.Columns.Add("INIOR_PRICE", typeof(double));
            foreach (SpecialItem special in this.m_specials)
            {
                if (!special.Picked)
                {
                    continue;
                }
                // Only ticked specials are exported, and their names are kept for SpecialRemark.
                config.SpecialConfig.Rows.Add(special.Id, special.Name, isSales ? special.Price : 0d, isInior ? special.IniorPrice : 0d);
                specialPrice += special.Price;
                specialInior += special.IniorPrice;
                specialNames.Add(special.Name);
            }

            // Picked options that carry power (a motor) give the power; without them the
            // product's standard power stands.
            config.TotalPower = optionPower > 0 || this.m_product == null ? optionPower : this.m_product.Power;

            double basePrice = this.m_product == null ? 0 : this.m_product.Price;
            double baseInior = this.m_product == null ? 0 : this.m_product.IniorPrice;
            // Example: base price 100, specials 20, options 30 gives SalesPrice 120 and
            // ConfigSalesPrice 150. With no configuration items, ConfigSalesPrice is 0.
            config.SalesPrice = isSales ? basePrice + specialPrice : 0d;
            config.InnorPrice = isInior ? baseInior + specialInior : 0d;
            config.ConfigSalesPrice = isSales && this.m_items.Count > 0 ? config.SalesPrice + optionPrice : 0d;
            config.ConfigInnorPrice = isInior && this.m_items.Count > 0 ? config.InnorPrice + optionInior : 0d;

            // Remarks are joined with "; ", so two options give "A; B".
            config.ProductRemark = this.ProductText();
            config.ConfigRemark = string.Join("; ", remarks.ToArray());
            config.SpecialRemark = string.Join("; ", specialNames.ToArray());
            // Null unless MakeBOM has run since the last selection change.
            config.BOM = this.m_bom;
            return config;
        }

        /// <summary>
        /// 生成物料清单，isShow时显示
        /// </summary>
        public void MakeBOM(bool isShow)
        {
            if (!this.m_isLoaded)
            {
                return;
            }

            // The product row comes first with quantity 1, then one row for each picked option
            // with its material and quantity.
            DataTable bom = new DataTable("BOM");
            bom.Columns.Add("MATERIAL_NO", typeof(string));
            bom.Columns.Add("MATERIAL_NAME", typeof(string));
            bom.Columns.Add("MATERIAL_MODEL", typeof(string));
            bom.Columns.Add("QTY", typeof(double));
            if (this.m_product != null)
            {
                bom.Rows.Add(this.m_product.MaterialNo, this.m_product.Name, this.m_product.Model, 1d);
            }
            foreach (PickItem item in this.m_items)
            {
                PickOption option = item.PickedOption;
                if (option != null)
                {
                    bom.Rows.Add(option.MaterialNo, option.Name, option.Model, option.Qty);
                }
            }
            this.m_bom = bom;

            // With isShow the BOM opens in a modal window; otherwise it is only cached for Export.
            if (isShow)
            {
                this.ShowBOM();
            }
        }

        /// <summary>
        /// 恢复默认值
        /// </summary>
        public void RestoreDefaultValue()
        {
            if (!this.m_isLoaded)
            {
                return;
            }
            // Each item goes back to its default option and every special is unticked.
            foreach (PickItem item in this.m_items)
            {
                item.Picked = item.DefaultIndex;
            }
            foreach (SpecialItem special in this.m_specials)
            {
                special.Picked = false;
            }
            this.m_bom = null;
            this.FillGrid();
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void ClearControl()
        {
            // Unlike ResetData, this also drops the price permission and redraws the now empty
            // grid.
            this.ResetData();
            this.m_isAuthPrice = false;
            this.grid.ReadOnly = false;
            this.FillGrid();
        }
        #endregion

        #region 数据读取
        /// <summary>
        /// 清除已载入的数据
        /// </summary>
        private void ResetData()
        {
            // New lists are created rather than cleared, so rows still holding old items in Tag no
            // longer affect the current data.
            this.m_isLoaded = false;
            this.m_product = null;
            this.m_items = new List<PickItem>();
            this.m_specials = new List<SpecialItem>();
            this.m_bom = null;
            this.m_caption = string.Empty;
        }

        /// <summary>
        /// 读取产品及其物料名称、型号；没有或出错时返回null
        /// </summary>
        private ProductInfo LoadProduct(string productId, ref string errMsg)
        {
            // The LEFT JOIN lets a product with no material row still load. The name is taken as
            // English when the UI is English and EN_US is set, otherwise PRODUCT_ALIAS, otherwise
            // ZH_CN.
            DataTable dt = this.Query(ref errMsg, "SELECT a.MATERIAL_NO, a.PRODUCT_ALIAS, a.PRODUCT_MODEL, a.POWER_STANDARD, a.PRICE, a.INIOR_PRICE, b.ZH_CN, b.EN_US, b.MATERIAL_MODEL "
                + "FROM DSBASE_PRODUCT a LEFT JOIN MM_MATERIALS b ON a.MATERIAL_NO = b.MATERIAL_NO WHERE a.PRODUCT_ID = @PRODUCT_ID",
                Param("@PRODUCT_ID", productId));
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = dt.Rows[0];
            ProductInfo product = new ProductInfo();
            product.MaterialNo = Str(row["MATERIAL_NO"]);
            product.Name = this.m_isEnglish && Str(row["EN_US"]).Length > 0 ? Str(row["EN_US"])
                : (Str(row["PRODUCT_ALIAS"]).Length > 0 ? Str(row["PRODUCT_ALIAS"]) : Str(row["ZH_CN"]));
            // The product's own model wins; the material model fills in when it is empty.
            product.Model = Str(row["PRODUCT_MODEL"]).Length > 0 ? Str(row["PRODUCT_MODEL"]) : Str(row["MATERIAL_MODEL"]);
            product.Price = Num(row["PRICE"]);
            product.IniorPrice = Num(row["INIOR_PRICE"]);
            product.Power = Num(row["POWER_STANDARD"]);
            return product;
        }

        /// <summary>
        /// 按物料编号读取物料；没有或出错时返回null
        /// </summary>
        private ProductInfo LoadMaterial(string materialNo, ref string errMsg)
        {
            // When several rows share the number, the first one after sorting by ORDER_BY
            // descending is used. A material carries no price, so both prices stay 0.
            DataTable dt = this.Query(ref errMsg, "SELECT MATERIAL_NO, ZH_CN, EN_US, MATERIAL_MODEL, POWER FROM MM_MATERIALS WHERE MATERIAL_NO = @MATERIAL_NO ORDER BY ORDER_BY DESC",
                Param("@MATERIAL_NO", materialNo));
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = dt.Rows[0];
            ProductInfo product = new ProductInfo();
            product.MaterialNo = Str(row["MATERIAL_NO"]);
            product.Name = this.Lang(row, "ZH_CN", "EN_US");
            product.Model = Str(row["MATERIAL_MODEL"]);
            product.Power = Num(row["POWER"]);
            return product;
        }

        /// <summary>
        /// 读取产品的配置项及选项
        /// </summary>
        private bool LoadItems(string productId, ref string errMsg)
        {
            // A single joined query; the INNER JOIN drops items that have no options. Rows are
            // sorted by item and then option, so all rows of one CONFIGDATA_ID come together.
            DataTable dt = this.Query(ref errMsg, "SELECT c.CONFIGDATA_ID, c.ZH_CN, c.EN_US, m.CONFIGDATA_MAT_ID, m.QTY, m.PRICE, m.INIOR_PRICE, m.ISDEFAULT, m.REMARK, "
                + "t.MATERIAL_NO, t.ZH_CN MAT_ZH_CN, t.EN_US MAT_EN_US, t.MATERIAL_MODEL, t.POWER "
                + "FROM DSBASE_PRODUCT_CONFIGDATA c JOIN DSBASE_PRODUCT_CONFIGDATA_MAT m ON m.CONFIGDATA_ID = c.CONFIGDATA_ID "
                + "LEFT JOIN MM_MATERIALS t ON t.MATERIAL_ID = m.MATERIAL_ID "
                + "WHERE c.PRODUCT_ID = @PRODUCT_ID ORDER BY c.ORDER_BY, c.CONFIGDATA_ID, m.ORDER_BY, m.CONFIGDATA_MAT_ID",
                Param("@PRODUCT_ID", productId));
            if (dt == null)
            {
                return false;
            }

            PickItem item = null;
            foreach (DataRow row in dt.Rows)
            {
                string id = Str(row["CONFIGDATA_ID"]);
                // A new item starts whenever the id changes, which groups correctly only because
                // of the query's ORDER BY.
                if (item == null || item.Id != id)
                {
                    item = new PickItem();
                    item.Id = id;
                    item.Name = this.Lang(row, "ZH_CN", "EN_US");
                    this.m_items.Add(item);
                }

                PickOption option = new PickOption();
                option.Id = Str(row["CONFIGDATA_MAT_ID"]);
                option.MaterialNo = Str(row["MATERIAL_NO"]);
                option.Name = this.Lang(row, "MAT_ZH_CN", "MAT_EN_US");
                option.Model = Str(row["MATERIAL_MODEL"]);
                // A quantity of zero, below zero or missing counts as 1.
                option.Qty = Num(row["QTY"]) > 0 ? Num(row["QTY"]) : 1d;
                option.Price = Num(row["PRICE"]);
                option.IniorPrice = Num(row["INIOR_PRICE"]);
                option.Power = Num(row["POWER"]);
                option.Remark = Str(row["REMARK"]);
                // Only "Y", in either case, marks a default option.
                option.IsDefault = "Y".Equals(Str(row["ISDEFAULT"]), StringComparison.OrdinalIgnoreCase);
                item.Options.Add(option);
            }
            return true;
        }

        /// <summary>
        /// 读取产品或物料的特殊要求
        /// </summary>
        private bool LoadSpecials(string productId, string materialNo, ref string errMsg)
        {
            // Specials match the product id or the material number; an empty value becomes NULL,
            // and "= NULL" matches no row in SQL, so for example a call with only a material
            // number matches by material alone.
            DataTable dt = this.Query(ref errMsg, "SELECT SPECIAL_ID, ZH_CN, EN_US, PRICE, INIOR_PRICE FROM DSBASE_PRODUCT_SPECIAL "
                + "WHERE PRODUCT_ID = @PRODUCT_ID OR MATERIAL_NO = @MATERIAL_NO ORDER BY ORDER_BY, SPECIAL_ID",
                Param("@PRODUCT_ID", productId), Param("@MATERIAL_NO", materialNo));
            if (dt == null)
            {
                return false;
            }

            foreach (DataRow row in dt.Rows)
            {
                SpecialItem special = new SpecialItem();
                special.Id = Str(row["SPECIAL_ID"]);
                special.Name = this.Lang(row, "ZH_CN", "EN_US");
                special.Price = Num(row["PRICE"]);
                special.IniorPrice = Num(row["INIOR_PRICE"]);
                this.m_specials.Add(special);
            }
            return true;
        }

        /// <summary>
        /// 执行查询，返回第一个结果表；出错时返回null并给出errMsg
        /// </summary>
        private DataTable Query(ref string errMsg, string sql, params DBSPParamater[] paras)
        {
            // m_db must already be set; when no table comes back, the database's last error text
            // is put in errMsg.
            DataSet ds = this.m_db.Execute(sql, new List<DBSPParamater>(paras));
            if (ds == null || ds.Tables.Count == 0)
            {
                errMsg = this.m_db.dbobj.LastDBErrorInfo;
                return null;
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// 生成参数；空字符串为NULL
        /// </summary>
        private static DBSPParamater Param(string name, string value)
        {
            DBSPParamater para = new DBSPParamater();
            para.Name = name;
            // Empty strings are sent as DBNull so the query compares with NULL instead of an empty
            // string.
            para.Value = string.IsNullOrEmpty(value) ? (object)DBNull.Value : value;
            return para;
        }

        /// <summary>
        /// 列的文字，NULL时为空字符串
        /// </summary>
        private static string Str(object value)
        {
            // Text is trimmed, so values padded with spaces still compare equal and "  " counts as
            // empty.
            return value == null || value == DBNull.Value ? string.Empty : value.ToString().Trim();
        }

        /// <summary>
        /// 列的数字，NULL或非数字时为0
        /// </summary>
        private static double Num(object value)
        {
            double result;
            if (value == null || value == DBNull.Value)
            {
                return 0d;
            }
            if (value is string)
            {
                // String values are parsed with the invariant culture: "1.5" gives 1.5, and "abc"
                // gives 0.
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 按界面语言取中文或英文列
        /// </summary>
        private string Lang(DataRow row, string zhColumn, string enColumn)
        {
            string en = Str(row[enColumn]);
            // English is used only when the UI is English and the English column is not empty;
            // otherwise the Chinese column is used.
            return this.m_isEnglish && en.Length > 0 ? en : Str(row[zhColumn]);
        }

        /// <summary>
        /// 按界面语言取中文或英文文字
        /// </summary>
        private string T(string zh, string en)
        {
            return this.m_isEnglish ? en : zh;
        }

        /// <summary>
        /// 产品名称和型号
        /// </summary>
        private string ProductText()
        {
            if (this.m_product == null)
            {
                return string.Empty;
            }
            return (this.m_product.Name + " " + this.m_product.Model).Trim();
        }
        #endregion

        #region 显示
        /// <summary>
        /// 显示配置项、所选选项和价格
        /// </summary>
        private void FillGrid()
        {
            // Set before clearing so the grid's change events during the rebuild do not alter the
            // picks.
            this.m_isFilling = true;
            try
            {
                this.colName.HeaderText = this.T("配置项", "Item");
                this.colValue.HeaderText = this.T("配置值", "Value");
                this.colPrice.HeaderText = this.T("销售价", "Price");
                this.colIniorPrice.HeaderText = this.T("内部价", "Internal price");
                this.grid.Rows.Clear();

                foreach (PickItem item in this.m_items)
                {
                    // Rows.Add returns the new row's index, which is used to fetch the row.
                    DataGridViewRow row = this.grid.Rows[this.grid.Rows.Add()];
                    DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                    foreach (PickOption option in item.Options)
                    {
                        cell.Items.Add(option.Text);
                    }
                    // Column 1 gets a combo cell listing the option texts; the picked option is
                    // stored by its text.
                    row.Cells[1] = cell;
                    row.Cells[0].Value = item.Name;
                    row.Cells[1].Value = item.PickedOption == null ? null : item.PickedOption.Text;
                    row.Tag = item;
                    this.ShowRowPrice(row);
                }
                foreach (SpecialItem special in this.m_specials)
                {
                    DataGridViewRow row = this.grid.Rows[this.grid.Rows.Add()];
                    row.Cells[1] = new DataGridViewCheckBoxCell();
                    row.Cells[0].Value = special.Name;
                    row.Cells[1].Value = special.Picked;
                    row.Tag = special;
                    this.ShowRowPrice(row);
                }
            }
            finally
            {
                this.m_isFilling = false;
            }
            // Runs after m_isFilling is reset to apply column visibility, the caption and the
            // totals.
            this.ApplyLayout();
        }

        /// <summary>
        /// 显示一行的价格
        /// </summary>
        private void ShowRowPrice(DataGridViewRow row)
        {
            double price = 0, inior = 0;
            bool hasPrice = false;

            // An item with nothing picked shows blank price cells.
            if (row.Tag is PickItem && ((PickItem)row.Tag).PickedOption != null)
            {
                price = ((PickItem)row.Tag).PickedOption.Price;
                inior = ((PickItem)row.Tag).PickedOption.IniorPrice;
                hasPrice = true;
            }
            else if (row.Tag is SpecialItem)
            {
                price = ((SpecialItem)row.Tag).Price;
                inior = ((SpecialItem)row.Tag).IniorPrice;
                hasPrice = true;
            }
            // "0.##" keeps at most two decimals: 12.345 shows as "12.35" and 10 as "10".
            row.Cells[2].Value = hasPrice && this.IsSalesAllowed ? price.ToString("0.##") : string.Empty;
            row.Cells[3].Value = hasPrice && this.IsIniorAllowed ? inior.ToString("0.##") : string.Empty;
        }

        /// <summary>
        /// 按显示设置排布控件并计算合计
        /// </summary>
        private void ApplyLayout()
        {
            // Returns early while the grid does not exist yet.
            if (this.grid == null)
            {
                return;
            }
            // Price columns show only when not in simple mode and the policy, plus the permission
            // for internal prices, allows them.
            this.colPrice.Visible = !this.m_isSimpleShow && this.IsSalesAllowed;
            this.colIniorPrice.Visible = !this.m_isSimpleShow && this.IsIniorAllowed;
            this.lblCaption.Visible = !this.m_isSimpleShow;
            this.lblTotal.Visible = !this.m_isSimpleShow;
            this.lblCaption.Text = this.m_caption;
            this.lblTotal.Text = string.Empty;
            // Every row's prices are redrawn because the policy may just have changed.
            foreach (DataGridViewRow row in this.grid.Rows)
            {
                this.ShowRowPrice(row);
            }
            // Without loaded data only visibility and the cleared labels are updated.
            if (!this.m_isLoaded)
            {
                return;
            }

            // Export is reused to compute the totals, so the label always matches what would be
            // exported.
            ProductConfig config = (ProductConfig)this.Export(emGetRemarkPolicy.MemoRemark);
            List<string> parts = new List<string>();
            if (this.IsSalesAllowed)
            {
                parts.Add(this.T("标准价：", "Standard price: ") + config.SalesPrice.ToString("0.##"));
                if (this.m_items.Count > 0)
                {
                    parts.Add(this.T("配置价：", "Configured price: ") + config.ConfigSalesPrice.ToString("0.##"));
                }
            }
            if (this.IsIniorAllowed)
            {
                parts.Add(this.T("标准内部价：", "Standard internal price: ") + config.InnorPrice.ToString("0.##"));
                if (this.m_items.Count > 0)
                {
                    parts.Add(this.T("配置内部价：", "Configured internal price: ") + config.ConfigInnorPrice.ToString("0.##"));
                }
            }
            // Power is always shown, whatever the price policy.
            parts.Add(this.T("功率：", "Power: ") + config.TotalPower.ToString("0.##"));
            this.lblTotal.Text = string.Join(Environment.NewLine, parts.ToArray());
        }

        /// <summary>
        /// 显示物料清单
        /// </summary>
        private void ShowBOM()
        {
            // The window is modal and is disposed when it closes.
            using (Form form = new Form())
            {
                DataGridView view = new DataGridView();
                view.Dock = DockStyle.Fill;
                view.ReadOnly = true;
                view.AllowUserToAddRows = false;
                view.AllowUserToDeleteRows = false;
                view.RowHeadersVisible = false;
                view.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                view.DataSource = this.m_bom;
                form.Text = this.T("物料清单", "Bill of materials");
                form.StartPosition = FormStartPosition.CenterParent;
                form.Size = new Size(480, 320);
                form.Controls.Add(view);
                form.ShowDialog(this);
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// 选择后立即提交
        /// </summary>
        private void grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Committing on the dirty flag makes combo and check-box changes raise
            // CellValueChanged at once rather than when the cell is left.
            if (this.grid.IsCurrentCellDirty)
            {
                this.grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// 配置值改变时更新选择和价格
        /// </summary>
        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Values written during FillGrid, header rows and all columns other than the value
            // column are ignored.
            if (this.m_isFilling || e.RowIndex < 0 || e.ColumnIndex != 1)
            {
                return;
            }

            DataGridViewRow row = this.grid.Rows[e.RowIndex];
            object value = row.Cells[1].Value;
            if (row.Tag is PickItem)
            {
                PickItem item = (PickItem)row.Tag;
                // The pick is found by text, so the first option with matching text is chosen; a
                // cleared cell sets -1.
                item.Picked = value == null ? -1 : item.Options.FindIndex(o => o.Text == value.ToString());
            }
            else if (row.Tag is SpecialItem)
            {
                ((SpecialItem)row.Tag).Picked = value is bool && (bool)value;
            }
            // Any selection change makes the cached BOM out of date, so it is dropped and the
            // totals are recomputed.
            this.m_bom = null;
            this.ApplyLayout();
        }

        /// <summary>
        /// 忽略单元格显示错误
        /// </summary>
        private void grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Display errors, such as a cell value missing from the combo list, are swallowed
            // instead of raising a dialog.
            e.ThrowException = false;
        }
        #endregion

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCaption = new Label();
            this.lblTotal = new Label();
            this.grid = new DataGridView();
            this.colName = new DataGridViewTextBoxColumn();
            this.colValue = new DataGridViewTextBoxColumn();
            this.colPrice = new DataGridViewTextBoxColumn();
            this.colIniorPrice = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Dock = DockStyle.Top;
            this.lblCaption.Height = 22;
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblTotal
            // 
            this.lblTotal.Dock = DockStyle.Bottom;
            this.lblTotal.Height = 64;
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.TextAlign = ContentAlignment.TopLeft;
            // 
            // columns
            // 
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.FillWeight = 40;
            this.colValue.Name = "colValue";
            this.colValue.FillWeight = 60;
            this.colPrice.Name = "colPrice";
            this.colPrice.ReadOnly = true;
            this.colPrice.FillWeight = 25;
            this.colIniorPrice.Name = "colIniorPrice";
            this.colIniorPrice.ReadOnly = true;
            this.colIniorPrice.FillWeight = 25;
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.Columns.AddRange(new DataGridViewColumn[] { this.colName, this.colValue, this.colPrice, this.colIniorPrice });
            this.grid.Dock = DockStyle.Fill;
            this.grid.EditMode = DataGridViewEditMode.EditOnEnter;
            this.grid.Name = "grid";
            this.grid.RowHeadersVisible = false;
            this.grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.grid.CurrentCellDirtyStateChanged += new EventHandler(this.grid_CurrentCellDirtyStateChanged);
            this.grid.CellValueChanged += new DataGridViewCellEventHandler(this.grid_CellValueChanged);
            this.grid.DataError += new DataGridViewDataErrorEventHandler(this.grid_DataError);
            // 
            // DataPicker
            // 
            this.Controls.Add(this.grid);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.lblCaption);
            this.Name = "DataPicker";
            this.Size = new Size(199, 400);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
