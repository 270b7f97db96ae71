/*
 * Tracks a node path as strings plus a change flag.
 */
using System.Collections.Generic;

namespace WeOnlineApp.Configuration.Cache
{
    /// <summary>
    /// 用于记录一事件的节点路径
    /// </summary>
    public class ScenePathDto
    {
        public ScenePathDto()
        {
            // Starting with an empty list lets callers add nodes without a null check.
            PathList = new List<string>();
        }

        public bool hasChange { get; set; }

        /// <summary>
        /// 记录事件相对最顶级父节点的路径节点NodeID，用于判断事件是否转移父节点  根NODEID/一级分组NodeID/二级分组NodeID/主节点NodeID
        /// </summary>
        public List<string> PathList { get; set; }
    }
}
