/*
 * Holds one drawing record's columns as public properties and saves them remotely. SaveDatabase
 * turns the instance into a string dictionary through the base class, serializes that to JSON, and
 * posts it to the save address held on AppInstance. The method returns the post's boolean result.
 */
using FSCommon;
using System.Collections.Generic;

namespace ZenleVio.Model.DB
{
    /// <summary>
    /// The properties are named after the record's columns, in upper case, and give the dictionary
    /// its contents when the record is saved.
    /// </summary>
    public class base_drawing : base_dbtable
    {
        /// <summary>
        ///  保存数据
        /// </summary>
        public bool SaveDatabase(emDBHandle dbHandle)
        {
            // The conversion is done by the base class, so how each property becomes a key and
            // value is decided there.
            Dictionary<string, string> modelDict = base_dbtable.Model2Dict(this);
            // The serializer's result is cast to string, so the posted body is the JSON text of
            // this dictionary.
            string post_data = (string)CZStudio.CommonLibrary.GeneralLibrary.Serializer.JsonHelper.SerializeNotNull(modelDict);
            // Success is whatever PostSaveData reports for this body sent to
            // AppInstance.SaveImgUrl.
            bool resultSave = PostSaveData(AppInstance.SaveImgUrl, post_data);
            return resultSave;
        }
        //DRAWING_ID
        public string DRAWING_ID { get; set; }

        //CATALOG_ID
        public string CATALOG_ID { get; set; }

        //DRAWING_VERSION
        public string DRAWING_VERSION { get; set; }

        //ISCURVER
        //类型(0:最新;1:非最新)
        public string ISCURVER { get; set; }

        //FILE_CONTENT	存储文件内容local
        public string FILE_CONTENT { get; set; }

        //DRAW_STYLE
        public string DRAW_STYLE { get; set; }

        //DRAW_TYPE
        public string DRAW_TYPE { get; set; }

        //IMG_NAME
        public string IMG_NAME { get; set; }

        //GROUP_NAME
        public string GROUP_NAME { get; set; }

        //TITLE
        public string TITLE { get; set; }

        //ISNEEDCODE
        public string ISNEEDCODE { get; set; }

        //CODE_POLICY
        public string CODE_POLICY { get; set; }

        //ORDER_PRIORITY
        public double ORDER_PRIORITY { get; set; }

        //CODE_POS
        public string CODE_POS { get; set; }
        //OFFSET_HEIGHT
        public double OFFSET_HEIGHT { get; set; }

        /// <summary>
        /// Unlike the string columns, this double defaults to 0 when unset rather than null.
        /// </summary>
        public double POS_OFFSET { get; set; }

        //ROTATE
        public double ROTATE { get; set; }

        //SCALE_X
        public double SCALE_X { get; set; }

        //SCALE_Y
        public double SCALE_Y { get; set; }

        //ISINVERTEDEMBED
        public string ISINVERTEDEMBED { get; set; }

        //ISFLOORHEIGTH
        public string ISFLOORHEIGTH { get; set; }

        //DISTANCE_DYNAMIC
        public string DISTANCE_DYNAMIC { get; set; }

        //ISCOPYVIRTICAL
        public string ISCOPYVIRTICAL { get; set; }

        //DY_WIDTH
        public string DY_WIDTH { get; set; }

        //DY_HEIGHT
        public string DY_HEIGHT { get; set; }

        //DY_LENGTH
        public string DY_LENGTH { get; set; }

        //DY_OFFSET
        public string DY_OFFSET { get; set; }

        /// <summary>
        /// Flag columns like this one are strings rather than bool, so they carry whatever text the
        /// caller sets.
        /// </summary>
        public string ISNOTDYNAMIC { get; set; }
    }
}
