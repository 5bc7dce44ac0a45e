// Stand-in for Plugin.Permissions: every permission asked for is granted, as when the user
// grants it on the phone.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new Permissions();

        class Permissions : IPermissions
        {
            /// <summary>
            /// Gives Granted for any permission without looking at the device, unlike
            /// Plugin.Permissions, which reports the status the platform holds.
            /// </summary>
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
                => Task.FromResult(permissions.Distinct().ToDictionary(x => x, x => PermissionStatus.Granted));

            /// <summary>There is no settings screen to open.</summary>
            public bool OpenAppSettings() => false;
        }
    }
}
