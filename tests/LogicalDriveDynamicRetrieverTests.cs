using System;
using System.Collections.Generic;
using System.IO;

using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins;
using Xunit;

namespace Torritix.TechHub.Tests
{
    /// <summary>
    /// GetAllDrives through the real helpers and the stand-in host. WINDOWS_HOST is process-wide,
    /// so these tests stay in one class, which xunit runs one test at a time.
    /// </summary>
    public class LogicalDriveDynamicRetrieverTests
    {
        /// <summary>
        /// xunit creates a new class instance for each test, so each test starts with an empty log
        /// and sees only its own entries.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();

        private List<LogicalDriveDynamicEx> GetAllDrives(string host)
        {
            // Every test overwrites the same file; WindowsHost reads it again at each call, so the
            // retriever sees only the current test's data.
            var path = Path.Combine(AppContext.BaseDirectory, "windows-host.json");
            File.WriteAllText(path, host);
            Environment.SetEnvironmentVariable("WINDOWS_HOST", path);
            return new LogicalDriveDynamicRetriever(new TextWriterLog(_log)).GetAllDrives();
        }

        [Fact]
        public void GetAllDrives_ListsEachNamedDriveOfTheHost()
        {
            // Taken before the call so that CollectionTime can be checked to lie between this and
            // a time read after the call.
            var before = DateTimeOffset.UtcNow;
            var drives = GetAllDrives("""
                {
                  "wmi": {
                    "Win32_LogicalDisk": [
                      { "Name": "C:", "FreeSpace": 10737418240 },
                      { "Name": "", "FreeSpace": 1048576 },
                      { "Name": "D:", "FreeSpace": 5242880 }
                    ],
                    "Win32_DiskDrive": [ { "Model": "Disk 0" } ]
                  },
                  "counters": { "LogicalDisk": { "C:": {
                    "% Idle Time": [ 0, 97.5 ], "Current Disk Queue Length": [ 3 ],
                    "Avg. Disk Queue Length": [ 0, 1.5 ], "Avg. Disk Read Queue Length": [ 0, 0.5 ],
                    "Avg. Disk Write Queue Length": [ 0, 1 ], "Disk Read Bytes/sec": [ 0, 4096 ],
                    "Disk Write Bytes/sec": [ 8192 ] } } }
                }
                """);

            // The host lists three disks but only two come back, because the disk with an empty
            // Name is skipped and logged.
            Assert.Equal(2, drives.Count);
            var c = drives[0];
            Assert.Equal("LogicalDrive_C", c.InstanceId);
            Assert.InRange(c.CollectionTime, before, DateTimeOffset.UtcNow);
            Assert.Equal("C:", c.Drive.Name);
            // FreeSpace is in bytes: 10737418240 / 1048576 = 10240 MB.
            Assert.Equal(10240ul, c.Drive.FreeSpaceInMB);
            // The samples are 0 then 97.5, and 97 is expected: the second sample, without its
            // fraction.
            Assert.Equal(97u, c.Drive.PercentIdleTime);
            Assert.Equal(3u, c.Drive.CurrentDiskQueueLength);
            Assert.Equal(1.5f, c.Drive.AvgDiskQueueLength);
            Assert.Equal(0.5f, c.Drive.AvgDiskReadQueueLength);
            Assert.Equal(1f, c.Drive.AvgDiskWriteQueueLength);
            Assert.Equal(4096f, c.Drive.DiskReadBytesPerSec);
            Assert.Equal(8192f, c.Drive.DiskWriteBytesPerSec);

            // A drive with no counter at all keeps only its name and free space.
            var d = drives[1];
            Assert.Equal("LogicalDrive_D", d.InstanceId);
            Assert.Equal("D:", d.Drive.Name);
            // 5242880 bytes is exactly 5 MB.
            Assert.Equal(5ul, d.Drive.FreeSpaceInMB);
            Assert.All(new object[] { d.Drive.PercentIdleTime, d.Drive.CurrentDiskQueueLength, d.Drive.AvgDiskQueueLength,
                d.Drive.AvgDiskReadQueueLength, d.Drive.AvgDiskWriteQueueLength, d.Drive.DiskReadBytesPerSec,
                d.Drive.DiskWriteBytesPerSec }, Assert.Null);
            Assert.Contains("the name of this drive is empty or null", _log.ToString());
            // D: has no entry under counters.LogicalDisk in the host file.
            Assert.Contains("LogicalDisk D: does not support Performance Counter", _log.ToString());
        }

        [Fact]
        public void GetAllDrives_AppliesTheCounterRules()
        {
            var drive = Assert.Single(GetAllDrives("""
                {
                  "wmi": {
                    "Win32_LogicalDisk": [ { "Name": "E:", "FreeSpace": 0 } ],
                    "Win32_DiskDrive": []
                  },
                  "counters": { "LogicalDisk": { "E:": {
                    "% Idle Time": [ 150 ], "Current Disk Queue Length": [ 0, 0, 7 ],
                    "Avg. Disk Queue Length": [ 2 ], "Avg. Disk Read Queue Length": [ 1 ],
                    "Disk Read Bytes/sec": [ 0, 0, 0, 0, 0, 2048 ], "Disk Write Bytes/sec": [ 0, 0, 512 ] } } }
                }
                """)).Drive;

            // Idle time is capped at 100.
            Assert.Equal(100u, drive.PercentIdleTime);
            // Without retries a zero is returned at once.
            Assert.Equal(0u, drive.CurrentDiskQueueLength);
            // One missing counter leaves only its field empty.
            Assert.Null(drive.AvgDiskWriteQueueLength);
            // E: lists no Avg. Disk Write Queue Length, so this entry is written for that field
            // alone.
            Assert.Contains("no LogicalDisk Performance Counter for AvgDiskWriteQueueLength", _log.ToString());
            Assert.Equal(2f, drive.AvgDiskQueueLength);
            // A zero read or write sample is sampled again, and once the retries run out one more.
            Assert.Equal(2048f, drive.DiskReadBytesPerSec);
            // With five leading zeros the retries end before 2048 is reached, which writes this
            // entry, and the extra sample then yields 2048.
            Assert.Contains("After retry several times. the result of NextValue is still zero on Disk Read Bytes/sec", _log.ToString());
            Assert.Equal(512f, drive.DiskWriteBytesPerSec);
            // Its two leading zeros are passed within the retries, so no such entry is written for
            // writes.
            Assert.DoesNotContain("still zero on Disk Write Bytes/sec", _log.ToString());
        }

        [Fact]
        public void GetAllDrives_ThrowsWhenAWmiQueryFails()
        {
            Assert.Throws<NotSupportedException>(() => GetAllDrives("""
                { "wmi": { "Win32_LogicalDisk": [ { "Name": "C:" } ] }, "counters": {} }
                """));
            // The entry names the class whose query failed.
            Assert.Contains("Unknown error during WMI query from Win32_DiskDrive", _log.ToString());
        }
    }
}
