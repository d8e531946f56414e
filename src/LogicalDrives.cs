using System;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// One logical drive's dynamic data, as collected at one time.
    /// </summary>
    public class LogicalDriveDynamicEx
    {
        /// <summary>
        /// The id of the drive instance, from its name.
        /// </summary>
        public string InstanceId { get; set; }

        /// <summary>
        /// When the data was collected.
        /// </summary>
        public DateTimeOffset CollectionTime { get; set; }

        /// <summary>
        /// The drive's data.
        /// </summary>
        public LogicalDriveDynamicInfo Drive { get; set; }
    }

    /// <summary>
    /// A logical drive's name, free space and performance counters. A field whose counter is
    /// missing stays null.
    /// </summary>
    public class LogicalDriveDynamicInfo
    {
        /// <summary>
        /// The drive's name, such as C:.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The free space in MB.
        /// </summary>
        public ulong FreeSpaceInMB { get; set; }

        /// <summary>
        /// % Idle Time, between 0 and 100.
        /// </summary>
        public uint? PercentIdleTime { get; set; }

        /// <summary>
        /// Current Disk Queue Length.
        /// </summary>
        public uint? CurrentDiskQueueLength { get; set; }

        /// <summary>
        /// Avg. Disk Queue Length.
        /// </summary>
        public float? AvgDiskQueueLength { get; set; }

        /// <summary>
        /// Avg. Disk Read Queue Length.
        /// </summary>
        public float? AvgDiskReadQueueLength { get; set; }

        /// <summary>
        /// Avg. Disk Write Queue Length.
        /// </summary>
        public float? AvgDiskWriteQueueLength { get; set; }

        /// <summary>
        /// Disk Read Bytes/sec.
        /// </summary>
        public float? DiskReadBytesPerSec { get; set; }

        /// <summary>
        /// Disk Write Bytes/sec.
        /// </summary>
        public float? DiskWriteBytesPerSec { get; set; }
    }

    /// <summary>
    /// A logical drive's static data.
    /// </summary>
    public class LogicalDriveStaticEx
    {
    }
}
