using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 实体列表（拖动预览用）
    /// </summary>
    public class EntityList : List<Entity>
    {
        /// <summary>
        /// The list copies the array's elements, so later changes to the array do not show here.
        /// </summary>
        public EntityList(Entity[] entities) : base(entities)
        {
        }
    }
}
