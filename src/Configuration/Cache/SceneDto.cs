/*
 * Extends SceneModel with attachments, guide entries and an end flag. Its description members hide
 * the base ones as read-only wrappers, and only _description carries JsonIgnore.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WeEngine.ModelInfo;

namespace WeOnlineApp.Configuration.Cache
{
    public class SceneDto : SceneModel
    {
        /// <summary>
        /// Attachment records for this scene.
        /// </summary>
        public List<CampAttachDto> Attaches { get; set; }

        /// <summary>
        /// 是否该事件已经结束
        /// </summary>
        public bool HasEnd { get; set; }

        public List<GuideModel> GuideInfos { get; set; }

        /// <summary>
        /// 屏蔽掉SceneModel的Description
        /// </summary>
        new public string Description => base.Description;

        /// <summary>
        /// 屏蔽掉SceneModel的_description
        /// </summary>
        [JsonIgnore]
        new public string _description => base._description;

    }
}
