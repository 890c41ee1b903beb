/*
 * Entity Framework 6 context that exposes one DbSet for each entity class in the models file, so
 * queries and saves for all of them go through one instance. Every constructor turns lazy loading
 * off. Navigation properties on fetched entities therefore stay unloaded until a query asks for
 * them with Include or an explicit load. The two constructors that take a connection also raise
 * the command timeout. OnModelCreating throws, so the model must come from mapping metadata named
 * by the connection string, not from Code First conventions.
 */
namespace Velvenor.ZenveVik.Management.DataAccess
{
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class ZenveVikEntities : DbContext
    {
        /// <summary>
        /// Takes a connection string or a name= reference. The model metadata must be reachable
        /// through it, since OnModelCreating refuses to build a model.
        /// </summary>
        public ZenveVikEntities(string connectionString)
            : base(connectionString)
        {
            // Without lazy loading, reading Device.DeviceState on a queried Device gives null
            // unless the query included it, so callers must load related data up front.
            this.Configuration.LazyLoadingEnabled = false;
            // The timeout is in seconds, so commands may run up to two minutes before they are
            // abandoned.
            this.Database.CommandTimeout = 120;
        }

        /// <summary>
        /// Passing false means the context does not own the connection. Disposing the context
        /// leaves the connection as it is, and the caller must close and dispose it.
        /// </summary>
        public ZenveVikEntities(DbConnection dbConnection) : base(dbConnection, false)
        {
            this.Configuration.LazyLoadingEnabled = false;
            this.Database.CommandTimeout = 120;
        }

        /// <summary>
        /// Reads the connection string named ZenveVikEntities from the configuration file; unlike the
        /// other constructors it keeps the default command timeout.
        /// </summary>
        public ZenveVikEntities()
            : base("name=ZenveVikEntities")
        {
            this.Configuration.LazyLoadingEnabled = false;
        }
    
        /// <summary>
        /// EF calls this only when it would build the model by Code First. Throwing here makes a
        /// connection string without model metadata fail on first use instead of quietly deriving a
        /// model from the classes.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Each set has the same name as its entity class, so in queries the set name and the type
        /// name read alike.
        /// </summary>
        public DbSet<EnumDeviceVariable> EnumDeviceVariable { get; set; }
        public DbSet<Revision> Revision { get; set; }
        public DbSet<WindowsUpdateState> WindowsUpdateState { get; set; }
        public DbSet<v_ProfileDeviceAccess> v_ProfileDeviceAccess { get; set; }
        public DbSet<v_ProfileDeviceTypeAccess> v_ProfileDeviceTypeAccess { get; set; }
        public DbSet<EnumDataType> EnumDataType { get; set; }
        public DbSet<EnumValue> EnumValue { get; set; }
        public DbSet<DeviceState> DeviceState { get; set; }
        public DbSet<DeviceVariableAssignment> DeviceVariableAssignment { get; set; }
        public DbSet<Setting> Setting { get; set; }
        public DbSet<SoftwareAssignmentState> SoftwareAssignmentState { get; set; }
        public DbSet<DeviceAction> DeviceAction { get; set; }
        public DbSet<DeviceActionOutput> DeviceActionOutput { get; set; }
        public DbSet<DeviceActionResult> DeviceActionResult { get; set; }
        public DbSet<Permission> Permission { get; set; }
        public DbSet<Role> Role { get; set; }
        public DbSet<Condition> Condition { get; set; }
        public DbSet<DeviceGroup> DeviceGroup { get; set; }
        public DbSet<v_ProfilePermission> v_ProfilePermission { get; set; }
        public DbSet<v_ProfileCondition> v_ProfileCondition { get; set; }
        public DbSet<StringDeviceVariable> StringDeviceVariable { get; set; }
        public DbSet<SoftwareCollectionType> SoftwareCollectionType { get; set; }
        public DbSet<v_ProfileSoftwareCollectionTypeAccess> v_ProfileSoftwareCollectionTypeAccess { get; set; }
        public DbSet<SoftwareCollectionCondition> SoftwareCollectionCondition { get; set; }
        public DbSet<SoftwareCollectionGroup> SoftwareCollectionGroup { get; set; }
        public DbSet<BoolDeviceVariable> BoolDeviceVariable { get; set; }
        public DbSet<RuntimeInfo> RuntimeInfo { get; set; }
        public DbSet<v_EnumValue> v_EnumValue { get; set; }
        public DbSet<Device> Device { get; set; }
        public DbSet<UserAction> UserAction { get; set; }
        public DbSet<StagingState> StagingState { get; set; }
        public DbSet<v_DeviceInfo> v_DeviceInfo { get; set; }
        public DbSet<Profile> Profile { get; set; }
        public DbSet<UserCondition> UserCondition { get; set; }
        public DbSet<UserGroup> UserGroup { get; set; }
        public DbSet<Job> Job { get; set; }
        public DbSet<JobArchive> JobArchive { get; set; }
        public DbSet<DeviceEvent> DeviceEvent { get; set; }
        public DbSet<DeviceType> DeviceType { get; set; }
        public DbSet<SoftwareDeploymentState> SoftwareDeploymentState { get; set; }
        public DbSet<DeviceVariable> DeviceVariable { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<UserDeviceRelation> UserDeviceRelation { get; set; }
        public DbSet<v_ProfileUserAccess> v_ProfileUserAccess { get; set; }
    }
}
