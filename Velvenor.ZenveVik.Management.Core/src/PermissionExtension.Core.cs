using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Extension methods for Permissions.
  /// </summary>
  internal static class PermissionExtension
  {
    /// <summary>
    /// Converts <paramref name="permissionEntity"/> to permission.
    /// </summary>
    /// <param name="permissionEntity">A permission entity.</param>
    /// <returns>A permission.</returns>
    public static Permission ToPermission(this DataAccess.Permission permissionEntity)
    {
      // The stored Type number is cast directly to PermissionType; a number with no matching
      // member is kept as is without error.
      return new Permission
      {
        ID = permissionEntity.ID,
        Name = permissionEntity.Name,
        Description = permissionEntity.Description,
        Type = (PermissionType)permissionEntity.Type
      };
    }
  }
}
