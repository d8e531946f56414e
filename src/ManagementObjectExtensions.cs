using System.Management;

namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions
{
    /// <summary>
    /// Extensions for WMI objects.
    /// </summary>
    public static class ManagementObjectExtensions
    {
        /// <summary>
        /// Returns the property's value as T, or <paramref name="defaultValue"/> when the property
        /// is null or not there.
        /// </summary>
        public static T GetValueOrDefault<T>(this ManagementBaseObject obj, string propertyName, T defaultValue)
        {
            try
            {
                var value = obj[propertyName];
                return value == null ? defaultValue : (T)value;
            }
            catch (ManagementException)
            {
                return defaultValue;
            }
        }
    }
}
