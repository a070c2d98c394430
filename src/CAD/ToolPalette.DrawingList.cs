/*
 * Fills the palette's image list view with drawing entries read from the local database: one
 * method lists the recent-drawing history, the other builds a filtered query from the selected
 * draw type, draw style, search box and catalog. Both turn each row's DRAW_STYLE text into an
 * emEntityStyle value, which picks the item's image index and is appended to the label, and both
 * store DRAWING_ID in the item's Tag.
 */
using System;
using System.Data;
using System.Windows.Forms;
using FSCommon;
using FSCommon.DB;

namespace ZenleVio.CAD
{


	/// <summary>
	/// 工具选项板
	/// </summary>
	public partial class ToolPalette : PaletteBase
	{
		private void LoadRecentDrawings()
		{
			// Clearing first means an empty or failed query leaves the list empty.
			lvImage.Items.Clear();

			ListViewItem item = null;
			string styleName = string.Empty;
			string name = string.Empty;
			emEntityStyle entityStyle = emEntityStyle.Block;
			string sql = SqlHelper.con_getdrawing_his;
			sql = string.Format(sql, new object[0]);

			DataSet ds = FSCommon.AppInstance.localdb.ExecuteQuery(sql);

			if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
			{
				return;
			}

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (dr["DRAW_STYLE"] != DBNull.Value)
				{
					styleName = dr["DRAW_STYLE"].ToString();
				}
				else
				{
					// A null style becomes "无", which Enum.Parse must accept as a member name; any
					// text that is not a member name or number throws.
					styleName = "无";
				}
				entityStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), styleName);
				// Enum.Parse also accepts numeric text, so this turns a stored number back into
				// the member name used in the label.
				styleName = Enum.GetName(typeof(emEntityStyle), entityStyle);
				if (dr["IMG_NAME"] != DBNull.Value)
				{
					name = dr["IMG_NAME"].ToString() + "_" + styleName;
				}
				else
				{
					// Unlike SearchFiles, a missing IMG_NAME gives a bare "无" with no style
					// suffix.
					name = "无";
				}

				item = new ListViewItem(name, (int)entityStyle);
				lvImage.Items.Add(item);
				item.Tag = dr["DRAWING_ID"].ToString();

			}
		}

		private void SearchFiles()
		{
			lvImage.Items.Clear();

			// Both the type and style selections, and their Tags, are required before any query
			// runs.
			if (selectedDrawTypeItem == null || selectedDrawTypeItem.Tag == null || selectedDrawStyleItem == null || selectedDrawStyleItem.Tag == null)
			{
				return;
			}

			bool hasSearchText = tbKey.Text.Length > 0;
			// Full-width and ASCII spaces become % wildcards, so "wall door" matches "wall…door"
			// inside the LIKE patterns.
			string searchText = tbKey.Text.Replace("　", "%").Replace(" ", "%");
			string catalogId = string.Empty;
			string parentCatalogNo = string.Empty;

			// The catalog filter applies only when the search box is empty and the catalog item is
			// checked.
			if (!hasSearchText && selectedCatalogItem != null && selectedCatalogItem.Checked)
			{
				catalogId = selectedCatalogItem.Tag.ToString();
				parentCatalogNo = DataBufferUtilities.GetCatalogNo(catalogId);
				if (parentCatalogNo == null)
				{
					parentCatalogNo = string.Empty;
				}
			}

			string drawType = selectedDrawTypeItem.Tag.ToString();
			string drawStyle = selectedDrawStyleItem.Tag.ToString();

			// With no type, no search text and no catalog, nothing is queried.
			if (drawType == "None" && searchText.Length == 0 && string.IsNullOrEmpty(catalogId))
			{
				return;
			}

			string condition = string.Empty;
			// The enum's default member name means "any", so no clause is added.
			if (drawType != default(emEntityType).ToString())
			{
				condition = condition + " AND DRAW_TYPE = '" + EscapeSql(drawType) + "'";
			}
			if (drawStyle != default(emEntityStyle).ToString())
			{
				condition = condition + " AND DRAW_STYLE = '" + EscapeSql(drawStyle) + "'";
			}
			if (tbKey.Text.Length > 0)
			{
				string text = EscapeSql(searchText);
				condition = condition + " AND (b.ZH_CN LIKE '%" + text + "%' OR a.IMG_NAME LIKE '%" + text + "%' OR a.GROUP_NAME LIKE '%" + text + "%' OR a.TITLE LIKE '%" + text + "%')";
			}
			if (!string.IsNullOrEmpty(catalogId))
			{
				// Matches drawings filed directly in the catalog or under a catalog whose parent
				// number equals the selected catalog's number.
				condition = condition + " AND (a.CATALOG_ID = '" + EscapeSql(catalogId) + "' OR b.PARENT_CATALOG_NO = '" + EscapeSql(parentCatalogNo) + "')";
			}

			// Each clause starts with AND, so the condition chains after the join inside {0}.
			string sql = "SELECT DRAWING_ID, DRAWING_VERSION, IMG_NAME, DRAW_STYLE, DRAW_TYPE, CODE_PREFIX, D_SEARCHPOLICY_NO, D_SEARCHPOLICY_NAME, ISINVERTEDEMBED, ISFLOORHEIGTH, DISTANCE_DYNAMIC, ISCOPYVIRTICAL, ISNOTDYNAMIC, TITLE from BASE_DRAWING a, BASE_CATALOG b WHERE a.CATALOG_ID = b.CATALOG_ID {0} AND ISCURVER = 'Y' AND a.STATUS = '0' ORDER BY TITLE ASC, IMG_NAME ASC";
			sql = string.Format(sql, condition);

			DataSet ds = FSCommon.AppInstance.localdb.ExecuteQuery(sql);

			if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
			{
				return;
			}

			ListViewItem item = null;
			string style = string.Empty;
			string name = string.Empty;
			emEntityStyle entityStyle = default(emEntityStyle);
			string[] parts = null;

			// BeginUpdate suppresses repainting while the rows are added.
			lvImage.BeginUpdate();
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (dr["DRAW_STYLE"] != DBNull.Value)
				{
					style = dr["DRAW_STYLE"].ToString();
				}
				else
				{
					style = "无";
				}
				entityStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), style);
				style = Enum.GetName(typeof(emEntityStyle), entityStyle);

				if (dr["TITLE"] != DBNull.Value && dr["TITLE"].ToString().Length > 0)
				{
					name = dr["TITLE"].ToString();
				}
				else
				{
					if (dr["IMG_NAME"] != DBNull.Value)
					{
						name = dr["IMG_NAME"].ToString();
					}
					else
					{
						name = "无";
					}
					// Names with more than two parts lose the first segment, e.g. "A_B_C" becomes
					// "B_C". Names with two or fewer parts are kept whole.
					parts = name.Split(new char[] { '_' });
					if (parts != null && parts.Length > 2)
					{
						name = string.Empty;
						for (int i = 1; i < parts.Length; i++)
						{
							name = name + parts[i] + "_";
						}
						if (name.EndsWith("_"))
						{
							name = name.Substring(0, name.Length - 1);
						}
					}
				}
				// The style name is appended, e.g. a label of "B_C" gets "_" plus the style's
				// member name.
				name = name + "_" + style;

				item = new ListViewItem(name, (int)entityStyle);
				item.Tag = dr["DRAWING_ID"].ToString();
				lvImage.Items.Add(item);
			}
			lvImage.EndUpdate();
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside its quoted literal, e.g. "it's" becomes
		/// "it''s". Null is returned unchanged.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? value : value.Replace("'", "''");
		}
	}
}
