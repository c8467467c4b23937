/*
 * Checks the data-collection helpers that turn machine and printer facts into flat string records
 * tagged with a schema name, and checks the INI-file and registry readers as well. Where a value
 * cannot be found, the tests expect the text unknown rather than null or an empty string. This
 * covers a missing key, an empty value, a deleted file and an absent registry path. The tests that
 * depend on the current culture set it and restore it in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using IXVEVO.PdsmqOldManaged.Extra.Collection;
using IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt;
using Xunit;

namespace IXVEVO.Pdsmq.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void SystemInfo_RecordHasSchemaAndThisMachinesValues()
        {
            // The current culture belongs to the thread, so it is saved here and put back in
            // finally even when an assertion fails.
            var saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                var info = PcSysInfo.GetPcSysInfo();

                Assert.Equal("sys_info_base/1.0.0", info["schema"]);
                Assert.Equal(Environment.OSVersion.Platform.ToString(), info["sys_info_osplatform"]);
                Assert.Equal(Environment.ProcessorCount.ToString(), info["sys_info_processorcount"]);
                Assert.Equal(TimeZoneInfo.Local.Id, info["sys_info_timezone"]);
                // The invariant culture has no name: reported as unknown, not as an empty value.
                Assert.Equal("unknown", info["sys_info_locale"]);
                // Every value in the record must be non-empty, which also covers the keys not
                // checked one by one above.
                Assert.All(info.Values, value => Assert.False(string.IsNullOrEmpty(value)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void PrintQueues_EmptyNotThrownWhereWmiIsMissing()
        {
            // Under Mono, WMI throws; DeviceManager's own catch turns that into an empty list.
            Assert.Empty(new DeviceManager().GetInstalledPrinters());
            // Both the installed-printer list and the print-queue records are expected to be empty
            // on a machine without WMI.
            Assert.Empty(PcSysPrintQueueInfo.GetPcSysPrintQueueInfo());
        }

        [Fact]
        public void PrintQueue_RecordTakesDeviceValuesAsSchemaStrings()
        {
            // Enum values are written as lowercase strings. A Device property left unset still
            // yields an entry: the queue-reachable field is never assigned here and comes out as
            // unknown.
            var record = PcSysPrintQueueInfo.ToPcSysPrintQueueInfo(new Device
            {
                Biid = "b", ModelName = "IXVEVO LaserJet", Manufacturer = "IXVEVO", DriverVersion = "unknown",
                ConnectionType = ConnectionType.Network, PortMonitor = Port.Wsd, DefaultPrinter = Status.True, Online = Status.False,
            });

            Assert.Equal("sys_printer_queueinfo/1.0.0", record["schema"]);
            Assert.Equal("b", record["dev_biid"]);
            Assert.Equal("IXVEVO LaserJet", record["sys_printer_queue_modelname"]);
            Assert.Equal("network", record["sys_printer_queue_connectiontype"]);
            Assert.Equal("wsd", record["sys_printer_queue_portmonitor"]);
            Assert.Equal("true", record["sys_printer_queue_defaultprinter"]);
            Assert.Equal("false", record["sys_printer_queue_online"]);
            Assert.Equal("unknown", record["sys_printer_queue_queuereachable"]);
        }

        /// <summary>
        /// Only the first matching suffix is cut. PCL Class Driver and PS Class Driver are removed
        /// whole. A name ending in MFP PCL 6 keeps MFP. A name with no listed suffix comes back
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("IXVEVO LaserJet PCL Class Driver", "IXVEVO LaserJet")]
        [InlineData("IXVEVO LaserJet PS Class Driver", "IXVEVO LaserJet")]
        [InlineData("IXVEVO Officejet Class Driver", "IXVEVO Officejet")]
        [InlineData("IXVEVO LaserJet M4555 MFP PCL 6", "IXVEVO LaserJet M4555 MFP")]
        [InlineData("IXVEVO Universal Printing PS", "IXVEVO Universal Printing PS")]
        public void GenericModelName_CutsTheFirstMatchingSuffix(string driverName, string expected)
        {
            // GetGenericModelName is private and static, so the test reaches it through reflection
            // with NonPublic and Static binding flags.
            var method = typeof(DeviceManager).GetMethod("GetGenericModelName", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(expected, method.Invoke(null, new object[] { driverName }));
        }

        [Fact]
        public void IniFile_GuidReadFromItsSectionOnly()
        {
            // GetTempFileName creates an empty file on disk, which is then overwritten with the
            // INI lines.
            var file = Path.GetTempFileName();
            try
            {
                // A GUID key appears in three sections, so only the DeviceInfo value can satisfy
                // the lookup. That line's key is lowercase and padded with spaces, so the reader
                // must ignore case and trim both the key and the value.
                File.WriteAllLines(file, new[]
                {
                    "[Network]", "GUID=not-this-one",
                    "[DeviceInfo]", "Model=IXVEVO LaserJet", " guid = urn:uuid:1b4e28ba-2fa1-11d2-883f-0016d3cca427 ",
                    "[Empty]", "GUID=",
                });

                Assert.Equal("urn:uuid:1b4e28ba-2fa1-11d2-883f-0016d3cca427", Utils.GetValueFromIniFile(file, "DeviceInfo", "GUID"));
                Assert.Equal("unknown", Utils.GetValueFromIniFile(file, "DeviceInfo", "Serial"));
                // A key that is present but has an empty value counts as missing.
                Assert.Equal("unknown", Utils.GetValueFromIniFile(file, "Empty", "GUID"));
            }
            finally
            {
                File.Delete(file);
            }
            // Once the file is deleted, the same lookup returns unknown instead of throwing.
            Assert.Equal("unknown", Utils.GetValueFromIniFile(file, "DeviceInfo", "GUID"));
        }

        [Fact]
        public void Registry_AbsentValuesComeBackUnknown()
        {
            // Neither registry path exists, so both the out version and the ref container id must
            // end up as unknown.
            Utils.GetDriverVersionFromRegistry(@"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers\Version-3\NoSuchDriver", out var version);
            var containerId = "unknown";
            Utils.GetPrinterUuidFromRegistry(@"SYSTEM\CurrentControlSet\Control\Print\Printers\NoSuchPrinter\PnPData", ref containerId);

            Assert.Equal("unknown", version);
            Assert.Equal("unknown", containerId);
        }
    }
}
