/*
 * Reads every user from the Configuration Manager SQL database and turns each result row into a
 * UserItem. The constructor keeps the proxy config, which supplies the connection string and an
 * optional command timeout that ListUserItems uses. ListUserItems opens a connection, runs one
 * query and reads its rows in order into a list. The query pairs each user with one OU path, a
 * comma-joined list of group names and a comma-joined list of device names, and the reader splits
 * those lists back apart. Any failure is logged and rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Management;
using System.Linq;
using System.Reflection;
using log4net;
using System.Data.SqlClient;

namespace Velvenor.ZenveVik.Management.Sccm
{
    internal class SimpleUserProvider : ISccmUserProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read on each call, so ListUserItems uses the connection string and timeout held here at
        /// that moment.
        /// </summary>
        private readonly SccmProxyConfig sccmProxyConfig;

        public SimpleUserProvider(SccmProxyConfig sccmProxyConfig)
        {
            this.sccmProxyConfig = sccmProxyConfig;
        }

        /// <summary>
        /// Builds the whole result in memory before returning it, so the caller gets every row or,
        /// on error, an exception and no partial list.
        /// </summary>
        public ICollection<UserItem> ListUserItems()
        {
            try
            {
                Log.Debug("ListSccmUserItems");
                List<UserItem> resultList = new List<UserItem>();

                // The using block closes and disposes the connection even when the query or
                // reading throws.
                using (SqlConnection conn = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    conn.Open();

                    // The outer LEFT OUTER JOINs keep users who have no OU, group or device rows,
                    // and those columns then come back NULL. For the OU path, ROW_NUMBER ranks
                    // each user's OU names by length, longest first, and only rank 1 is kept,
                    // giving one path per user. For groups and devices, FOR XML PATH('')
                    // concatenates ',' + name for every matching row, and STUFF(..., 1, 1, '')
                    // removes the first character, the leading comma. For example, groups A and B
                    // become ",A,B" and then "A,B".
                    string sqlQuery = @"SELECT 
    usr.ResourceID as UserResourceID,
    usr.Full_User_Name0 as FullName,
    usr.User_Name0 as UserName,
    usr.Windows_NT_Domain0 as DomainName,
    usr.Unique_User_Name0 as UniqueUserName,
    userOUName.UserOUPath,
    userGroupName.GroupMembershipNames,
    userPrimaryDevices.PrimaryDeviceNames
FROM
    v_R_User AS usr
    LEFT OUTER JOIN 
    (
        SELECT
            ResourceID,
            User_OU_Name0 as UserOUPath 
        FROM 
        (
            SELECT
                ResourceID,
                User_OU_Name0,
                ROW_NUMBER() OVER
                (
                    PARTITION BY
                        ResourceID
                    ORDER BY
                        LEN(User_OU_Name0) DESC
                ) AS OrderNo
                FROM v_RA_User_UserOUName
        ) AS userOUPaths
        WHERE
            userOUPaths.OrderNo = 1
    ) AS userOUName ON usr.ResourceID = userOUName.ResourceID
    LEFT OUTER JOIN
    (
        SELECT 
            ugn.ResourceID,
            STUFF
                (
                    (
                        SELECT 
                            ',' + s.User_Group_Name0
                        FROM 
                            v_RA_User_UserGroupName AS s
                        WHERE 
                            s.ResourceID = ugn.ResourceID 
                        FOR XML PATH('')
                    ),
                    1,
                    1,
                    ''
                ) AS GroupMembershipNames 
        FROM 
            v_RA_User_UserGroupName ugn 
        GROUP BY ugn.ResourceID
    ) AS userGroupName ON usr.ResourceID = userGroupName.ResourceID
    LEFT OUTER JOIN
    (
        SELECT 
            t.UniqueUserName AS UniqueUserName,
            STUFF
            (
                (
                    SELECT 
                        ',' + s.DeviceName
                    FROM 
                    (
                        SELECT
                            umr.UniqueUserName AS UniqueUserName,
                            device.Netbios_Name0 AS DeviceName
                        FROM
                            UserMachineRelation AS umr
                        LEFT JOIN
                            UserMachineTypeRelation AS umtr
                            ON umtr.RelationshipResourceID = umr.RelationshipResourceID
                        INNER JOIN
                            v_R_System AS device
                            ON device.ResourceID = umr.MachineResourceID
                        LEFT JOIN
                            v_R_User AS usr
                            ON usr.Unique_User_Name0 = umr.UniqueUserName
                        WHERE
                            umr.RelationActive = 1 -- Relation is active
                                AND
                            umtr.TypeID = 1 -- Type 1 = Primary User
                    ) AS s 
                    WHERE s.UniqueUserName = t.UniqueUserName 
                    FOR XML PATH('')
                ),
                1,
                1,
                ''
            ) AS PrimaryDeviceNames
        FROM 
        (
            SELECT
                umr.UniqueUserName AS UniqueUserName,
                device.Netbios_Name0 AS DeviceName
            FROM
                UserMachineRelation AS umr
                LEFT JOIN
                UserMachineTypeRelation AS umtr
                    ON umtr.RelationshipResourceID = umr.RelationshipResourceID
                INNER JOIN
                v_R_System AS device
                    ON device.ResourceID = umr.MachineResourceID
                LEFT JOIN
                v_R_User AS usr
                    ON usr.Unique_User_Name0 = umr.UniqueUserName
            WHERE
                umr.RelationActive = 1 -- Relation is active
                AND
                umtr.TypeID = 1 -- Type 1 = Primary User
        ) AS t 
        GROUP BY t.UniqueUserName
    ) AS userPrimaryDevices ON usr.Unique_User_Name0 = userPrimaryDevices.UniqueUserName";

                    using (var cmd = new SqlCommand(sqlQuery, conn))
                    {
                        // When no timeout is configured, the command keeps the SqlCommand default.
                        if (sccmProxyConfig.CMCommandTimeout.HasValue)
                        {
                            cmd.CommandTimeout = sccmProxyConfig.CMCommandTimeout.Value;
                        }

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Column 0 is read without a NULL check, unlike the columns below.
                                int userResourceID = reader.GetInt32(0);
                                // GetString throws on a NULL value; the name columns are
                                // checked first and a NULL becomes an empty string.
                                string fullName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                string userName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                string domainName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                string uniqueUserName = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                                string userOUPath = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
                                // A NULL column, meaning the user had no rows in the join, becomes
                                // an empty list rather than null. Otherwise the string is split on
                                // commas, so "A,B" gives ["A", "B"].
                                List<string> groupMembershipNames = reader.IsDBNull(6) ? new List<string>() : reader.GetString(6).Split(',').ToList();
                                // Device names are unpacked the same way as group names: a NULL
                                // column gives an empty list, and "PC1,PC2" gives two entries.
                                List<string> primaryDeviceNames = reader.IsDBNull(7) ? new List<string>() : reader.GetString(7).Split(',').ToList();

                                // UserItem takes ResourceID from the UserResourceID column, and
                                // its two list properties hold the split group and device names.
                                UserItem userItem = new UserItem()
                                {
                                    ResourceID = userResourceID,
                                    FullName = fullName,
                                    UserName = userName,
                                    DomainName = domainName,
                                    UniqueUserName = uniqueUserName,
                                    UserOUPath = userOUPath,
                                    GroupMembershipNames = groupMembershipNames,
                                    PrimaryDeviceNames = primaryDeviceNames,
                                };

                                resultList.Add(userItem);
                            }
                        }
                    }
                }

                // The count is the number of rows read, one per user returned by the query.
                Log.DebugFormat("ListSccmUserItems done, Count='{0}'", resultList.Count);
                return resultList;
            }
            catch (Exception ex)
            {
                Log.Error("ListSccmUserItems failed", ex);
                // A bare throw rethrows the same exception with its original stack trace, after
                // the failure has been logged.
                throw;
            }
        }
    }
}
