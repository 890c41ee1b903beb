/*
 * Assignment summary for one resource type, given as Kendo tree view items, plus the number of
 * resources involved.
 */
using System.Collections.Generic;
using Kendo.Mvc.UI;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    public class SoftwareCollectionAssignmentSummaryViewModel
    {
        public ResourceType ResourceType { get; set; }

        public List<TreeViewItemModel> TreeViewItems { get; set; }

        public int NumberOfResources { get; set; }
    }
}
