/*
 * Holds two Kendo tree-view nodes, one for device groups that are assigned and one for those not
 * assigned. GetNodes returns only the nodes that have child items, for display in a tree.
 */
using Kendo.Mvc.Infrastructure;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Lang = Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    class DeviceGroupComplianceInfo
    {
        public TreeViewItemModel NodeDeviceGroupsAssigned { get; set; }
        public TreeViewItemModel NodeDeviceGroupsNotAssigned { get; set; }
        /// <summary>
        /// Gives false when the assigned node is null or has no child items.
        /// </summary>
        public bool IsOneGroupAssigned
        {
            get
            {
                return NodeDeviceGroupsAssigned == null ? false : NodeDeviceGroupsAssigned.Items.Count > 0;
            }
        }

        /// <summary>
        /// The assigned node comes first when both nodes are present. If both are empty, the result
        /// is an empty list.
        /// </summary>
        public ICollection<TreeViewItemModel> GetNodes()
        {
            List<TreeViewItemModel> nodes = new List<TreeViewItemModel>();
            if (NodeDeviceGroupsAssigned.Items.Count() > 0)
            {
                nodes.Add(NodeDeviceGroupsAssigned);
            }
            if (NodeDeviceGroupsNotAssigned.Items.Count() > 0)
            {
                nodes.Add(NodeDeviceGroupsNotAssigned);
            }
            return nodes;
        }
    }
}
