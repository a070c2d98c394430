/*
 * Holds one command entry's settings as public get/set properties, with no logic of its own.
 */
using System.Xml.Serialization;
using CZStudio.CommonLibrary.GeneralLibrary;

namespace ZenleVio
{
    public class CmdCfg
    {
        public string no { get; set; }

        public string name { get; set; }

        public string group_no { get; set; }

        public string cmd { get; set; }

        public string size { get; set; }

        public bool newrow { get; set; }

        public string help { get; set; }

        public string imgpath { get; set; }

        /// <summary>
        /// 是否按钮式命令
        /// </summary>
        public bool IsBtn { get; set; }

        /// <summary>
        /// The constructor sets nothing, so string properties start as null and the bool properties
        /// start as false until they are assigned.
        /// </summary>
        public CmdCfg()
        {
        }
    }
}
