using System.Collections.Generic;
using Kendo.Mvc.UI;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// The summary step of a wizard: a tree of what will be done, an optional warning and whether
    /// the wizard may be finished.
    /// </summary>
    public class SummaryModel
    {
        public List<TreeViewItemModel> TreeView { get; set; }

        public bool ShowFinishButton { get; set; }

        public string SpecialMessage { get; set; }
    }
}
