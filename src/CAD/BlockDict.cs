/*
 * Pairs a block's object id with a dictionary id, reading dictionary values through the dictionary
 * id and XData through the block id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace ZenleVio.CAD
{
    public class BlockDict
    {
        public ObjectId objid;//块id
        public ObjectId dictid;//字典id

        //获取所有字典
        public Dictionary<string, string> XDictionary
        {
            get
            {
                if (dictid == null)
                {
                    return null;
                }
                return DictTools.GetXrecordForDictID(dictid);
            }
        }

        public string GetDictValue(string key)
        {
            string value = null;
            // A null or empty key returns null without any lookup, and XData reads pass false as
            // the helper's third argument.
            if (dictid != null)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    value = DictTools.GetXrecordByKey_value(dictid, key);
                }
            }
            return value;
        }

        public string GetXDataValue(string key)
        {
            return XDataTools.GetXDataValue(objid, key, false);
        }
    }
}
