using System.IO;

using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Common
{
    /// <summary>
    /// Writes each log entry with its level to a <see cref="TextWriter"/>.
    /// </summary>
    public class TextWriterLog : IDtpLog
    {
        private readonly TextWriter _writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextWriterLog"/> class.
        /// </summary>
        /// <param name="writer">Where the entries are written</param>
        public TextWriterLog(TextWriter writer)
        {
            _writer = writer;
        }

        /// <inheritdoc/>
        public IDtpLog Error(string message) => Write("Error", message);

        /// <inheritdoc/>
        public IDtpLog Warning(string message) => Write("Warning", message);

        /// <inheritdoc/>
        public IDtpLog Debug(string message) => Write("Debug", message);

        /// <inheritdoc/>
        public IDtpLog Trace(string message) => Write("Trace", message);

        private IDtpLog Write(string level, string message)
        {
            _writer.WriteLine($"{level}: {message}");
            return this;
        }
    }
}
