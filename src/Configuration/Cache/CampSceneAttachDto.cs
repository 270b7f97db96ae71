using System.Collections.Generic;

namespace WeOnlineApp.Configuration.Cache
{
    /// <summary>
    /// Pairs a scene with its camp. AttachNos holds the attachment numbers as a single string,
    /// while AttachInfos holds the loaded attachment records.
    /// </summary>
    public class CampSceneAttachDto
    {
        /// <summary>
        /// 阵法编号
        /// </summary>
        public string CampNo { get; set; }

        /// <summary>
        /// 阵法名称
        /// </summary>
        public string CampName { get; set; }

        /// <summary>
        /// 关键事件编号
        /// </summary>
        public string SceneNo { get; set; }

        /// <summary>
        /// 关键事件名称
        /// </summary>
        public string SceneName { get; set; }

        /// <summary>
        /// 文本阵图编号
        /// </summary>
        public string AttachNos { get; set; }

        /// <summary>
        /// 文本摘要列表内容
        /// </summary>
        public List<CampAttachDto> AttachInfos { get; set; }
    }
}
