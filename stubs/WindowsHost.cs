// A stand-in for the Windows host: it reads the WMI instances and performance counter samples
// that the JSON file named by WINDOWS_HOST lists. Compiled in place of the real packages where
// the OS is not Windows.
using System;
using System.IO;
using System.Text.Json;

namespace Stubs
{
    /// <summary>
    /// The host file named by the WINDOWS_HOST environment variable, read at each call.
    /// </summary>
    internal static class WindowsHost
    {
        /// <summary>
        /// Returns the section under "wmi" or "counters" that the names lead to, if it is listed.
        /// </summary>
        public static bool TryGet(string section, out JsonElement element, params string[] names)
        {
            var path = Environment.GetEnvironmentVariable("WINDOWS_HOST");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new FileNotFoundException($"WINDOWS_HOST must name the Windows host's JSON file; it is \"{path}\".");
            }

            using var document = JsonDocument.Parse(File.ReadAllText(path));
            var found = document.RootElement.TryGetProperty(section, out element);
            foreach (var name in names)
            {
                found = found && element.TryGetProperty(name, out element);
            }
            element = found ? element.Clone() : default;
            return found;
        }
    }
}
