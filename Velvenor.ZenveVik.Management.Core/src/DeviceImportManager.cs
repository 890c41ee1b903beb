/*
 * Builds spreadsheet (.xlsx) device import templates, reads filled-in copies back and runs the
 * resulting imports in the background. A template written to the work directory holds a Devices
 * sheet, a MetaData sheet naming the device type, and one sheet per enum type. An uploaded copy is
 * saved under a GUID by SaveImportDeviceFile, and ReadImportDeviceFile then parses it, tagging
 * each row Equal, AvailableInSccm or New by matching its name against existing and available
 * devices. ImportDevices registers a handle whose shared result objects background handlers
 * update, and callers poll them through GetImportDeviceHandle. A one-minute timer, started when
 * the module is enabled, drops handles that have been complete for at least two minutes.
 */
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Timers;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceImportManager : Module, IDeviceImportManagerInternal
    {
        /// <summary>
        /// Prefixes keep generated templates and uploaded files apart in the shared work directory;
        /// the GUID after the prefix makes each name unique.
        /// </summary>
        private const string PrefixDownloadFile = "download_";
        private const string PrefixUplaodFile = "upload_";
        private readonly DeviceImportManagerConfig deviceImportManagerConfig;
        private readonly IDBManager dbManager;
        private readonly IPrimaryUserReader primaryUserReader;
        /// <summary>
        /// Registry of import handles that callers poll. It is guarded by locking on the list
        /// itself, and ImportDevices, GetImportDeviceHandle, DoSetEnabled and the timer sweep all
        /// use it.
        /// </summary>
        private readonly List<ImportDeviceHandle> importDeviceHandles;
        /// <summary>
        /// Cleanup timer for finished handles. It is created disabled and only runs once
        /// DoSetEnabled(true) is called.
        /// </summary>
        private readonly Timer timer;

        public DeviceImportManager(DeviceImportManagerConfig deviceImportManagerConfig, IDBManager dbManager, IPrimaryUserReader primaryUserReader)
        {
            if (deviceImportManagerConfig == null)
            {
                throw new ArgumentNullException("deviceImportManagerConfig");
            }
            if (dbManager == null)
            {
                throw new ArgumentNullException("dbManager");
            }
            if (primaryUserReader == null)
            {
                throw new ArgumentNullException("primaryUserReader");
            }

            this.deviceImportManagerConfig = deviceImportManagerConfig;
            this.dbManager = dbManager;
            this.primaryUserReader = primaryUserReader;
            importDeviceHandles = new List<ImportDeviceHandle>();
            timer = new Timer();
            timer.Elapsed += OnTimerElapsed;
            // 60000 ms, so the handle sweep in OnTimerElapsed runs about once a minute.
            timer.Interval = 60000;
        }

        /// <summary>
        /// Returns an open read stream on the generated file, which the caller must dispose. The
        /// file itself stays in the work directory. EcmServerException is rethrown as is, and any
        /// other failure is wrapped with the PUBLISH_IMPORT_DEVICE_TEMPLATE_FAILED code, the same
        /// pattern the other public methods follow.
        /// </summary>
        public Stream PublishImportDeviceTemplate(int deviceTypeID, IEnumerable<AvailableDevice> availableDevices, IEnumerable<DeviceInfo> existingDevices, string userName)
        {
            try
            {
                Log.Debug("PublishImportDeviceTemplate");

                var deviceType = dbManager.GetDeviceType(deviceTypeID);
                var created = DateTime.UtcNow;

                var md = CreateMetaDataItem(deviceType, userName, created);
                // Variable names in SortOrder become the columns after DeviceName, MacAddress and
                // SMBiosGuid, starting at column D.
                var deviceTypeVariableNames = deviceType.DeviceVariables.OrderBy(x => x.SortOrder).Select(x => x.VariableName).ToList();
                var dAvailableItems = CreateDeviceItems(availableDevices, deviceTypeVariableNames);
                var dExistingItems = CreateDeviceItems(existingDevices);
                // Union lists available devices first, then existing ones, and drops any item that
                // DeviceItem's default equality treats as a duplicate.
                var ds = dAvailableItems.Union(dExistingItems);
                var enumDevVars = deviceType.DeviceVariables.Where(x => x.DataType == DeviceVariableDataType.Enum).Cast<EnumDeviceVariable>();
                var enumDs = CreateEnumDataTypeItems(enumDevVars);

                var id = Guid.NewGuid();
                var filename = BuildDownloadFileName(id);

                CreateXlsxFile(filename, deviceTypeVariableNames, ds, md, enumDs);

                var stream = File.OpenRead(filename);
                Log.Debug("PublishImportDeviceTemplate done");
                return stream;
            }
            catch (EcmServerException ex)
            {
                Log.Error("PublishImportDeviceTemplate failed", ex);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("PublishImportDeviceTemplate failed", e);
                throw new EcmServerException("PUBLISH_IMPORT_DEVICE_TEMPLATE_FAILED", e);
            }
        }
        
        /// <summary>
        /// Copies the upload into the work directory in 8 KB chunks until Read returns 0. The
        /// returned GUID is the only key ReadImportDeviceFile needs to find the file again.
        /// </summary>
        public Guid SaveImportDeviceFile(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            try
            {
                Log.Debug("SaveImportDeviceFile");

                var id = Guid.NewGuid();
                var fileName = BuildUploadFileName(id);
                using (Stream fileStream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[8192];
                    int bytesRead = stream.Read(buffer, 0, 8192);
                    while (bytesRead > 0)
                    {
                        fileStream.Write(buffer, 0, bytesRead);
                        bytesRead = stream.Read(buffer, 0, 8192);
                    }
                }

                Log.DebugFormat("SaveImportDeviceFile done, FileName='{0}'", fileName);
                return id;
            }
            catch (EcmServerException ex)
            {
                Log.Error("SaveImportDeviceFile failed", ex);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("SaveImportDeviceFile failed", e);
                throw new EcmServerException("SAVE_IMPORT_DEVICE_FILE_FAILED", e);
            }
        }

        /// <summary>
        /// Expects an id returned earlier by SaveImportDeviceFile. The out deviceType is the type
        /// named on the file's MetaData sheet, loaded from the database. The returned sequence is
        /// built from deferred parallel queries, so device creation happens when the caller
        /// enumerates it.
        /// </summary>
        public IEnumerable<ImportDevice> ReadImportDeviceFile(Guid id, IEnumerable<DeviceTypeInfo> deviceTypeInfos, IEnumerable<AvailableDevice> availableDevices, IEnumerable<DeviceInfo> existingDeviceInfos, out DeviceType deviceType)
        {
            try
            {
                Log.Debug("ReadImportDeviceFile");
                var fileName = BuildUploadFileName(id);

                var deviceItems = ReadFile(fileName, deviceTypeInfos, out deviceType);

                var ret = AnalyseDeviceItems(deviceItems, deviceType, availableDevices, existingDeviceInfos);

                Log.Debug("ReadImportDeviceFile done");
                return ret;
            }
            catch (EcmServerException ex)
            {
                Log.Error("ReadImportDeviceFile failed", ex);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("ReadImportDeviceFile failed", e);
                throw new EcmServerException("READ_IMPORT_DEVICE_FILE_FAILED", e);
            }
        }
        
        /// <summary>
        /// Splits the devices by state, registers a handle at once and leaves the actual work to
        /// background tasks. Each result object is shared by the handle and its TaskItem, so the
        /// handlers' updates show through GetImportDeviceHandle. allowedImportDeviceState acts as a
        /// flag set: for a category whose flag is missing, nothing is done and its results are
        /// created already Done with action None. Example: allowing New|Equal adds and updates
        /// devices, while AvailableInSccm rows are reported Done/None.
        /// </summary>
        public ImportDeviceHandle ImportDevices(ICollection<ImportDevice> importDevices, ImportDeviceState allowedImportDeviceState, bool stageDeviceAfterCreation, WindowsIdentity identity)
        {
            if (importDevices == null)
            {
                throw new ArgumentNullException("importDevices");
            }

            Log.Debug("ImportDevices");

            // These are deferred queries over importDevices, evaluated by the foreach or
            // AsParallel below.
            var devicesToAdd = importDevices.Where(x => x.ImportDeviceState == ImportDeviceState.New).Select(x => x.Device);
            var devicesToIntegrate = importDevices.Where(x => x.ImportDeviceState == ImportDeviceState.AvailableInSccm).Select(x => x.Device);
            var devicesToUpdate = importDevices.Where(x => x.ImportDeviceState == ImportDeviceState.Equal).Select(x => x.Device);
            
            var results = new List<ImportDeviceResult>();
            var devicesToAddTaskItems = new List<TaskItem>();
            var devicesToIntegrateTaskItems = new List<TaskItem>();
            var devicesToUpdateTaskItems = new List<TaskItem>();

            // One timestamp serves as the handle's start time and as CompletedTime for every
            // skipped result.
            var now = DateTime.UtcNow;
            if (allowedImportDeviceState.HasFlag(ImportDeviceState.AvailableInSccm))
            {
                foreach (var device in devicesToIntegrate)
                {
                    var result = new ImportDeviceResult
                    {
                        DeviceID = 0,
                        DeviceName = device.Name,
                        ImportDeviceActionState = ImportDeviceActionState.New,
                        ImportDeviceAction = ImportDeviceAction.None,
                        Message = string.Empty
                    };
                    devicesToIntegrateTaskItems.Add(new TaskItem
                    {
                        Device = device,
                        ImportDeviceResult = result
                    });
                    results.Add(result);
                }
            }
            else
            {
                var importIntegrateDeviceResults = devicesToIntegrate.AsParallel().Select(x => new ImportDeviceResult
                {
                    DeviceID = 0,
                    DeviceName = x.Name,
                    ImportDeviceActionState = ImportDeviceActionState.Done,
                    ImportDeviceAction = ImportDeviceAction.None,
                    CompletedTime = now,
                    Message = string.Empty
                });
                results.AddRange(importIntegrateDeviceResults);
            }
            if (allowedImportDeviceState.HasFlag(ImportDeviceState.Equal))
            {
                foreach (var device in devicesToUpdate)
                {
                    var result = new ImportDeviceResult
                    {
                        DeviceID = device.ID,
                        DeviceName = device.Name,
                        ImportDeviceActionState = ImportDeviceActionState.New,
                        ImportDeviceAction = ImportDeviceAction.None,
                        Message = string.Empty
                    };
                    devicesToUpdateTaskItems.Add(new TaskItem
                    {
                        Device = device,
                        ImportDeviceResult = result
                    });
                    results.Add(result);
                }
            }
            else
            {
                var importUpdateDeviceResults = devicesToUpdate.AsParallel().Select(x => new ImportDeviceResult
                {
                    DeviceID = x.ID,
                    DeviceName = x.Name,
                    ImportDeviceActionState = ImportDeviceActionState.Done,
                    ImportDeviceAction = ImportDeviceAction.None,
                    CompletedTime = now,
                    Message = string.Empty
                });
                results.AddRange(importUpdateDeviceResults);
            }
            if (allowedImportDeviceState.HasFlag(ImportDeviceState.New))
            {
                foreach (var device in devicesToAdd)
                {
                    var result = new ImportDeviceResult
                    {
                        DeviceID = 0,
                        DeviceName = device.Name,
                        ImportDeviceActionState = ImportDeviceActionState.New,
                        ImportDeviceAction = ImportDeviceAction.None,
                        Message = string.Empty
                    };
                    devicesToAddTaskItems.Add(new TaskItem
                    {
                        Device = device,
                        ImportDeviceResult = result
                    });
                    results.Add(result);
                }
            }
            else
            {
                var importAddDeviceResults = devicesToAdd.AsParallel().Select(x => new ImportDeviceResult
                {
                    DeviceID = 0,
                    DeviceName = x.Name,
                    ImportDeviceActionState = ImportDeviceActionState.Done,
                    ImportDeviceAction = ImportDeviceAction.None,
                    CompletedTime = now,
                    Message = string.Empty
                });
                results.AddRange(importAddDeviceResults);
            }

            var ret = new ImportDeviceHandle
            {
                ID = Guid.NewGuid(),
                StartTime = now,
                ImportDeviceResults = results
            };

            // The handle is registered before any task starts, so a poll right after this method
            // returns can always find it.
            lock (importDeviceHandles)
            {
                importDeviceHandles.Add(ret);
            }

            // Each category runs as its own fire-and-forget task, so adds, integrations and
            // updates proceed concurrently, while the devices inside one category are handled one
            // after another.
            if (devicesToAddTaskItems.Any())
            {
                Action actionAdd = () =>
                {
                    HandleAddDevices(devicesToAddTaskItems, stageDeviceAfterCreation, identity);
                };
                Task.Factory.StartNew(actionAdd);
            }
            if (devicesToIntegrateTaskItems.Any())
            {
                Action actionIntegrate = () =>
                {
                    HandleIntegrateDevices(devicesToIntegrateTaskItems, stageDeviceAfterCreation, identity);
                };
                Task.Factory.StartNew(actionIntegrate);
            }
            if (devicesToUpdateTaskItems.Any())
            {
                Action actionUpdate = () =>
                {
                    HandleUpdateDevices(devicesToUpdateTaskItems, identity);
                };
                Task.Factory.StartNew(actionUpdate);
            }

            Log.DebugFormat("ImportDevices done, Count='{0}'", results.Count);
            return ret;
        }

        /// <summary>
        /// Returns the live handle, not a copy; its results keep changing while background tasks
        /// run. An unknown id, including one already swept or cleared, surfaces as an
        /// EcmServerException with code GET_IMPORT_DEVICE_HANDLE_FAILED.
        /// </summary>
        public ImportDeviceHandle GetImportDeviceHandle(Guid importDeviceHandleID)
        {
            try
            {
                Log.Debug("GetImportDeviceHandle");

                lock (importDeviceHandles)
                {
                    var importDeviceHandle = importDeviceHandles.Find(x => x.ID == importDeviceHandleID);
                    if (importDeviceHandle == null)
                    {
                        //not found
                        throw new ArgumentException("Unknown handleID");
                    }

                    Log.Debug("GetImportDeviceHandle done");
                    return importDeviceHandle;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetImportDeviceHandle failed", ex);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("GetImportDeviceHandle failed", e);
                throw new EcmServerException("GET_IMPORT_DEVICE_HANDLE_FAILED", e);
            }
        }

        /// <summary>
        /// Enabling requires the work directory to exist, because every template and upload path is
        /// built inside it. Disabling stops the sweep and forgets all handles, so earlier handle
        /// ids can no longer be polled.
        /// </summary>
        protected override void DoSetEnabled(bool enabled)
        {
            if (enabled)
            {
                if (!Directory.Exists(deviceImportManagerConfig.WorkDirectory))
                {
                    throw new ArgumentException(string.Format("workDirectory '{0}' not exists", deviceImportManagerConfig.WorkDirectory));
                }
                timer.Enabled = true;
            }
            else
            {
                timer.Enabled = false;
                lock (importDeviceHandles)
                {
                    importDeviceHandles.Clear();
                }
            }
        }

        /// <summary>
        /// Converts a zero-based column index to a sheet column name, with 65 as the code for 'A'.
        /// For example, 0 gives A and 25 gives Z; 26 gives q=1, so the result is Translate(0)+A =
        /// AA; 27 gives AB.
        /// </summary>
        private static string TranslateColumnIndexToName(int index)
        {
            var q = index / 26;
            if (q > 0)
                return TranslateColumnIndexToName(q - 1) + ((char)(index % 26 + 65)).ToString();
            return ((char)(index % 26 + 65)).ToString();
        }
        
        private static MetaDataItem CreateMetaDataItem(DeviceType deviceType, string templateCreator, DateTime templateCreationTime)
        {
            var ret = new MetaDataItem
            {
                DeviceTypeName = deviceType.Name,
                TemplateCreator = templateCreator,
                TemplateCreationTime = templateCreationTime
            };

            return ret;
        }

        /// <summary>
        /// Keeps only those variables of an available device that the device type defines, matched
        /// ignoring case. The type's own spelling replaces the device's, so the case-sensitive
        /// header lookup in WriteDevices finds the column. SingleOrDefault requires the type's
        /// variable names to be unique ignoring case.
        /// </summary>
        private static IEnumerable<DeviceItem> CreateDeviceItems(IEnumerable<AvailableDevice> availableDevices, IEnumerable<string> deviceTypeVariables)
        {
            var ret = new List<DeviceItem>();

            foreach (var availableDevice in availableDevices)
            {
                var availableDeviceVariables = new List<DeviceVariableItem>();
                foreach (var availableDeviceVariable in availableDevice.DeviceVariables)
                {
                    var existingDeviceVariable = deviceTypeVariables.SingleOrDefault(x => x.Equals(availableDeviceVariable.Name, StringComparison.InvariantCultureIgnoreCase));
                    if (!string.IsNullOrEmpty(existingDeviceVariable))
                    {
                        var deviceVariable = new DeviceVariableItem
                        {
                            Name = existingDeviceVariable,
                            Value = availableDeviceVariable.Value
                        };
                        availableDeviceVariables.Add(deviceVariable);
                    }
                }

                var deviceItem = new DeviceItem
                {
                    DeviceName = availableDevice.Name,
                    MacAddress = availableDevice.MacAddresses.Count() > 0 ? availableDevice.MacAddresses.First() : string.Empty,
                    SMBiosGuid = availableDevice.SMBiosGuid.HasValue ? availableDevice.SMBiosGuid.Value.ToString() : string.Empty,
                    DeviceVariableItems = availableDeviceVariables
                };
                ret.Add(deviceItem);
            }

            return ret;
        }

        /// <summary>
        /// Copies the stored variable assignments of existing devices unchanged, so their names
        /// must already match the template's header names exactly.
        /// </summary>
        private static IEnumerable<DeviceItem> CreateDeviceItems(IEnumerable<DeviceInfo> deviceInfos)
        {
            var ret = new List<DeviceItem>();

            foreach (var deviceInfo in deviceInfos)
            {
                var availableDeviceVariables = new List<DeviceVariableItem>();
                foreach (var deviceVariable in deviceInfo.DeviceVariableAssignments)
                {
                    var deviceVar = new DeviceVariableItem
                    {
                        Name = deviceVariable.VariableName,
                        Value = deviceVariable.Value
                    };
                    availableDeviceVariables.Add(deviceVar);
                }

                var deviceItem = new DeviceItem
                {
                    DeviceName = deviceInfo.Name,
                    MacAddress = deviceInfo.MacAddress,
                    SMBiosGuid = deviceInfo.SMBiosGuid.HasValue ? deviceInfo.SMBiosGuid.Value.ToString() : string.Empty,
                    DeviceVariableItems = availableDeviceVariables
                };
                ret.Add(deviceItem);
            }

            return ret;
        }
        
        /// <summary>
        /// Builds one list of value names per enum variable, ordered by SortOrder. WriteEnumData
        /// turns each list into a sheet named after the enum type.
        /// </summary>
        private static IEnumerable<EnumDataTypeItem> CreateEnumDataTypeItems(IEnumerable<EnumDeviceVariable> enumDeviceVariables)
        {
            var ret = new List<EnumDataTypeItem>();

            foreach (var enumDeviceVariable in enumDeviceVariables)
            {
                var enumValues = new List<string>();
                foreach (var enumValue in enumDeviceVariable.EnumDataType.EnumValues.OrderBy(x => x.SortOrder))
                {
                    enumValues.Add(enumValue.ValueName);
                }

                var enumDataType = new EnumDataTypeItem
                {
                    Name = enumDeviceVariable.EnumDataType.Name,
                    EnumValues = enumValues
                };
                ret.Add(enumDataType);
            }

            return ret;
        }

        /// <summary>
        /// Assigns consecutive column names in argument order. For example, DeviceName→A,
        /// MacAddress→B, SMBiosGuid→C and the first variable→D. Dictionary.Add throws if a header
        /// name repeats.
        /// </summary>
        private static Dictionary<string, string> CreateDeviceHeaderItems(params string[] deviceHeaderItems)
        {
            var ret = new Dictionary<string, string>();

            var index = 0;
            foreach (var deviceHeaderItem in deviceHeaderItems)
            {
                var columnName = TranslateColumnIndexToName(index);
                ret.Add(deviceHeaderItem, columnName);
                index++;
            }
            return ret;
        }

        /// <summary>
        /// Row 1 holds the header names; each device then fills one row from row 2 down. Every
        /// variable item's Name must be a header key, or the indexer throws.
        /// </summary>
        private static void WriteDevices(SLDocument doc, IEnumerable<string> deviceTypeVariableNames, IEnumerable<DeviceItem> deviceItems)
        {
            doc.AddWorksheet("Devices");

            var deviceHeaderItems = new List<string> { "DeviceName", "MacAddress", "SMBiosGuid" };
            deviceHeaderItems.AddRange(deviceTypeVariableNames);
            var deviceHeader = CreateDeviceHeaderItems(deviceHeaderItems.ToArray());

            var rowIndex = 1;

            foreach (var deviceHeaderItem in deviceHeader)
            {
                doc.SetCellValue(deviceHeaderItem.Value + rowIndex.ToString(), deviceHeaderItem.Key);
            }

            rowIndex++;

            foreach (var deviceItem in deviceItems)
            {
                doc.SetCellValue(deviceHeader["DeviceName"] + rowIndex.ToString(), deviceItem.DeviceName);
                doc.SetCellValue(deviceHeader["MacAddress"] + rowIndex.ToString(), deviceItem.MacAddress);
                doc.SetCellValue(deviceHeader["SMBiosGuid"] + rowIndex.ToString(), deviceItem.SMBiosGuid);
                foreach (var deviceVariableItem in deviceItem.DeviceVariableItems)
                {
                    doc.SetCellValue(deviceHeader[deviceVariableItem.Name] + rowIndex.ToString(), deviceVariableItem.Value);
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Only A1, the device type name, is used when reading the file back (see ReadFile). B1 and
        /// C1 record who created the template and when.
        /// </summary>
        private static void WriteMetaData(SLDocument doc, MetaDataItem metaDataItem)
        {
            doc.AddWorksheet("MetaData");

            doc.SetCellValue("A1", metaDataItem.DeviceTypeName);
            doc.SetCellValue("B1", metaDataItem.TemplateCreator);
            doc.SetCellValue("C1", metaDataItem.TemplateCreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        private static void WriteEnumData(SLDocument doc, IEnumerable<EnumDataTypeItem> enumDataTypeItems)
        {
            foreach (var enumDataTypeItem in enumDataTypeItems)
            {
                doc.AddWorksheet(enumDataTypeItem.Name);

                var rowCounter = 1;

                foreach (var enumValue in enumDataTypeItem.EnumValues)
                {
                    doc.SetCellValue("A" + rowCounter.ToString(), enumValue);
                    rowCounter++;
                }
            }
        }

        /// <summary>
        /// Any failure, including one from the helpers, is wrapped in an EcmServerException with
        /// code CREATE_XLSX_FILE_FAILED.
        /// </summary>
        private static void CreateXlsxFile(string fileName, IEnumerable<string> deviceTypeVariableNames, IEnumerable<DeviceItem> deviceItems, MetaDataItem metaDataItem, IEnumerable<EnumDataTypeItem> enumDataTypeItems)
        {
            try
            {
                Log.Debug("CreateXlsxFile");

                using (var doc = new SLDocument())
                {
                    // The names of the sheets a new document starts with are captured first. They
                    // are deleted only after the real sheets exist, so the workbook is never left
                    // without a sheet.
                    var predefinedSheetNbs = doc.GetSheetNames();

                    WriteDevices(doc, deviceTypeVariableNames, deviceItems);

                    WriteMetaData(doc, metaDataItem);

                    WriteEnumData(doc, enumDataTypeItems);

                    predefinedSheetNbs.ForEach(x =>
                    {
                        doc.DeleteWorksheet(x);
                    });
                    // After the deletions, the first remaining sheet is Devices, so the saved file
                    // opens on it.
                    doc.SelectWorksheet(doc.GetSheetNames().First());

                    doc.SaveAs(fileName);
                }
                Log.DebugFormat("CreateXlsxFile done, FileName='{0}'", fileName);
            }
            catch (Exception ex)
            {
                Log.Error("CreateXlsxFile failed", ex);
                throw new EcmServerException("CREATE_XLSX_FILE_FAILED", ex);
            }
        }

        private static MetaDataItem ReadMetaData(SLDocument document)
        {
            if (!document.SelectWorksheet("MetaData"))
            {
                throw new ArgumentException("Worksheet MetaData not found");
            }
            var ret = new MetaDataItem
            {
                DeviceTypeName = document.GetCellValueAsString("A1"),
                TemplateCreator = document.GetCellValueAsString("B1"),
                TemplateCreationTime = document.GetCellValueAsDateTime("C1")
            };
            return ret;
        }

        /// <summary>
        /// Reads the header row from column D onward until the first empty cell, mapping each
        /// header that names a type variable (ignoring case) to its column. Unknown headers are
        /// skipped. If any type variable has no column, the file is rejected; a variable appearing
        /// twice makes Dictionary.Add throw.
        /// </summary>
        private static ICollection<DeviceItem> ReadDeviceItems(SLDocument document, DeviceType deviceType)
        {
            if (!document.SelectWorksheet("Devices"))
            {
                throw new ArgumentException("Worksheet Devices not found");
            }

            var deviceVariables = deviceType.DeviceVariables.Select(x => x.VariableName).ToList();

            var deviceVariablesColumns = new Dictionary<string, string>();
            var rowIndex = 1;
            // Index 3 is column D, because A to C are fixed to DeviceName, MacAddress and
            // SMBiosGuid, as written by WriteDevices.
            var columnIndex = 3;
            var currentColumnName = string.Empty;
            do
            {
                var columnName = TranslateColumnIndexToName(columnIndex++);
                currentColumnName = document.GetCellValueAsString(columnName + rowIndex.ToString());
                if (!string.IsNullOrEmpty(currentColumnName))
                {
                    var deviceVariable = deviceVariables.SingleOrDefault(x => x.Equals(currentColumnName, StringComparison.InvariantCultureIgnoreCase));
                    if (!string.IsNullOrEmpty(deviceVariable))
                    {
                        deviceVariablesColumns.Add(deviceVariable, columnName);
                    }
                }
            } while (!string.IsNullOrEmpty(currentColumnName));

            if (deviceVariablesColumns.Count() != deviceVariables.Count())
            {
                throw new ArgumentException("Not all variables defined in import file");
            }

            rowIndex++;
            var ret = new List<DeviceItem>();
            var currentDeviceName = string.Empty;
            // Data rows start at row 2 and stop at the first row with an empty name in column A,
            // so any rows after a blank one are ignored.
            do
            {
                currentDeviceName = document.GetCellValueAsString("A" + rowIndex.ToString());
                if (!string.IsNullOrEmpty(currentDeviceName))
                {
                    var macAddress = document.GetCellValueAsString("B" + rowIndex.ToString());
                    var smBiosGuid = document.GetCellValueAsString("C" + rowIndex.ToString());

                    var deviceVariableItems = new List<DeviceVariableItem>();
                    foreach (var deviceVariablesColumn in deviceVariablesColumns)
                    {
                        var currentDeviceVariableValue = document.GetCellValueAsString(deviceVariablesColumn.Value + rowIndex.ToString());

                        var deviceVariable = new DeviceVariableItem
                        {
                            Name = deviceVariablesColumn.Key,
                            Value = currentDeviceVariableValue
                        };
                        deviceVariableItems.Add(deviceVariable);
                    }

                    var deviceItem = new DeviceItem
                    {
                        DeviceName = currentDeviceName,
                        MacAddress = macAddress,
                        SMBiosGuid = smBiosGuid,
                        DeviceVariableItems = deviceVariableItems
                    };
                    ret.Add(deviceItem);
                    rowIndex++;
                }
            } while (!string.IsNullOrEmpty(currentDeviceName));

            return ret;
        }

        /// <summary>
        /// Overwrites name, MAC and SMBIOS string from the file row. Only assignments already on
        /// the device are touched, and row variables without one are ignored. A required variable
        /// left empty falls back to its StringDefaultValue, while an optional one simply takes the
        /// empty value.
        /// </summary>
        private static void SetDeviceData(Device device, DeviceItem deviceItem)
        {
            device.Name = deviceItem.DeviceName;
            device.MacAddress = deviceItem.MacAddress;
            device.SMBiosGuidString = deviceItem.SMBiosGuid;
            foreach (var deviceVariableAssignment in device.DeviceVariableAssignments)
            {
                var deviceVariableItem = deviceItem.DeviceVariableItems.SingleOrDefault(x => x.Name.Equals(deviceVariableAssignment.DeviceVariable.VariableName, StringComparison.InvariantCultureIgnoreCase));
                if (!string.IsNullOrEmpty(deviceVariableItem.Name))
                {
                    if (deviceVariableAssignment.DeviceVariable.Required && string.IsNullOrEmpty(deviceVariableItem.Value))
                    {
                        deviceVariableAssignment.Value = deviceVariableAssignment.DeviceVariable.StringDefaultValue;
                    }
                    else
                    {
                        deviceVariableAssignment.Value = deviceVariableItem.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a Device from stored info, resolving each assignment's variable by ID within
        /// the given type. An ID not found in the type yields a null variable.
        /// </summary>
        private static Device CreateDevice(DeviceType deviceType, DeviceInfo deviceInfo)
        {
            var deviceVariableAssignments = new List<DeviceVariableAssignment>();
            foreach (var deviceVariableAssignmentInfo in deviceInfo.DeviceVariableAssignments)
            {
                var deviceVariable = deviceType.DeviceVariables.SingleOrDefault(x => x.ID == deviceVariableAssignmentInfo.DeviceVariableID);
                var deviceVariableAssignment = new DeviceVariableAssignment(deviceVariableAssignmentInfo.DeviceVariableAssignmentID, deviceVariable, deviceVariableAssignmentInfo.Value);
                deviceVariableAssignments.Add(deviceVariableAssignment);
            }

            var ret = new Device
            {
                ID = deviceInfo.ID,
                Name = deviceInfo.Name,
                MacAddress = deviceInfo.MacAddress,
                SMBiosGuid = deviceInfo.SMBiosGuid,
                CreationTime = deviceInfo.CreationTime,
                DeviceTypeID = deviceInfo.DeviceTypeID,
                DeviceVariableAssignments = deviceVariableAssignments
            };

            return ret;
        }

        /// <summary>
        /// Used for existing devices: ID, CreationTime and DeviceTypeID come from storage, and the
        /// file row then overrides the editable data.
        /// </summary>
        private static Device CreateDevice(DeviceType deviceType, DeviceItem deviceItem, DeviceInfo deviceInfo)
        {
            var device = CreateDevice(deviceType, deviceInfo);
            SetDeviceData(device, deviceItem);
            return device;
        }

        /// <summary>
        /// Each device starts from its own Clone of the shared template. SetDeviceData then writes
        /// into that clone, not into the template, which parallel queries share.
        /// </summary>
        private static Device CreateDevice(Device deviceTemplate, DeviceItem deviceItem)
        {
            var device = (Device)deviceTemplate.Clone();
            SetDeviceData(device, deviceItem);
            return device;
        }
        
        /// <summary>
        /// Stops the timer during the sweep so a slow pass cannot overlap the next Elapsed event,
        /// then restarts it. A handle is removed once its CompletedTime is at least two minutes in
        /// the past; handles still running have no CompletedTime and stay.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            timer.Enabled = false;
            lock (importDeviceHandles)
            {
                if (importDeviceHandles.Count > 0)
                {
                    var removeItems = new List<int>();
                    for (int i = 0; i < importDeviceHandles.Count; i++)
                    {
                        var importDeviceHandle = importDeviceHandles[i];
                        if (importDeviceHandle.CompletedTime.HasValue)
                        {
                            var cleanup = importDeviceHandle.CompletedTime.Value.AddMinutes(2);
                            if (cleanup <= DateTime.UtcNow)
                            {
                                removeItems.Add(i);
                            }
                        }
                    }

                    // Indices are removed in descending order so each removal leaves the lower,
                    // still-pending indices valid.
                    foreach (int removeItemIndex in removeItems.OrderByDescending(x => x))
                    {
                        importDeviceHandles.Remove(importDeviceHandles[removeItemIndex]);
                    }
                }
            }
            timer.Enabled = true;
        }

        private string BuildDownloadFileName(Guid id)
        {
            var fileName = PrefixDownloadFile + id.ToString();
            return Path.Combine(deviceImportManagerConfig.WorkDirectory, fileName);
        }

        private string BuildUploadFileName(Guid id)
        {
            var fileName = PrefixUplaodFile + id.ToString();
            return Path.Combine(deviceImportManagerConfig.WorkDirectory, fileName);
        }

        /// <summary>
        /// Finds the device type by the name in MetaData!A1, ignoring case, among the supplied
        /// infos. An unknown name is rejected, and two infos with the same name make
        /// SingleOrDefault throw. The out parameter is assigned before the device rows are read,
        /// because ReadDeviceItems needs the full type.
        /// </summary>
        private ICollection<DeviceItem> ReadFile(string fileName, IEnumerable<DeviceTypeInfo> deviceTypeInfos, out DeviceType deviceType)
        {
            Log.Debug("ReadFile");

            using (var doc = new SLDocument(fileName))
            {
                var metaDataItem = ReadMetaData(doc);

                var deviceTypeInfo = deviceTypeInfos.SingleOrDefault(x => x.Name.Equals(metaDataItem.DeviceTypeName, StringComparison.InvariantCultureIgnoreCase));
                if (deviceTypeInfo == null)
                {
                    throw new ArgumentException(string.Format("DeviceType '{0}' not found", metaDataItem.DeviceTypeName));
                }

                deviceType = dbManager.GetDeviceType(deviceTypeInfo.ID);
                var ret = ReadDeviceItems(doc, deviceType);

                Log.DebugFormat("ReadFile done, Count='{0}'", ret.Count());
                return ret;
            }
        }

        /// <summary>
        /// Classifies file rows by case-insensitive name matching. A row whose name matches an
        /// existing device becomes Equal and keeps that device's identity; one matching an
        /// available device becomes AvailableInSccm; the rest become New. For example, rows PC1,
        /// PC2 and PC3, with PC1 existing and PC2 available, give PC1 Equal, PC2 AvailableInSccm
        /// and PC3 New. The template is fetched once here, but the device queries run only when the
        /// result is enumerated, and their order is not preserved.
        /// </summary>
        private IEnumerable<ImportDevice> AnalyseDeviceItems(ICollection<DeviceItem> deviceItems, DeviceType deviceType, IEnumerable<AvailableDevice> availableDevices, IEnumerable<DeviceInfo> existingDeviceInfos)
        {
            Log.Debug("AnalyseDeviceItems");

            var intersectExisting = deviceItems.Join(existingDeviceInfos, a => a.DeviceName, b => b.Name,
                                        (a, b) => new Tuple<DeviceItem, DeviceInfo>(a, b), StringComparer.InvariantCultureIgnoreCase).ToList();

            var intersectAvailable = deviceItems.Join(availableDevices, a => a.DeviceName, b => b.Name,
                                        (a, b) => new Tuple<DeviceItem, AvailableDevice>(a, b), StringComparer.InvariantCultureIgnoreCase).ToList();

            var deviceItemComparer = new DeviceItemEqualityComparer();
            // Rows matched in either join are removed using DeviceItemEqualityComparer, leaving
            // only names found in neither list.
            var deviceItemsMissing = deviceItems
                                        .Except(intersectExisting.Select(x => x.Item1), deviceItemComparer)
                                        .Except(intersectAvailable.Select(x => x.Item1), deviceItemComparer);

            var equalDevices = intersectExisting.AsParallel().Select(x => CreateDevice(deviceType, x.Item1, x.Item2));

            var deviceTemplate = dbManager.CreateDeviceTemplate(deviceType.ID);
            var integrableDevices = intersectAvailable.AsParallel().Select(x => CreateDevice(deviceTemplate, x.Item1));
            var notIntegrableDevices = deviceItemsMissing.AsParallel().Select(x => CreateDevice(deviceTemplate, x));
            
            var equalImportDevices = equalDevices.AsParallel().Select(x => new ImportDevice
            {
                Device = x,
                ImportDeviceState = ImportDeviceState.Equal
            });

            var integrableImportDevices = integrableDevices.AsParallel().Select(x => new ImportDevice
            {
                Device = x,
                ImportDeviceState = ImportDeviceState.AvailableInSccm
            });

            var notIntegrableImportDevices = notIntegrableDevices.AsParallel().Select(x => new ImportDevice
            {
                Device = x,
                ImportDeviceState = ImportDeviceState.New
            });

            Log.DebugFormat("AnalyseDeviceItems done, Count='{0}'", deviceItems.Count());
            return equalImportDevices.Union(integrableImportDevices).Union(notIntegrableImportDevices);
        }
        
        /// <summary>
        /// Pairs a device with the result object the handle exposes, so a background handler can
        /// report progress on it.
        /// </summary>
        public struct TaskItem
        {
            public Device Device { get; set; }
            public ImportDeviceResult ImportDeviceResult { get; set; }
        }

        /// <summary>
        /// For each item, the result moves from InProgress to Done. A failure on one device records
        /// Failed plus the exception message and moves on to the next device, and every item gets a
        /// CompletedTime, which later lets the sweep remove the handle.
        /// </summary>
        private void HandleAddDevices(IEnumerable<TaskItem> items, bool stageAfterCreation, WindowsIdentity identity)
        {
            foreach (var item in items)
            {
                item.ImportDeviceResult.ImportDeviceActionState = ImportDeviceActionState.InProgress;

                try
                {
                    var deviceID = dbManager.AddDevice(item.Device, stageAfterCreation, identity);

                    item.ImportDeviceResult.DeviceID = deviceID;
                    item.ImportDeviceResult.ImportDeviceAction = ImportDeviceAction.Create;
                }
                catch (Exception ex)
                {
                    item.ImportDeviceResult.ImportDeviceAction = ImportDeviceAction.Failed;
                    item.ImportDeviceResult.Message = ex.Message;
                }

                item.ImportDeviceResult.ImportDeviceActionState = ImportDeviceActionState.Done;
                item.ImportDeviceResult.CompletedTime = DateTime.UtcNow;
            }
        }

        private void HandleIntegrateDevices(IEnumerable<TaskItem> items, bool stageAfterCreation, WindowsIdentity identity)
        {
            foreach (var item in items)
            {
                item.ImportDeviceResult.ImportDeviceActionState = ImportDeviceActionState.InProgress;

                try
                {
                    // Primary users are looked up by device name before the device is added, so
                    // they are stored with it.
                    var primaryUsers = primaryUserReader.ListSccmPrimaryUsers(item.Device.Name, identity);

                    item.Device.PrimaryUsers = primaryUsers;

                    var deviceID = dbManager.AddDevice(item.Device, stageAfterCreation, identity);

                    item.ImportDeviceResult.DeviceID = deviceID;
                    item.ImportDeviceResult.ImportDeviceAction = ImportDeviceAction.Integrate;
                }
                catch (Exception ex)
                {
                    item.ImportDeviceResult.ImportDeviceAction = ImportDeviceAction.Failed;
                    item.ImportDeviceResult.Message = ex.Message;
                }

                item.ImportDeviceResult.ImportDeviceActionState = ImportDeviceActionState.Done;
                item.ImportDeviceResult.CompletedTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Follows the same result pattern as the add handler, but updates the stored device in
        /// place. DeviceID was already set from the existing device, so it is left unchanged.
        /// </summary>
        private void HandleUpdateDevices(IEnumerable<TaskItem> items, WindowsIdentity identity)
        {
            foreach (var item in items)
            {
                item.ImportDeviceResult.ImportDeviceActionState = ImportDeviceActionState.InProgress;

                try
                {
                    var primaryUsers = primaryUserReader.ListSccmPrimaryUsers(item.Device.Name, identity);

                    item.Device.PrimaryUsers = primaryUsers;
                    
                    dbManager.UpdateDevice(item.Device, identity);

                    item.ImportDeviceResult.ImportDeviceAction = ImportDeviceAction.Update;
                }
                catch (Exception ex)
                {
                    item.ImportDeviceResult.ImportDeviceAction = ImportDeviceAction.Failed;
                    item.ImportDeviceResult.Message = ex.Message;
                }

                item.ImportDeviceResult.ImportDeviceActionState = ImportDeviceActionState.Done;
                item.ImportDeviceResult.CompletedTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// The logger is named after the declaring class, found through reflection on the static
        /// initializer.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
