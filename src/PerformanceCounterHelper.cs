using System;
using System.Diagnostics;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers
{
    /// <summary>
    /// Helpers for Windows performance counters.
    /// </summary>
    public static class PerformanceCounterHelper
    {
        /// <summary>
        /// Returns a read-only counter for the instance, or null when that counter cannot be had
        /// for it.
        /// </summary>
        public static PerformanceCounter GetCounter(string categoryName, string counterName, string instanceName)
        {
            try
            {
                if (!PerformanceCounterCategory.InstanceExists(instanceName, categoryName))
                {
                    return null;
                }
                return new PerformanceCounter(categoryName, counterName, instanceName, true);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
