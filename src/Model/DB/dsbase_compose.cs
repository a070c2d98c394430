using CZStudio.CommonLibrary.DataBaseService;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZenleVio.Model.DB
{
    /// <summary>
    /// Record for one composed drawing. It derives from base_dbtable, and its items list is kept
    /// out of its JSON, so a serialized composition carries no elements and they must be loaded or
    /// saved as separate dsbase_compose_item records.
    /// </summary>
    public class dsbase_compose : base_dbtable
    {
        /// <summary>
        /// Key that each dsbase_compose_item repeats in its own compose_id to point back to this
        /// composition; changing it leaves existing items pointing at the old value.
        /// </summary>
        public string compose_id { get; set; }

        /// <summary>
        /// 组合图纸分类
        /// </summary>
        public string compose_group_id { get; set; }

        /// <summary>
        /// 组合图纸名称
        /// </summary>

        public string compose_name { get; set; }

        /// <summary>
        /// 作图样式
        /// </summary>

        public string draw_style { get; set; }

        /// <summary>
        /// 辅助作图方式
        ///  mtext
        ///  xrefs
        ///  Tchname
        ///  
        /// </summary>

        public string assit_prop { get; set; }

        /// <summary>
        /// 基点坐标 x
        /// </summary>
        public double basepos_x { get; set; }
        /// <summary>
        /// 基点坐标 y
        /// </summary>
        public double basepos_y { get; set; }
        /// <summary>
        ///  基点坐标 z
        /// </summary>
        public double basepos_z { get; set; }

        /// <summary>
        /// 组合类型分类编码
        /// </summary>
        public string d_composetype_no { get; set; }
        /// <summary>
        /// 组合类型 
        /// </summary>
        public string d_composetype_name { get; set; }

        /// <summary>
        ///  状态
        /// </summary>
        public string status { get; set; }


        /// <summary>
        ///  组合元素列表
        /// </summary>
        [JsonIgnore]
        public List<dsbase_compose_item> items { get; set; }



    }

}
