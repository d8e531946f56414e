using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;

using Torritix.Client.Framework.Common;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Identifies the logical drives that are supported in the OS.
    /// </summary>
    public interface ILogicalDriveDynamicRetriever
    {
        /// <summary>
        /// Returns a list of each logical drive's Drive Name along with its physical drive type
        /// </summary>
        List<LogicalDriveDynamicEx> GetAllDrives();
    }
    /// <summary>
    /// Identifies the logical drives that are supported in the OS.
    /// </summary>
    public interface ILogicalDriveStaticRetriever
    {
        /// <summary>
        /// Returns a list of each logical drive's Drive Name along with its physical drive type
        /// </summary>
        List<LogicalDriveStaticEx> GetAllDrives();
    }
    /// <summary>
    /// Helpers for LogicalDrives
    /// </summary>
    public class LogicalDriveDynamicRetriever : DebugExProperty, ILogicalDriveDynamicRetriever
    {
        private const ulong OneMegaByte = (1024ul * 1024);

        private const string LogicalDiskName = "Win32_LogicalDisk";
        private const string DiskDriveName = "Win32_DiskDrive";

        private readonly IDtpLog _log;
        /// <summary>
        /// Initializes a new instance of the <see cref="LogicalDriveDynamicRetriever"/> class.
        /// </summary>
        /// <param name="log">The logger to use</param>
        public LogicalDriveDynamicRetriever(IDtpLog log)
            : base(log)
        {
            _log = log;
        }

        private void UpdatePerformanceData(LogicalDriveDynamicInfo drive)
        {
            try
            {
                // Refresh performance counters
                var perfCounterfields = new Dictionary<string, string>()
                {
                    {nameof(LogicalDriveDynamicInfo.PercentIdleTime), "% Idle Time"},
                    {nameof(LogicalDriveDynamicInfo.CurrentDiskQueueLength), "Current Disk Queue Length"},
                    {nameof(LogicalDriveDynamicInfo.AvgDiskQueueLength), "Avg. Disk Queue Length"},
                    {nameof(LogicalDriveDynamicInfo.AvgDiskReadQueueLength), "Avg. Disk Read Queue Length"},
                    {nameof(LogicalDriveDynamicInfo.AvgDiskWriteQueueLength), "Avg. Disk Write Queue Length"},
                    {nameof(LogicalDriveDynamicInfo.DiskReadBytesPerSec), "Disk Read Bytes/sec"},
                    {nameof(LogicalDriveDynamicInfo.DiskWriteBytesPerSec), "Disk Write Bytes/sec"},
                };

                Dictionary<string, PerformanceCounter> perfCounters = new Dictionary<string, PerformanceCounter>();
                bool bAllFail = true;
                foreach (var perfCounter in perfCounterfields)
                {
                    // A null counter means that counter could not be obtained for this drive
                    // instance. It is tracked per field, so one missing counter skips only that
                    // field.
                    perfCounters[perfCounter.Key] = PerformanceCounterHelper.GetCounter("LogicalDisk", perfCounter.Value, drive.Name);
                    if (perfCounters[perfCounter.Key] != null)
                    {
                        bAllFail = false;
                    }
                }

                // If no counter at all exists for the drive, it is logged and left with only its
                // name and free space rather than counted as a failure.
                if (bAllFail)
                {
                    _log.Error("Failure during the collection of Logical Drives.").Debug($"{nameof(UpdatePerformanceData)}: LogicalDisk {drive.Name} does not support Performance Counter");
                    return;
                }

                // update data from perf counter
                foreach (var perfCounter in perfCounterfields)
                {
                    var pc = perfCounters[perfCounter.Key];
                    if (pc == null)
                    {
                        _log.Error("Failure during the collection of Logical Drives.").Debug($"{nameof(UpdatePerformanceData)}: no LogicalDisk Performance Counter for {perfCounter.Key}!");
                        continue;
                    }

                    // The keys come from the field dictionary above. The default case is reached
                    // only if a field is added there without a matching case here.
                    switch (perfCounter.Key)
                    {
                        case nameof(LogicalDriveDynamicInfo.PercentIdleTime):
                            // The uint cast drops the fraction before the value is capped at 100.
                            drive.PercentIdleTime = (uint)Next(pc);
                            //The PercentIdleTime PerfCounter can be greater than 100.0% because it is a cumulative counter. 
                            //We only want to return Idle Time between 0% - 100%.
                            drive.PercentIdleTime = drive.PercentIdleTime > 100 ? 100 : drive.PercentIdleTime;
                            break;
                        case nameof(LogicalDriveDynamicInfo.CurrentDiskQueueLength):
                            drive.CurrentDiskQueueLength = (uint)Next(pc);
                            break;
                        case nameof(LogicalDriveDynamicInfo.AvgDiskQueueLength):
                            drive.AvgDiskQueueLength = Next(pc);
                            break;
                        case nameof(LogicalDriveDynamicInfo.AvgDiskReadQueueLength):
                            drive.AvgDiskReadQueueLength = Next(pc);
                            break;
                        case nameof(LogicalDriveDynamicInfo.AvgDiskWriteQueueLength):
                            drive.AvgDiskWriteQueueLength = Next(pc);
                            break;
                        case nameof(LogicalDriveDynamicInfo.DiskReadBytesPerSec):
                            // Read and write throughput retry up to three times, because a zero
                            // here may only mean the counter has not settled.
                            drive.DiskReadBytesPerSec = Next(pc, retryCount: 3); // 0 may be correct value
                            break;
                        case nameof(LogicalDriveDynamicInfo.DiskWriteBytesPerSec):
                            drive.DiskWriteBytesPerSec = Next(pc, retryCount: 3);
                            break;
                        default:
                            _log.Error("Failure during the collection of Logical Drives.").Debug($"{nameof(UpdatePerformanceData)}: Miss the \"{perfCounter.Key}\" case to obtain the value");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Logical Drives.").Debug($"{nameof(UpdatePerformanceData)}: Failed to retrieve LogicalDisk category from {nameof(PerformanceCounter)}, exception: {ex}");
            }
        }

        /// <summary>
        /// Returns null on a missing name or any exception, which the caller skips. The management
        /// object dictionary is passed in but not read here.
        /// </summary>
        private LogicalDriveDynamicEx CreateLogicalDriveDynamicEx(ManagementObject m, Dictionary<string, List<ManagementObject>> managementObjects)
        {
            try
            {
                var driveName = m.GetValueOrDefault("Name", (string)null);
                if (string.IsNullOrEmpty(driveName))
                {
                    _log.Error("Failure during the collection of Logical Drives.").Debug("Somehow the name of this drive is empty or null, cannot proceed.");
                    return null;
                }

                var drive = new LogicalDriveDynamicEx
                {
                    InstanceId = $"LogicalDrive_{driveName[0..^1]}", // Drop the back slash
                    CollectionTime = DateTimeOffset.UtcNow,
                    Drive = new LogicalDriveDynamicInfo
                    {
                        Name = driveName,
                        FreeSpaceInMB = m.GetValueOrDefault("FreeSpace", 0ul) / OneMegaByte,
                    }
                };

                UpdatePerformanceData(drive.Drive);

                return drive;
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Logical Drives.").Debug($"{nameof(CreateLogicalDriveDynamicEx)}: An exception occurred while creating {nameof(LogicalDriveDynamicEx)} : {ex}");

                return null;
            }
        }

        /// <summary>
        /// Returns a list of each logical drive's Drive Name along with its physical drive type
        /// </summary>
        public List<LogicalDriveDynamicEx> GetAllDrives()
        {
            var helpers = new Dictionary<string, WmiHelper>();
            var managementObjects = new Dictionary<string, List<ManagementObject>>();
            helpers[LogicalDiskName] = new WmiHelper(@"Root\CIMv2", LogicalDiskName);
            try
            {
                // The disk drive helper is disposed by its using declaration. The logical disk
                // helper is disposed in the finally block.
                using var diskDriveHelper = helpers[DiskDriveName] = new WmiHelper(@"Root\CIMv2", DiskDriveName);
                var drives = new List<LogicalDriveDynamicEx>();
                foreach (var helper in helpers)
                {
                    // A null result from either query aborts the whole collection, instead of
                    // skipping only the affected drive.
                    managementObjects[helper.Key] = helpers[helper.Key]?.Collection?.OfType<ManagementObject>()?.ToList();
                    if (managementObjects[helper.Key] == null)
                    {
                        _log.Error("Failure during the collection of Logical Drives.").Debug($"Unknown error during WMI query from {helper.Key}");
                        throw new NotSupportedException($"Unknown error during WMI query from {helper.Key}");
                    }
                }

                // Only Win32_LogicalDisk objects become results. A drive that fails is logged and
                // skipped, so the list can be shorter than the drive count, or empty.
                foreach (ManagementObject obj in managementObjects[LogicalDiskName])
                {
                    var drive = CreateLogicalDriveDynamicEx(obj, managementObjects);
                    if (drive == null)
                    {
                        _log.Error("Failure during the collection of Logical Drives.").Trace($"{nameof(GetAllDrives)}: Fail to get this drive info, skip to next.");
                        continue;
                    }
                    drives.Add(drive);
                }
                return drives;
            }
            finally
            {
                //We release the resources.
                helpers[LogicalDiskName]?.Dispose();
            }
        }

        /// <summary>
        /// Returns the next sample of the counter. With retryCount N, it takes one sample, then up to N+1
        /// paced samples and then one unpaced sample. Callers run this once per counter per drive, so
        /// each drive costs at least one second per counter.
        /// </summary>
        private float Next(PerformanceCounter pc, int retryCount = 0)
        {
            var retriesRequested = retryCount > 0;
            pc.NextValue(); // A computed counter returns zero on its first sample; this starts the interval.
            do
            {
                // Each call waits one second before sampling, so a counter with retryCount 3 can
                // take up to four seconds. NextValue compares against the previous sample, and the
                // pause gives it an interval to measure.
                Thread.Sleep(TimeSpan.FromSeconds(1)); // this is required from MSDN documentation
                var val = pc.NextValue();
                // A zero is returned at once when no retries were requested. Otherwise a zero is
                // treated as possibly not yet settled and sampled again, since zero can also be a
                // true reading.
                if (!retriesRequested || val != 0)
                {
                    return val;
                }

                _log.Warning($"{nameof(UpdatePerformanceData)}: the result of NextValue is zero on {pc.CounterName}!");
                retryCount--;

            } while (retryCount >= 0);

            _log.Warning($"{nameof(UpdatePerformanceData)}: After retry several times. the result of NextValue is still zero on {pc.CounterName}!");
            // Once retries run out, one more sample is returned without a pause, even if it is
            // still zero.
            return pc.NextValue();
        }
    }
}
