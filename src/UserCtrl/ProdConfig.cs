/*
 * A WinForms user control that hosts a DataPicker for configuring a product, and raises
 * OnConfigComplete with the exported ProductConfig when OK is clicked. LoadConfig or
 * LoadSpecialConfig stores the EntityAttr that ExportConfig later reads, so one of them has to run
 * before OK is pressed. LoadConfig finds a cost template item in the local database by subjects
 * number and sets price visibility from authorization checks. It then loads earlier configuration
 * and stored prices into the picker. LoadSpecialConfig loads special remarks, and LoadBasePrice
 * computes a base price that leaves out the stored special rows; CalcPrice adds the current
 * special rows back on export.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using FSConfig.Config;
using FSCommon;
using CZStudio.CommonLibrary.GeneralLibrary.Net;
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using ZenleVio.Model;

namespace ZenleVio.UserCtrl
{
	/// <summary>
	/// Handler signature for OnConfigComplete; it receives the configuration built by ExportConfig,
	/// which can be null when the picker exports nothing.
	/// </summary>
	public delegate void ConfigComplete(ProductConfig config);
	public class ProdConfig : UserControl
	{
		/// <summary>
		/// Added to Controls in InitializeComponent and docked to fill the control.
		/// </summary>
		DataPicker picker = new DataPicker();
		ProductConfig prodConfig;
		private EntityAttr m_EntityAttr;
		/// <summary>
		/// Base totals from LoadBasePrice, with the prices of the stored special rows already taken
		/// out; CalcPrice starts from these values.
		/// </summary>
		private double m_totalPrice, m_totalInitPrice, power;
		/// <summary>
		/// Set from the stored internal total before any deduction, and decides whether CalcPrice
		/// sums internal prices.
		/// </summary>
		private bool m_hasInitPrice;
		public event ConfigComplete OnConfigComplete;
		private IContainer components = null;
		private ToolStrip toolStrip1;
		private ToolStripButton btnOK;
		private ToolStripButton btnReset;
		public ProdConfig()
		{
            InitializeComponent();
            InitPicker();

            this.m_EntityAttr = null;
            this.power = this.m_totalPrice = this.m_totalInitPrice = 0d;
            this.OnConfigComplete = null;
        }
        #region 事件处理
        /// <summary>
        /// The export runs even when no handler is subscribed.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.ExportConfig();
            if (this.OnConfigComplete != null)
            {
                this.OnConfigComplete(this.prodConfig);
            }
        }
        private void btnReset_Click(object sender, EventArgs e)
        {
            this.picker.RestoreDefaultValue();
        }
        private void InitPicker()
        {
            this.picker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picker.Font = new Font("宋体", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.picker.IsSimpleShow = false;
            this.picker.Name = "dataPicker1";
            // Stays at the default policy until LoadConfig passes a policy worked out from the
            // price authorizations.
            this.picker.PriceShowPolicy = default(FSConfig.Config.emPriceShowPolicy);
        }
        #endregion

        #region 功能函数
        public void Clear()
        {
            this.picker.ClearControl();
        }
        /// <summary>
        /// When IsNeedConfig is true, the BOM is built first and the picker's prices are kept as
        /// they are. Otherwise the export is repriced by CalcPrice, unless it came back null.
        /// </summary>
        private void ExportConfig()
        {
            if (this.m_EntityAttr.IsNeedConfig)
            {
                this.picker.MakeBOM(false);
                this.prodConfig = (FSConfig.Config.ProductConfig)this.picker.Export(FSConfig.Config.emGetRemarkPolicy.MemoRemark);
                return;
            }
            this.prodConfig = (FSConfig.Config.ProductConfig)this.picker.Export(FSConfig.Config.emGetRemarkPolicy.MemoRemark);
            if (this.prodConfig == null)
            {
                return;
            }
            this.CalcPrice();
        }
        public void LoadConfig(EntityAttr attr)
        {
            string str, templateItemId, productId;
            FSConfig.Config.ProductConfig data;
            FSConfig.Config.emPriceShowPolicy policy;
            bool isAuthPrice, isEmpty, isFail;
            string sql;
            System.Data.DataSet ds;
            FSConfig.Config.PriceConfig priceConfig;

            this.m_EntityAttr = attr;
            str = string.Empty;
            productId = attr.ProductID;
            policy = default(FSConfig.Config.emPriceShowPolicy);
            isAuthPrice = false;
            // When offline, the policy stays at its default and isAuthPrice stays false.
            if (NetUtil.IsConnectInternet())
            {
                // With both authorizations the flags are combined (Sales | Inior); with only one,
                // that one is used; with neither, the default remains.
                if (FSCommon.Utilities.IsIniorPriceAuth() && FSCommon.Utilities.IsSalePriceAuth())
                {
                    policy = FSConfig.Config.emPriceShowPolicy.Sales | FSConfig.Config.emPriceShowPolicy.Inior;
                }
                else if (FSCommon.Utilities.IsSalePriceAuth())
                {
                    policy = FSConfig.Config.emPriceShowPolicy.Sales;
                }
                else if (FSCommon.Utilities.IsIniorPriceAuth())
                {
                    policy = FSConfig.Config.emPriceShowPolicy.Inior;
                }
                // Only the internal price authorization is passed to the picker as isAuthPrice.
                isAuthPrice = FSCommon.Utilities.IsIniorPriceAuth();
            }

            if (string.IsNullOrEmpty(attr.SubjectsNo))
            {
                throw new Exception(FSCommon.Internationalize.GetResourceString("ERR_NOTSUBJECTSNO"));
            }
            sql = "SELECT * FROM COBASE_COST_TEMPLATE_ITEM WHERE 1 = 1 {0} ORDER BY SUBJECTS_NO ASC";
            // Single quotes are doubled so the value stays inside the SQL literal, for example A'1
            // becomes 'A''1'.
            sql = string.Format(sql, " AND SUBJECTS_NO = '" + attr.SubjectsNo.Replace("'", "''") + "' ");
            ds = FSCommon.AppInstance.localdb.Execute(sql);
            isEmpty = ds == null || FSCommon.AppInstance.localdb.dbobj.DataSetIsEmpty(ds, true);
            if (isEmpty)
            {
                throw new Exception(FSCommon.Internationalize.GetResourceString("ERR_NOTGETDATA"));
            }
            // The first matching row supplies the template item id.
            templateItemId = ds.Tables[0].Rows[0]["COST_TEMPLATE_ITEM_ID"].ToString();
            ds.Dispose();

            // The string passed by ref is not read here. A failed init returns without loading any
            // data into the picker.
            isFail = !this.picker.InitControl(FSCommon.AppInstance.localdb, templateItemId, productId, policy, FSConfig.Config.emGetDataType.ID, true, isAuthPrice, ref str, false, false, null, FSCommon.AppInstance.IsEnglish);
            if (isFail)
            {
                return;
            }

            // With empty ConfigData a new ProductConfig is used, so the picker is still loaded and
            // can take the stored prices below.
            if (!string.IsNullOrEmpty(attr.ConfigData))
            {
                data = (FSConfig.Config.ProductConfig)JsonHelper.DeSerialize(attr.ConfigData, typeof(FSConfig.Config.ProductConfig));
            }
            else
            {
                data = new FSConfig.Config.ProductConfig();
            }
            // Stored price information overrides the power and price fields, including those that
            // came from the deserialized data.
            if (attr.ConfigInfo != null && (attr.ConfigInfo.Length > 0))
            {
                priceConfig = PriceConfig.ToObject(attr.ConfigInfo);
                if (priceConfig != null)
                {
                    data.TotalPower = attr.Power;
                    data.SalesPrice = priceConfig.StandardPrice;
                    data.InnorPrice = priceConfig.StandardIniorPrice;
                    data.ConfigSalesPrice = priceConfig.ConfigPrice;
                    data.ConfigInnorPrice = priceConfig.ConfigIniorPrice;
                }
            }
            this.picker.LoadConfig(data);
        }
        public void LoadSpecialConfig(EntityAttr attr)
        {
            FSConfig.Config.ProductConfig data;
            string configData;

            this.m_EntityAttr = attr;
            this.picker.InitSpecialRemark(attr.ProductID, attr.MaterialNo);
            data = null;
            configData = attr.ConfigData;
            if (!string.IsNullOrEmpty(configData))
            {
                data = (FSConfig.Config.ProductConfig)JsonHelper.DeSerialize(configData, typeof(FSConfig.Config.ProductConfig));
                this.picker.LoadConfig(data);
            }
            // Runs even when there is no ConfigData; it returns early by itself when ConfigInfo is
            // empty.
            this.LoadBasePrice();
        }
        private void LoadBasePrice()
        {
            double totalPrice, totalInitPrice;
            PriceConfig priceConfig;
            ProductConfig prodPrice;
            bool hasSpecial;

            // On this early return the price fields keep their earlier values, which are zero on a
            // fresh control.
            if (string.IsNullOrEmpty(this.m_EntityAttr.ConfigInfo))
            {
                return;
            }
            priceConfig = PriceConfig.ToObject(this.m_EntityAttr.ConfigInfo);
            if (priceConfig != null)
            {
                this.m_totalPrice = priceConfig.StandardPrice;
                this.m_totalInitPrice = priceConfig.StandardIniorPrice;
                this.power = this.m_EntityAttr.Power;
            }

            this.m_hasInitPrice = this.m_totalInitPrice > 0;
            prodPrice = null;
            if (!string.IsNullOrEmpty(this.m_EntityAttr.ConfigData))
            {
                prodPrice = ProductConfig.ToObject(this.m_EntityAttr.ConfigData);
            }
            // Without stored special rows, the base prices are just the stored standard prices.
            hasSpecial = prodPrice != null && prodPrice.SpecialConfig != null && prodPrice.SpecialConfig.Rows.Count > 0;
            if (!hasSpecial)
            {
                return;
            }

            // Example: a StandardPrice of 1000 with stored special rows of 150 and 50 gives a base
            // of 800. If the rows exported later total 120, CalcPrice produces 920.
            totalPrice = 0;
            totalInitPrice = 0;
            foreach (DataRow row in prodPrice.SpecialConfig.Rows)
            {
                // DBNull counts as 0. Other values are parsed with double.Parse in the current
                // culture.
                totalPrice += row["PRICE"] == DBNull.Value ? 0 : double.Parse(row["PRICE"].ToString());
                // Internal prices are deducted only when the stored internal total is above zero.
                if (this.m_totalInitPrice > 0)
                {
                    totalInitPrice += row["INIOR_PRICE"] == DBNull.Value ? 0 : double.Parse(row["INIOR_PRICE"].ToString());
                }
            }
            this.m_totalPrice -= totalPrice;
            this.m_totalInitPrice -= totalInitPrice;
        }
        private void CalcPrice()
        {
            // Without special rows, the export gets the base totals unchanged.
            bool setMoney = ((this.prodConfig != null) && (this.prodConfig.SpecialConfig != null) && (this.prodConfig.SpecialConfig.Rows.Count > 0));
            if (!setMoney)
            {
                this.prodConfig.SalesPrice = m_totalPrice;
                this.prodConfig.InnorPrice = m_totalInitPrice;
                return;
            }

            double initPrice, price;
            price = m_totalPrice;
            initPrice = m_totalInitPrice;
            foreach (DataRow row in this.prodConfig.SpecialConfig.Rows)
            {
                price += row["PRICE"] == DBNull.Value ? 0 : double.Parse(row["PRICE"].ToString());
                // Internal prices are added only when the stored internal total was above zero,
                // which matches the deduction rule in LoadBasePrice.
                if (this.m_hasInitPrice)
                {
                    initPrice += row["INIOR_PRICE"] == DBNull.Value ? 0 : double.Parse(row["INIOR_PRICE"].ToString());
                }
            }

            this.prodConfig.SalesPrice = price;
            this.prodConfig.InnorPrice = initPrice;
        }
        #endregion

        /// <summary>
        /// Disposes the designer component container, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a toolbar with the OK and Reset buttons. The picker is added before the toolbar,
        /// so the fill-docked picker takes the space that the toolbar leaves.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProdConfig));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnOK = new System.Windows.Forms.ToolStripButton();
            this.btnReset = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOK,
            this.btnReset});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(199, 31);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnOK
            // 
            this.btnOK.Image = global::ZenleVio.Properties.Resources.确认;
            this.btnOK.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(60, 28);
            this.btnOK.Text = "确认";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnReset
            // 
            this.btnReset.Image = global::ZenleVio.Properties.Resources.重置;
            this.btnReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(60, 28);
            this.btnReset.Text = "重置";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // ProdConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.picker);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ProdConfig";
            this.Size = new System.Drawing.Size(199, 425);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
