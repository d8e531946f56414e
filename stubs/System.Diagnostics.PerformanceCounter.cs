// A stand-in for the Windows host's performance counters (System.Diagnostics.PerformanceCounter):
// it serves the samples that the host file named by WINDOWS_HOST lists under "counters", by
// category, instance and counter name.
using System;
using System.Linq;

using Stubs;

namespace System.Diagnostics
{
    /// <summary>
    /// One counter of one instance, returning the listed samples in turn, then the last again.
    /// </summary>
    public class PerformanceCounter
    {
        private readonly float[] _samples;
        private int _next;

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceCounter"/> class; a counter
        /// that the host file does not list for the instance does not exist.
        /// </summary>
        public PerformanceCounter(string categoryName, string counterName, string instanceName, bool readOnly)
        {
            if (!WindowsHost.TryGet("counters", out var samples, categoryName, instanceName, counterName))
            {
                throw new InvalidOperationException($"Counter \"{counterName}\" does not exist for instance \"{instanceName}\" of \"{categoryName}\".");
            }
            CounterName = counterName;
            _samples = samples.EnumerateArray().Select(s => s.GetSingle()).ToArray();
        }

        /// <summary>
        /// The counter's name.
        /// </summary>
        public string CounterName { get; }

        /// <summary>
        /// Returns the next sample.
        /// </summary>
        public float NextValue() => _samples[Math.Min(_next++, _samples.Length - 1)];
    }

    /// <summary>
    /// A counter category.
    /// </summary>
    public static class PerformanceCounterCategory
    {
        /// <summary>
        /// Whether the host file lists the instance under the category.
        /// </summary>
        public static bool InstanceExists(string instanceName, string categoryName) =>
            WindowsHost.TryGet("counters", out _, categoryName, instanceName);
    }
}
