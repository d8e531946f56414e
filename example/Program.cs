/*
 * Builds a drive retriever whose log goes to the console and prints each drive it returns as one
 * line of name=value pairs, so log entries and drive lines share standard output.
 */
using System;

using Torritix.TechHub.Common;
using Torritix.TechHub.Plugins;

namespace Torritix.TechHub.Example
{
    /// <summary>
    /// Does the host's part: hands the retriever a console log and prints one line a drive.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            ILogicalDriveDynamicRetriever retriever = new LogicalDriveDynamicRetriever(new TextWriterLog(Console.Out));
            foreach (var drive in retriever.GetAllDrives())
            {
                var d = drive.Drive;
                // A counter that is missing leaves its field null, and interpolating a null
                // nullable value prints nothing, so such a field shows as nothing after its equals
                // sign.
                Console.WriteLine($"{drive.InstanceId} Name={d.Name} FreeSpaceInMB={d.FreeSpaceInMB} PercentIdleTime={d.PercentIdleTime} " +
                    $"CurrentDiskQueueLength={d.CurrentDiskQueueLength} AvgDiskQueueLength={d.AvgDiskQueueLength} " +
                    $"AvgDiskReadQueueLength={d.AvgDiskReadQueueLength} AvgDiskWriteQueueLength={d.AvgDiskWriteQueueLength} " +
                    $"DiskReadBytesPerSec={d.DiskReadBytesPerSec} DiskWriteBytesPerSec={d.DiskWriteBytesPerSec}");
            }
        }
    }
}
