/*
 * Reads one device's status messages from the site database and turns each row into a
 * StatusMessageItem with a localized description. The constructor stores the connection string and
 * optional timeout and builds a map from module name to message resource DLL. Each
 * ListStatusViewerMessages call opens its own connection and queries the message view by machine
 * name. For each row it copies the fixed columns and gathers the ten insert strings through
 * ReadParameters. When the row's module is in the map, it asks Localization to format the text.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using SrsResources;

    internal class StatusViewerManager
    {
        private const string ModuleServer = "SMS Server";
        private const string ModuleClient = "SMS Client";
        private const string ModuleProvider = "SMS Provider";
        private const string ModuleServerDll = "srvmsgs.dll";
        private const string ModuleClientDll = "climsgs.dll";
        private const string ModuleProviderDll = "provmsgs.dll";

        /// <summary>
        /// Keys are the ModuleName values the query returns. Only rows whose module matches one of
        /// the three keys get a Description; the rest keep it null.
        /// </summary>
        private readonly Dictionary<string, string> modules;
        private readonly string connectionString;
        /// <summary>
        /// When null, the command keeps the SqlCommand default of 30 seconds.
        /// </summary>
        private readonly int? commandTimeout;

        public StatusViewerManager(String connectionString, int? commandTimeout)
        {
            if (String.IsNullOrEmpty(connectionString))
                throw new ArgumentException(@"connectionString is null or empty");

            this.connectionString = connectionString;
            this.commandTimeout = commandTimeout;

            this.modules = new Dictionary<String, String>(3);
            this.modules.Add(StatusViewerManager.ModuleServer, StatusViewerManager.ModuleServerDll);
            this.modules.Add(StatusViewerManager.ModuleClient, StatusViewerManager.ModuleClientDll);
            this.modules.Add(StatusViewerManager.ModuleProvider, StatusViewerManager.ModuleProviderDll);
        }

        /// <summary>
        /// Throws on an empty device name or a null culture and returns an empty list when no rows
        /// match. The culture's IETF tag, such as en-US, selects the language of the descriptions.
        /// </summary>
        public ICollection<StatusMessageItem> ListStatusViewerMessages(String deviceName, CultureInfo cultureInfo)
        {
            if (String.IsNullOrEmpty(deviceName))
                throw new ArgumentException(@"deviceName is null or empty");
            if (cultureInfo == null)
                throw new ArgumentNullException("cultureInfo");

            var statusMessages = new List<StatusMessageItem>();
            using (SqlConnection sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                // Columns are read by position below, so their order here must match the indexes 0
                // to 17. OPTION(RECOMPILE) makes SQL Server build a fresh plan on each run.
                using (SqlCommand sqlCommand = new SqlCommand(@"SELECT RecordID , Severity, MessageID, MessageType, SiteCode, Time, Component, ModuleName, 
InsString1, InsString2, InsString3, InsString4, InsString5, InsString6, InsString7, InsString8, InsString9, InsString10
FROM v_StatMsgWithInsStrings WHERE MachineName = @MachineName
OPTION(RECOMPILE)", sqlConnection))
                {
                    if (this.commandTimeout != null)
                        sqlCommand.CommandTimeout = this.commandTimeout.Value;

                    // The device name goes in as a parameter, so it never becomes part of the SQL
                    // text.
                    sqlCommand.Parameters.Add(@"@MachineName", SqlDbType.VarChar).Value = deviceName;
                    using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                    {
                        while (sqlDataReader.Read())
                        {
                            // A null Severity or MessageType becomes -1 instead of throwing. The
                            // other fixed columns are read without null checks.
                            StatusMessageItem msgItem = new StatusMessageItem
                            {
                                DeviceName = deviceName,
                                RecordID = sqlDataReader.GetInt64(0),
                                Severity = !sqlDataReader.IsDBNull(1) ? sqlDataReader.GetInt32(1) : -1,
                                MessageID = sqlDataReader.GetInt32(2),
                                MessageType = !sqlDataReader.IsDBNull(3) ? sqlDataReader.GetInt32(3) : -1,
                                SiteCode = sqlDataReader.GetString(4),
                                DateTime = sqlDataReader.GetSqlDateTime(5).Value,
                                Component = sqlDataReader.GetString(6)
                            };

                            var moduleName = sqlDataReader.GetString(7);
                            var parameters = this.ReadParameters(10, 8, sqlDataReader);          // the insert parameters are located from field index 8 to 17 (total of 10 parameters)
                            // A module missing from the map leaves Description null, but the item
                            // is still added.
                            if (modules.ContainsKey(moduleName))
                            {
                                // The inserts are passed one by one as ten arguments, which the
                                // count of 10 given to ReadParameters guarantees. A database null
                                // arrives here as null.
                                msgItem.Description = Localization.GetStatusMessage(msgItem.MessageID, msgItem.Severity, modules[moduleName], cultureInfo.IetfLanguageTag, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4], parameters[5], parameters[6], parameters[7], parameters[8], parameters[9]);
                            }

                            statusMessages.Add(msgItem);
                        }
                    }
                }
            }

            return statusMessages;
        }

        /// <summary>
        /// Copies parameterCount consecutive string columns, starting at rowIndex, into a new array
        /// and stores null for database nulls. With a count of 10 and a start of 8, it reads
        /// columns 8 through 17 into slots 0 through 9.
        /// </summary>
        private String[] ReadParameters(int parameterCount, int rowIndex, SqlDataReader sqlDataReader)
        {
            String[] parameters = new string[parameterCount];
            for (int index = 0; index < parameterCount; index++)
            {
                if (!sqlDataReader.IsDBNull(rowIndex))
                {
                    parameters[index] = sqlDataReader.GetString(rowIndex);
                }
                else
                {
                    parameters[index] = null;
                }
                rowIndex++;
            }

            return parameters;
        }

    }
}
