using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// Base class of the plug-in parts that are given the host's log.
    /// </summary>
    public class DebugExProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DebugExProperty"/> class.
        /// </summary>
        /// <param name="log">The logger to use</param>
        public DebugExProperty(IDtpLog log)
        {
        }
    }
}
