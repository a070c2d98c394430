/*
 * Wraps command-line prompts on the active AutoCAD editor (BaseTools.ActiveEditor) for choosing a
 * keyword, picking objects or a point, and typing text. The keyword menus number their entries
 * from "0" in the order the source collection is enumerated, so the typed digit matches each
 * entry's position. The keyword and point helpers return the raw prompt result, and the caller
 * checks its status. SelectObjects, SelectObjectList and InputString turn a cancelled or failed
 * prompt into null. SelectObjectList reuses SelectObjects and only changes the collection type.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Text;

namespace ZenleVio.CAD
{
    public static class PromptTools
    {
        /// <summary>
        /// 显示线形选择
        /// </summary>
        /// <returns></returns>
        public static PromptResult SelectLineType()
        {
            //显示选择
            PromptKeywordOptions pko = new PromptKeywordOptions($"请选择线形：");
            // Each keyword's local and global name is its index as text, and the display adds the
            // line type name, e.g. the second configured line type shows as "Name (1)" and is
            // chosen by typing 1.
            int _Index = 0;
            foreach (var item in ConfigHelper.Config.Settings.LineTypes)
            {
                pko.Keywords.Add(_Index.ToString(), _Index.ToString(), $"{item.Name} ({_Index.ToString()})");
                _Index++;
            }
            pko.Keywords.Default = "0";
            return BaseTools.ActiveEditor.GetKeywords(pko);
        }

        public static PromptResult CustomWordsSelect(string title, Dictionary<string, string> values, string defaultValue)
        {
            PromptKeywordOptions pko = new PromptKeywordOptions(title);
            int _Index = 0;
            foreach (KeyValuePair<string, string> item in values)
            {
                // Local name is the index, global name is the dictionary value and display text is
                // the key, so for {"Yes": "Y"} typing 0 gives the result "Y".
                pko.Keywords.Add(_Index.ToString(), item.Value, item.Key);
                _Index++;
            }
            pko.Keywords.Default = defaultValue;
            return BaseTools.ActiveEditor.GetKeywords(pko);
        }

        public static PromptSelectionResult CustomSelSelect(string title, Dictionary<string, string> values, string defaultValue)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = title;
            
            int _Index = 0;
            foreach (KeyValuePair<string, string> item in values)
            {
                // Keywords here are offered alongside object picking. A typed keyword reaches only
                // KeywordInput, which ends the prompt with an exception whose message is the
                // keyword's global name, so the caller catches it to learn the choice.
                pso.Keywords.Add(_Index.ToString(), item.Value, item.Key);
                _Index++;
            }
            pso.Keywords.Default = defaultValue;
            pso.KeywordInput += (s, e) => { throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.OK, e.Input); };
            return BaseTools.ActiveEditor.GetSelection(pso);
        }

        /// <summary>
        /// 提示选择点
        /// </summary>
        /// <param name="msg">提示信息</param>
        /// <returns></returns>
        public static PromptPointResult SelectPoint(string msg)
        {
            // The leading newline starts the prompt on a fresh command line.
            PromptPointOptions pto = new PromptPointOptions("\n" + msg);
            PromptPointResult ppr = BaseTools.ActiveEditor.GetPoint(pto);
            return ppr;
        }

        /// <summary>
        /// 提示用户选择对象
        /// </summary>
        /// <param name="msg">提示信息</param>
        /// <returns></returns>
        public static ObjectIdCollection SelectObjects(string msg)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = msg;
            // Value is null when the selection is cancelled or fails, which becomes a null return.
            SelectionSet ss = BaseTools.ActiveEditor.GetSelection(pso).Value;
            if (ss == null)
            {
                return null;
            }
            ObjectIdCollection _Ids = new ObjectIdCollection(ss.GetObjectIds());
            return _Ids;
        }

        public static List<ObjectId> SelectObjectList(string msg)
        {
            ObjectIdCollection _Ids = SelectObjects(msg);
            // Both a cancelled prompt and an empty selection give null rather than an empty list,
            // so callers need only a null check.
            if (_Ids == null || _Ids.Count == 0) return null;
            ObjectId[] _Objs = new ObjectId[_Ids.Count];
            _Ids.CopyTo(_Objs, 0);
            List<ObjectId> _List = new List<ObjectId>();
            _List.AddRange(_Objs);
            return _List;
        }

        /// <summary>
        /// 提示输入字符串
        /// </summary>
        /// <param name="msg">提示信息</param>
        /// <returns></returns>
        public static string InputString(string msg)
        {
            PromptStringOptions pso = new PromptStringOptions("\n" + msg);
            PromptResult pr = BaseTools.ActiveEditor.GetString(pso);
            // Any status but OK, such as a cancel, gives null, which keeps it apart from text the
            // user typed.
            bool _Ok = pr.Status == PromptStatus.OK;
            if (_Ok)
            {
                return pr.StringResult;
            }
            return null;
        }
    }
}
