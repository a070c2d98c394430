/*
 * Keeps, in each object's RefHandle extended data, a ';'-separated list of decimal handles of
 * related objects, and turns that list back into ObjectIds. Every read goes through GetRefHandles
 * and Split. Every write rebuilds the whole string and stores it with XDataTools.ModXData, so the
 * list is rewritten as a whole rather than edited in place.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using FSCommon;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 关联句柄工具：扩展数据"RefHandle"保存关联对象的句柄（十进制），以';'分隔
    /// </summary>
    public static class RefHandleTools
    {
        /// <summary>
        /// Used both as the registered application name and as the key of the stored list.
        /// </summary>
        private const string RefHandleKey = "RefHandle";

        /// <summary>
        /// 关联对象的ID（找不到的句柄跳过）；没有关联时为空列表
        /// </summary>
        /// <param name="isHaveSelf">列表中出现对象自身的句柄时是否保留</param>
        public static List<ObjectId> GetRefHandleIds(this ObjectId id, bool isHaveSelf)
        {
            List<ObjectId> ids = new List<ObjectId>();
            foreach (string handle in GetRefHandles(id))
            {
                ObjectId refId;
                // Handles are stored in decimal, so handle 0x1A is kept as "26" and parsed back
                // with long.Parse. Handles that the database no longer resolves are skipped.
                if (!id.Database.TryGetObjectId(new Handle(long.Parse(handle)), out refId))
                {
                    continue;
                }
                if (!isHaveSelf && refId == id)
                {
                    continue;
                }
                ids.Add(refId);
            }
            return ids;
        }

        /// <summary>
        /// 在id的关联句柄中加入refId（已有时不重复）
        /// </summary>
        public static void AddRefHandle(ObjectId id, ObjectId refId)
        {
            List<string> handles = GetRefHandles(id);
            // Decimal text of the handle, the same form that GetRefHandleIds parses. Duplicates
            // are detected by comparing this text.
            string handle = refId.Handle.Value.ToString();
            if (handles.Contains(handle))
            {
                return;
            }
            handles.Add(handle);
            XDataTools.ModXData(id, RefHandleKey, string.Join(";", handles));
        }

        /// <summary>
        /// 从id的关联句柄中去掉refId
        /// </summary>
        public static void RemoveRefHandle(ObjectId id, ObjectId refId)
        {
            List<string> handles = GetRefHandles(id);
            // Remove returns false when the handle is absent, and then nothing is written.
            if (handles.Remove(refId.Handle.Value.ToString()))
            {
                XDataTools.ModXData(id, RefHandleKey, string.Join(";", handles));
            }
        }

        /// <summary>
        /// 关联句柄串中，对象的绘图样式（扩展数据DrawingStyle）为style的句柄
        /// </summary>
        public static List<string> GetRefHandlesOfStyle(string refHandle, emEntityStyle style)
        {
            // Keeps the handles whose object's DrawingStyle text equals the enum member's name.
            return Split(refHandle).Where(h => style.ToString().Equals(XDataTools.GetXDataValue(BlockTools.GetObjectId(long.Parse(h)), "DrawingStyle"))).ToList();
        }

        /// <summary>
        /// 对象的关联句柄列表（可读删除的对象）
        /// </summary>
        private static List<string> GetRefHandles(ObjectId id)
        {
            return Split(XDataTools.GetXDataValue(id, RefHandleKey, true));
        }

        private static List<string> Split(string refHandle)
        {
            // Null gives an empty list. RemoveEmptyEntries drops the blank piece after a trailing
            // ';', so "26;27;" gives ["26","27"].
            return (refHandle ?? string.Empty).Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
