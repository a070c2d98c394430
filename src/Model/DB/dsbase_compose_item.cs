using CZStudio.CommonLibrary.DataBaseService;
using Newtonsoft.Json;

namespace ZenleVio.Model.DB
{
    /// <summary>
    /// 组合元素对象
    /// </summary>

    public class dsbase_compose_item : base_dbtable
    {
        /// <summary>
        /// Record for one element of a composition. Its handle is kept out of JSON, so a serialized
        /// item carries no handle and it must be set again after the item is loaded.
        /// </summary>
        public string compose_item_id { get; set; }

        /// <summary>
        /// 组合id
        /// </summary>
        public string compose_id { get; set; }

        /// <summary>
        /// 文件id
        /// </summary>
        public string drawing_id { get; set; }

        /// <summary>
        /// 图片名称
        /// </summary>
        public string img_name { get; set; }

        /// <summary>
        /// 比例 x
        /// </summary>
        public double scale_x { get; set; }

        /// <summary>
        /// 比例 y
        /// </summary>
        public double scale_y { get; set; }

        /// <summary>
        /// 比例 z
        /// </summary>
        public double scale_z { get; set; }
        /// <summary>
        /// offset x
        /// </summary>
        public double offset_x { get; set; }
        /// <summary>
        /// offset y
        /// </summary>
        public double offset_y { get; set; }
        /// <summary>
        /// offset z
        /// </summary>
        public double offset_z { get; set; }

        /// <summary>
        /// Unlike offset_x, offset_y and offset_z, this has no comment of its own, so use it only
        /// as the code that reads it does.
        /// </summary>
        public double offset_h { get; set; }
        /// <summary>
        /// 类型
        /// 1 图片
        /// 2 文字
        /// 3 块
        /// </summary>
        public string img_type { get; set; }
        /// <summary>
        /// 起点坐标 X
        /// </summary>
        public double startpos_x { get; set; }
        /// <summary>
        /// 起点坐标 Y
        /// </summary>
        public double startpos_y { get; set; }
        /// <summary>
        /// 起点坐标 Z
        /// </summary>
        public double startpos_z { get; set; }

        /// <summary>
        /// 终点坐标 X
        /// </summary>
        public double endpos_x { get; set; }
        /// <summary>
        /// 终点坐标 Y
        /// </summary>
        public double endpos_y { get; set; }
        /// <summary>
        /// 终点坐标 Z
        /// </summary>
        public double endpos_z { get; set; }

        /// <summary>
        /// 角度
        /// </summary>
        public double rotate { get; set; }

        /// <summary>
        /// 文字
        /// </summary>
        public string text_str { get; set; }

        /// <summary>
        /// 动态块Json
        /// </summary>
        public string dynamic_json { get; set; }

        /// <summary>
        ///  特性块 可显示属性 json
        /// </summary>
        public string dynamic_json_f { get; set; }
        /// <summary>
        ///  特性块 线型 json
        /// </summary>
        public string dynamic_json_l { get; set; }
        /// <summary>
        ///  特性块显示行数 json
        /// </summary>
        public string dynamic_json_r { get; set; }

        /// <summary>
        /// 特性块背景样式json
        /// </summary>
        public string dynamic_json_b { get; set; }

        /// <summary>
        /// 是否是关键块
        /// </summary>

        public string iskey { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        public int seq { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }


        /// <summary>
        /// 句柄
        /// </summary>

        [JsonIgnore]
        public string handle { get; set; }





    }
}
