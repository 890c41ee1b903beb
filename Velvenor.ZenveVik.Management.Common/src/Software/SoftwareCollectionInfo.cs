/*
 * Record of one software collection that other code can read but not change: its type, the key
 * items that identify the software, the install and uninstall collection IDs, and the install
 * allocation state. The constructor fixes all of these through private setters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareCollectionInfo
    {
        public SoftwareCollectionInfo(SoftwareCollectionType softwareCollectionType, IEnumerable<string> softwareKeyItems, string installCollectionID, string uninstallCollectionID, ResourceAllocationState resourceAllocationState)
        {
            SoftwareCollectionType = softwareCollectionType;
            SoftwareKeyItems = softwareKeyItems;
            InstallCollectionID = installCollectionID;
            UninstallCollectionID = uninstallCollectionID;
            // The single allocation-state argument is stored as the install allocation state.
            InstallResourceAllocationState = resourceAllocationState;
        }

        [DataMember]
        public SoftwareCollectionType SoftwareCollectionType { get; private set; }

        [DataMember]
        public IEnumerable<string> SoftwareKeyItems { get; private set; }

        /// <summary>
        /// Built again on every read and never serialized: the key items joined with single spaces,
        /// so ["Office", "2016"] gives "Office 2016".
        /// </summary>
        public String SoftwareKeyDisplayName
        {
            get
            {
                return String.Join(" ", SoftwareKeyItems);
            }
        }

        [DataMember]
        public String InstallCollectionID { get; private set; }

        [DataMember]
        public String UninstallCollectionID { get; private set; }

        [DataMember]
        public ResourceAllocationState InstallResourceAllocationState { get; private set; }
    }


}
