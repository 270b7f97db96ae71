/*
 * Maps a scene to a camp in Train_CampSceneMaps, with an int key and creation audit fields; CampNo
 * is the foreign key behind CampInfo.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WeOnlineApp.Authorization.Users;

namespace WeOnlineApp.TrainingCamp
{
    /// <summary>
    /// 场景映射关系信息
    /// </summary>
    [Table("Train_CampSceneMaps")]
    public class CampSceneMapInfo : CreationAuditedEntity<int, User>
    {
        public string SceneNo { get; set; }
        public string SceneName { get; set; }
        /// <summary>
        /// AttachNos has no length attribute, so its column size comes from the ORM's default for
        /// strings.
        /// </summary>
        public string AttachNos { get; set; }
        [MaxLength(128)]
        public string CampNo { get; set; }
        [ForeignKey("CampNo")]
        public CampInfo CampInfo { get; set; }
    }
}
