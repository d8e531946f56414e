namespace Torritix.TechHub.Sdk.Common.Utilities.Logging
{
    /// <summary>
    /// The log that the host hands a plug-in. Each call returns the log, so calls can be chained.
    /// </summary>
    public interface IDtpLog
    {
        /// <summary>
        /// Writes an error entry.
        /// </summary>
        IDtpLog Error(string message);

        /// <summary>
        /// Writes a warning entry.
        /// </summary>
        IDtpLog Warning(string message);

        /// <summary>
        /// Writes a debug entry.
        /// </summary>
        IDtpLog Debug(string message);

        /// <summary>
        /// Writes a trace entry.
        /// </summary>
        IDtpLog Trace(string message);
    }
}
