// Stand-in for Xamarin.Essentials' Platform, Permissions and exceptions, written from the app's callers.
using System;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Ties Essentials to the activity. Here every feature reaches the device through IDeviceHost, so
        /// there is nothing to keep.
        /// </summary>
        public static void Init(object activity, object bundle)
        {
        }

        /// <summary>
        /// Completes the permission requests Essentials made. It makes none here (Permissions has no
        /// request), so there are none to complete.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }

    /// <summary>The app names no permission of its own through Essentials.</summary>
    public static class Permissions
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
