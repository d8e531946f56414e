using System;
using System.Management;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers
{
    /// <summary>
    /// Runs SELECT * FROM a WMI class in a scope and holds its result.
    /// </summary>
    public class WmiHelper : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WmiHelper"/> class and runs the query.
        /// </summary>
        /// <param name="scope">The WMI scope, such as Root\CIMv2</param>
        /// <param name="className">The WMI class to query</param>
        public WmiHelper(string scope, string className)
        {
            using var searcher = new ManagementObjectSearcher(scope, $"SELECT * FROM {className}");
            try
            {
                Collection = searcher.Get();
                // WMI reports a bad query only once the result is enumerated.
                _ = Collection.Count;
            }
            catch (ManagementException)
            {
                Collection?.Dispose();
                Collection = null;
            }
        }

        /// <summary>
        /// The instances the query found, or null when it failed.
        /// </summary>
        public ManagementObjectCollection Collection { get; private set; }

        /// <summary>
        /// Releases the query's result.
        /// </summary>
        public void Dispose()
        {
            Collection?.Dispose();
        }
    }
}
