/*
 * Runs the device import round trip against a running server: an Excel template is published for a
 * device type, edited with SpreadsheetLight as a user would fill it, uploaded, read back into
 * items compared with the existing devices, and imported in the background. The managers come out
 * of the running Daemon by field name.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using SpreadsheetLight;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Core;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Core
{
    /// <summary>
    /// The Core collection runs these tests one after another, because each CoreServer rewrites the
    /// process-wide connection strings.
    /// </summary>
    [Collection("Core")]
    public class DeviceImportTests
    {
        [Fact]
        public void TemplateGoesOutAndFilledFileIsReadBackAndImported()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var importManager = core.Daemon<DeviceImportManager>("deviceImportManager");
                var typeID = DeviceTests.AddNotebookType(db);
                DeviceTests.AddDevice(db, typeID, "NB-001", "00:11:22:33:44:01", "Lab");
                int profileID;
                var caller = DeviceTests.CallerForDevices(core, ".*", out profileID);
                var existing = db.ListDeviceInfos(caller, null).Items;

                var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
                using (var template = importManager.PublishImportDeviceTemplate(typeID, new AvailableDevice[0], existing, "tester"))
                using (var file = File.Create(path))
                {
                    template.CopyTo(file);
                }

                // The template lists the existing device; a new row is filled in.
                using (var doc = new SLDocument(path))
                {
                    Assert.True(doc.SelectWorksheet("MetaData"));
                    Assert.Equal("Notebook", doc.GetCellValueAsString("A1"));
                    Assert.True(doc.SelectWorksheet("Tiers"));
                    Assert.Equal("Gold", doc.GetCellValueAsString("A1"));
                    Assert.True(doc.SelectWorksheet("Devices"));
                    // Row 1 holds the column headers and row 2 the existing NB-001, so the new
                    // device is written to row 3, with SMBiosGuid in C3 left empty.
                    Assert.Equal(new[] { "DeviceName", "MacAddress", "SMBiosGuid", "Location", "Encrypted", "Tier" }, new[] { "A1", "B1", "C1", "D1", "E1", "F1" }.Select(doc.GetCellValueAsString));
                    Assert.Equal("NB-001", doc.GetCellValueAsString("A2"));
                    Assert.Equal("Lab", doc.GetCellValueAsString("D2"));
                    doc.SetCellValue("A3", "NB-010");
                    doc.SetCellValue("B3", "00:11:22:33:44:10");
                    doc.SetCellValue("D3", "Store");
                    doc.SetCellValue("E3", "False");
                    doc.SetCellValue("F3", "Silver");
                    doc.SaveAs(path);
                }

                Guid id;
                using (var upload = File.OpenRead(path))
                {
                    // The upload is kept under a new ID, which is all that ReadImportDeviceFile
                    // needs to find the file again.
                    id = importManager.SaveImportDeviceFile(upload);
                }
                Management.Common.DeviceTypes.DeviceType deviceType;
                var items = importManager.ReadImportDeviceFile(id, db.ListDeviceTypeInfos(caller), new AvailableDevice[0], existing, out deviceType).ToList();
                // NB-001 is unchanged from the template, so it reads as Equal; NB-010 matches no
                // existing device, so it is New.
                Assert.Equal(ImportDeviceState.Equal, items.Single(x => x.Device.Name == "NB-001").ImportDeviceState);
                Assert.Equal(ImportDeviceState.New, items.Single(x => x.Device.Name == "NB-010").ImportDeviceState);

                // Only items in state New are imported, so NB-001 is left alone.
                var handle = importManager.ImportDevices(items, ImportDeviceState.New, false, caller);
                // Polls every 100 ms for at most 100 rounds, about ten seconds, until the handle
                // has a completed time; if it never gets one, the assertions below run on an
                // unfinished import.
                for (var i = 0; i < 100 && !importManager.GetImportDeviceHandle(handle.ID).CompletedTime.HasValue; i++)
                {
                    Thread.Sleep(100);
                }

                var result = importManager.GetImportDeviceHandle(handle.ID).ImportDeviceResults.Single(x => x.DeviceName == "NB-010");
                Assert.Equal(ImportDeviceAction.Create, result.ImportDeviceAction);
                var imported = db.GetDevice(result.DeviceID, null);
                Assert.Equal("Store", DeviceTests.Value(imported, "Location"));
                Assert.Equal("Silver", DeviceTests.Value(imported, "Tier"));
                // Two devices in all: NB-001 added above and NB-010 created by the import.
                Assert.Equal(2, db.GetDeviceCount());
            }
        }
    }
}
