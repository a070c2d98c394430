/*
 * Static helpers that create, look up and erase AutoCAD groups in the drawing's group dictionary
 * (BaseTools.CADDB.GroupDictionaryId), mostly inside a transaction supplied by the caller. The
 * groups an entity belongs to are found through its persistent reactors by the GetGroupFromID
 * extension, which GetGroupItem, DeleteEntityFromGroup and the list overload of DeleteGroup rely
 * on. AddGroup first detaches each entity from every group it already belongs to, erasing any
 * group left empty, before adding it to the new group. GetGroupFromID and both DeleteGroup
 * overloads open objects through ObjectId.GetObject, which uses the top transaction, so a
 * transaction must already be running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using AD = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadDoc = Autodesk.AutoCAD.ApplicationServices.Document;


namespace ZenleVio.CAD
{
    //群组
    public static class GroupTools
    {
        /// <summary>
        /// 判断组是否存在
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static bool IsGroupExists(Transaction trans, string groupName)
        {
            // Scans every dictionary entry and compares Group.Name with string.Equals, so the
            // match is case-sensitive, and the method returns on the first hit.
            DBDictionary dict = trans.GetObject(BaseTools.CADDB.GroupDictionaryId, OpenMode.ForRead) as DBDictionary;
            using (DbDictionaryEnumerator dictenum = dict.GetEnumerator())
            {
                while (dictenum.MoveNext())
                {
                    DBDictionaryEntry entry = dictenum.Current;
                    // The hard cast means any dictionary entry that is not a Group throws instead
                    // of being skipped.
                    Group gp = (Group)trans.GetObject(entry.Value, OpenMode.ForRead); //open the owner group
                    if (gp.Name.Equals(groupName))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 获取entity上添加的组的组名
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public static string GetGroupName(Transaction trans, ObjectId groupid)
        {
            // A hard cast of a non-Group object throws, so the empty-string result covers only a
            // null from GetObject.
            Group gp = (Group)trans.GetObject(groupid, OpenMode.ForRead); //open the owner group
            if (gp == null)
            {
                return string.Empty;
            }
            else
            {
                return gp.Name;
            }
        }
        ///获取有组属性的entity
        /// <summary>
        /// 获取和source图元有组属性的图元
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ObjectId[] GetGroupItem(Transaction trans, ObjectId source)
        {
            // Only groups whose name starts with "H_" count, and the first such group decides the
            // result. Example: source in groups "A" and "H_1", where "H_1" has 3 members, returns
            // those 3 ids. If no group matches, or the entity has none, the result is null.
            IEnumerable<ObjectId> groups = source.GetGroupFromID();
            if (groups != null && groups.Count() != 0)
            {
                using (IEnumerator<ObjectId> ier = groups.GetEnumerator())
                {
                    while (ier.MoveNext())
                    {
                        ObjectId gi = ier.Current;
                        Group gp = (Group)trans.GetObject(gi, OpenMode.ForRead); //open the owner group
                        if (gp == null)
                        {
                            continue;
                        }
                        else
                        {
                            if (!gp.Name.StartsWith("H_"))
                            {
                                continue;
                            }
                            // The returned members include source itself, because source belongs
                            // to this group.
                            ObjectId[] ids = gp.GetAllEntityIds();
                            bool hasIds = ids != null && ids.Length != 0;
                            if (hasIds)
                            {
                                return ids;
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 增加 组
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="groupName"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static bool AddGroup(Transaction trans, string groupName, List<ObjectId> ids)
        {
            // A null or empty list creates no group and reports false.
            if (ids == null || ids.Count == 0) return false;
            // groupName becomes the group's description, and the group is created selectable.
            Group pg = new Group(groupName, true);
            foreach (var id in ids)
            {
                // Removing the id from its earlier groups first means the entity leaves all of its
                // earlier groups. Any group emptied by this removal is erased.
                DeleteEntityFromGroup(trans, id);
                pg.Append(id);
            }
            DBDictionary dictionary = trans.GetObject(BaseTools.CADDB.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
            pg.Selectable = true;
            // The group is stored in the dictionary under its description, which is groupName.
            // SetAt replaces any existing entry that has the same key.
            dictionary.SetAt(pg.Description, pg);
            // The new group must be registered with the transaction so that it is committed or
            // disposed with it.
            trans.AddNewlyCreatedDBObject(pg, true);
            return true;
        }

        /// <summary>
        /// 試塊/模型組 刪除相關線
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="id"></param>
        public static bool DeleteEntityFromGroup(Transaction trans, ObjectId id)
        {
            // Returns false only when the entity has no group reactors. If it is in any group, it
            // returns true after processing them all.
            IEnumerable<ObjectId> groups = id.GetGroupFromID();
            if (groups == null || groups.Count() == 0)
            {
                return false;
            }
            using (IEnumerator<ObjectId> ier = groups.GetEnumerator())
            {
                while (ier.MoveNext())
                {
                    ObjectId gi = ier.Current;
                    Group gp = (Group)trans.GetObject(gi, OpenMode.ForWrite);
                    gp.Remove(id);
                    // A group survives with its remaining members. For example, a two-member group
                    // that loses one still has one member and is kept.
                    if (gp.GetAllEntityIds().Count() == 0)
                    {
                        gp.Erase();
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// id合組
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IEnumerable<ObjectId> GetGroupFromID(this ObjectId id)
        {
            // Persistent reactors can be objects other than groups, so the query keeps only Group
            // reactors. It opens reactors with openErased true, so erased groups are still
            // returned. The query is lazy: each enumeration, including Count(), opens the reactors
            // again.
            DBObject obj = id.GetObject(OpenMode.ForRead);
            ObjectIdCollection objs = obj.GetPersistentReactorIds();
            // Returns null rather than an empty sequence, which is why every caller checks for
            // null.
            if (objs == null || objs.Count == 0) return null;
            return from ObjectId reactorId in objs
                   let reactor = reactorId.GetObject(OpenMode.ForRead, true)
                   where reactor is Group
                   select reactorId;
        }
        /// <summary>
        /// 刪除所有組
        /// </summary>
        /// <param name="trans"></param>
        public static void DeleteAllGroup(Transaction trans)
        {
            DBDictionary dictionary = null;
            dictionary = trans.GetObject(BaseTools.CADDB.GroupDictionaryId,
                                          OpenMode.ForRead) as DBDictionary;
            // Every entry is cast to Group and erased, so the dictionary holds no live groups
            // afterwards.
            foreach (DBDictionaryEntry entry in dictionary)
            {
                Group group = (Group)trans.GetObject(entry.Value, OpenMode.ForWrite);
                group.Erase();
            }
        }

        /// <summary>
        /// 刪除試塊/模型組
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="groupName">廠區+類型</param>
        public static void DeleteGroup(Transaction trans, string groupName, bool isOnlyBreak = true)
        {
            // Only groups whose name contains groupName and that also meet the part-group test
            // below are affected.
            DBDictionary dictionary = (DBDictionary)BaseTools.CADDB.GroupDictionaryId.GetObject(
                                      OpenMode.ForRead);
            foreach (DBDictionaryEntry entry in dictionary)
            {
                Group group = (Group)trans.GetObject(entry.Value, OpenMode.ForRead);
                // Groups whose name contains "PART-", or unnamed groups with exactly two members,
                // count as part groups; only those whose name holds groupName are deleted.
                if (group.Name.Contains(groupName) && (group.Name.Contains("PART-") || (group.IsAnonymous && group.NumEntities == 2)))
                {
                    //是否要进行打断
                    if (!isOnlyBreak)
                    {
                        // When isOnlyBreak is false, the member entities are erased too. Otherwise
                        // only the group is removed, and its members stay in the drawing as
                        // ungrouped entities.
                        ObjectId[] ids = group.GetAllEntityIds();
                        foreach (ObjectId id in ids)
                        {
                            Entity entity = (Entity)id.GetObject(OpenMode.ForWrite);
                            entity.Erase();
                            entity.Dispose();
                        }
                    }
                    // The group was opened for read, so it must be upgraded to write before it is
                    // erased, then downgraded.
                    group.UpgradeOpen();
                    group.Erase(true);
                    group.DowngradeOpen();
                }
            }
        }

        /// <summary>
        /// 刪除试块线要素组
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="ids"></param>
        public static void DeleteGroup(Transaction trans, List<ObjectId> ids)
        {
            DBDictionary dictionary = (DBDictionary)BaseTools.CADDB.GroupDictionaryId.GetObject(OpenMode.ForRead);
            Group g = null;
            foreach (var id in ids)
            {
                IEnumerable<ObjectId> groups = id.GetGroupFromID();
                if (groups != null && groups.Count() > 0)
                {
                    // Only the first group of each id is erased. If two ids share a group, the
                    // second still finds it, because erased reactors are returned; the IsErased
                    // check stops that group from being erased twice.
                    g = (Group)trans.GetObject(groups.First(), OpenMode.ForWrite, true);
                    if (!g.IsErased)
                        g.Erase();
                }
            }
        }
    }
}
