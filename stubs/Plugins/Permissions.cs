// Stand-in for the Plugin.Permissions package (not served by any registry): the location
// permission is what the phone's user chose, LocationStatus (granted unless a test sets it).
// Like the real plug-in it declares its own PermissionStatus beside Xamarin.Essentials' one.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location }

    public enum PermissionStatus { Denied, Granted }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static Permissions Current { get; } = new Permissions();
    }

    public class Permissions
    {
        /// <summary>The user's answer to the location permission; a refusal stays refused when asked again.</summary>
        public PermissionStatus LocationStatus { get; set; } = PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(LocationStatus);

        /// <summary>Android asks for the rationale once the user has refused.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(LocationStatus == PermissionStatus.Denied);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
                result[p] = LocationStatus;
            return Task.FromResult(result);
        }
    }
}
