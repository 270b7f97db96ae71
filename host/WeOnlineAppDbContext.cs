/*
 * Defines the EF Core context whose DbSet properties decide two things: the tables that
 * EnsureCreated builds at first start, and, through RegisterDbContext's reflection over those same
 * properties, which repositories the container can resolve.
 */
using Abp.Notifications;
using IwbZero.Authorization.Base.Permissions;
using IwbZero.Authorization.Base.Users;
using Microsoft.EntityFrameworkCore;
using WeOnlineApp.Authorization.Roles;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.Basic;
using WeOnlineApp.BaseInfo;
using WeOnlineApp.MultiTenancy;
using WeOnlineApp.Question;
using WeOnlineApp.TrainingCamp;

namespace WeOnlineApp.Host
{
    /// <summary>
    /// The back end's database: every entity of the core module and of the framework.
    /// </summary>
    public class WeOnlineAppDbContext : DbContext
    {
        /// <summary>
        /// The options come from the container, where the host module registers the SQLite options
        /// it builds; the context is registered as transient, and each unit of work keeps one
        /// instance of it.
        /// </summary>
        public WeOnlineAppDbContext(DbContextOptions<WeOnlineAppDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// Each DbSet property here becomes an IRepository&lt;TEntity, TKey&gt; registration, and
        /// also an IRepository&lt;TEntity&gt; registration when the entity's Id is an int. An
        /// entity type without a DbSet here gets neither a repository nor a table, and every entity
        /// type listed needs a public Id property, whose type picks the repository key.
        /// </summary>
        public DbSet<CampInfo> Camps { get; set; }
        public DbSet<CampPlayInfo> CampPlays { get; set; }
        public DbSet<CampPlayUserInfo> CampPlayUsers { get; set; }
        public DbSet<CampPlayLogInfo> CampPlayLogs { get; set; }
        public DbSet<CampPlayScoreInfo> CampPlayScores { get; set; }
        public DbSet<CampSceneMapInfo> CampSceneMaps { get; set; }
        public DbSet<QuestionInfo> Questions { get; set; }
        public DbSet<QuestionAnswerInfo> QuestionAnswers { get; set; }
        public DbSet<QuestionFavoriteInfo> QuestionFavorites { get; set; }
        public DbSet<SubjectCategoryInfo> SubjectCategories { get; set; }
        public DbSet<SysFunction> SysFunctions { get; set; }
        public DbSet<SysState> SysStates { get; set; }
        public DbSet<SysAttachFile> SysAttachFiles { get; set; }
        public DbSet<SysHelp> SysHelps { get; set; }
        /// <summary>
        /// Tenants, Users and Roles are the sets the host module's Seed fills on first start.
        /// </summary>
        public DbSet<Tenant> Tenants { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<UserRole> UserRoles { get; set; }
        public DbSet<UserLogin> UserLogins { get; set; }
        public DbSet<UserClaim> UserClaims { get; set; }
        public DbSet<UserLoginAttempt> UserLoginAttempts { get; set; }
        public DbSet<PermissionSetting> PermissionSettings { get; set; }
        public DbSet<NotificationInfo> Notifications { get; set; }
        public DbSet<UserNotificationInfo> UserNotifications { get; set; }
        public DbSet<NotificationSubscriptionInfo> NotificationSubscriptions { get; set; }
        public DbSet<TenantNotificationInfo> TenantNotifications { get; set; }
    }
}
