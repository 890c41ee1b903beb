using Kendo.Mvc.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
  /// <summary>
  /// SoftwareCollectionType Controller.
  /// </summary>
  public class SoftwareCollectionTypeController : ZenveVikController
  {
    private const string ActionIndex = "Index";

    /// <summary>
    /// Action names must match the method names exactly, because GetControllerPermissions keys its
    /// permissions by these strings.
    /// </summary>
    private const string ActionListSoftwareCollectionTypes = "ListSoftwareCollectionTypes";

    private const string ActionCreate = "Create";

    private const string ActionSummary = "Summary";

    private const string ActionEdit = "Edit";

    private const string ActionInitDelete = "InitDelete";

    private const string ActionDelete = "Delete";

    /// <summary>
    /// Controller Index entry point.
    /// </summary>
    /// <returns>Index ActionResult.</returns>
    public ActionResult Index()
    {
      // Decides on the server whether the Index view offers the add action. This should use the
      // same permission string that GetControllerPermissions maps to Create, or the button and the
      // action would disagree.
      this.ViewBag.AddSoftwareCollectionTypeActionState = PermissionManager.CheckResourceAccess(
        (System.Security.Claims.ClaimsPrincipal)System.Threading.Thread.CurrentPrincipal, "SoftwareCollectionType_Add")
        ? PageActionState.Allow : PageActionState.Forbid;

      return View();
    }

    /// <summary>
    /// ActionResult to list all created software collection types.
    /// </summary>
    /// <returns>A list of software collection types wrapped in a JSON.</returns>
    public ActionResult ListSoftwareCollectionTypes([DataSourceRequest] DataSourceRequest request)
    {
      var softwareCollectionTypes = SoftwareCollectionTypeManager.ListSoftwareCollectionTypes(this.ZenveVikServer);

      // ToDataSourceResult applies the grid's paging, sorting and filtering to the full list
      // returned by the manager.
      return Json(softwareCollectionTypes.ToDataSourceResult(request));
    }

    /// <summary>
    /// Create a new software collectio type.
    /// </summary>
    /// <returns>The partial view to create a software collection type.</returns>
    public ActionResult Create()
    {
      return PartialView(new SoftwareCollectionType());
    }

    /// <summary>
    /// Save a new software collection type.
    /// </summary>
    /// <param name="softwareCollectionType">The software collection type to be saved.</param>
    /// <returns>A request result model wrapped in a JSON.</returns>
    [HttpPost]
    public ActionResult Create(SoftwareCollectionType softwareCollectionType)
    {
      return this.Save(softwareCollectionType);
    }

    /// <summary>
    /// Return the summary of a specific software collection type.
    /// </summary>
    /// <param name="softwareCollectionType">The software collection type to list the summary</param>
    /// <returns>The partial view containing the summary of the software collection type.</returns>
    [HttpPost]
    public ActionResult Summary(SoftwareCollectionType softwareCollectionType)
    {
      // Builds a three-branch tree from the posted, unsaved model: general, regex and correlation
      // key, in that display order.
      var result = new List<TreeViewItemModel>();

      //General Settings
      var general = new TreeViewItemModel();
      general.Text = GuiStrings.GENERAL;
      general.Items = new List<TreeViewItemModel>();

      var memberType = new TreeViewItemModel();
      // Each leaf is written as "label: value". A null property shows as an empty value, because
      // string.Format renders null arguments as empty.
      memberType.Text = string.Format("{0}: {1}", NameStrings.MEMBER_TYPE, softwareCollectionType.MemberType);

      var softwareLabel = new TreeViewItemModel();
      softwareLabel.Text = string.Format("{0}: {1}", NameStrings.SOFTWARE_LABEL, softwareCollectionType.SoftwareLabel);

      general.Items.Add(memberType);
      general.Items.Add(softwareLabel);
      result.Add(general);

      //Regex
      var regex = new TreeViewItemModel();
      regex.Text = GuiStrings.REGEX;
      regex.Items = new List<TreeViewItemModel>();

      var regexInstallCollection = new TreeViewItemModel();
      regexInstallCollection.Text = string.Format("{0}: {1}", NameStrings.REGEX_INSTALL_COLLECTION, softwareCollectionType.RegexInstallCollection);

      var regexUninstallCollection = new TreeViewItemModel();
      regexUninstallCollection.Text = string.Format("{0}: {1}", NameStrings.REGEX_UNINSTALL_COLLECTION, softwareCollectionType.RegexUninstallCollection);

      regex.Items.Add(regexInstallCollection);
      regex.Items.Add(regexUninstallCollection);
      result.Add(regex);

      //Correlation Key
      var correlationKey = new TreeViewItemModel();
      correlationKey.Text = GuiStrings.CORRELATION_KEY;
      correlationKey.Items = new List<TreeViewItemModel>();

      // Only the options marked Selected appear under the correlation key node. If none are
      // selected, the node is still added, with no children.
      foreach (var item in softwareCollectionType.CorrelationKeyOptions.Where(x => x.Selected))
      {
        correlationKey.Items.Add(new TreeViewItemModel { Text = item.Label });
      }

      result.Add(correlationKey);

      return PartialView(result);
    }

    /// <summary>
    /// Edit a software collection type.
    /// </summary>
    /// <param name="id">The id of the software collection type to be edited.</param>
    /// <returns>The view containing a software collection type to be edited.</returns>
    public ActionResult Edit(int id)
    {
      var view = SoftwareCollectionTypeManager.GetSoftwareCollectionType(id, this.ZenveVikServer);

      return View(view);
    }

    /// <summary>
    /// Save an existing software collection type.
    /// </summary>
    /// <param name="softwareCollectionType">The software collection type to be saved.</param>
    /// <returns>A request result model wrapped in a JSON.</returns>
    [HttpPost]
    public ActionResult Edit(SoftwareCollectionType softwareCollectionType)
    {
      return Save(softwareCollectionType);
    }

    /// <summary>
    /// Delete a software collection type.
    /// </summary>
    /// <param name="id">The id of the software collection type to be deleted.</param>
    /// <param name="softwareLabel">The software label of the software collection type to be deleted.</param>
    /// <returns>A request result model.</returns>
    [HttpPost]
    public ActionResult Delete(int id, string softwareLabel)
    {
      var result = SoftwareCollectionTypeManager.DeleteSoftwareCollectionType(id, softwareLabel, this.ZenveVikServer);

      // DenyGet makes MVC refuse to return this JSON to a GET request. Together with HttpPost,
      // this keeps the delete from being triggered by a plain link.
      return Json(result, JsonRequestBehavior.DenyGet);
    }

    /// <summary>
    /// Init the delete of a software collection type.
    /// </summary>
    /// <param name="id">The id of the software collection type to init delete.</param>
    /// <returns>A view to confirm software collection type deletion.</returns>
    public ActionResult InitDelete(int id)
    {
      // The dialog id gets the record id appended so that each delete dialog on the page has its
      // own id. For example, id 42 gives "deletesoftwarecollectiontype42".
      this.ViewBag.DialogID = "deletesoftwarecollectiontype" + id.ToString();
      var view = SoftwareCollectionTypeManager.GetSoftwareCollectionType(id, this.ZenveVikServer);

      // Renders the Delete view instead of a view named InitDelete, so the confirmation dialog and
      // the posted Delete action share one view.
      return View(ActionDelete, view);
    }

    /// <summary>
    /// Maps each action name to the permission string it requires. Create and Summary share the Add
    /// permission because the summary is shown while creating. InitDelete and Delete share the
    /// Delete permission, so a user who can open the confirmation can also confirm it. A new action
    /// missing from this list gets no entry here.
    /// </summary>
    protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
    {
      return new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(ActionIndex, "SoftwareCollectionType_Index"),
                        new KeyValuePair<string, string>(ActionListSoftwareCollectionTypes, "SoftwareCollectionType_Index"),
                        new KeyValuePair<string, string>(ActionCreate, "SoftwareCollectionType_Add"),
                        new KeyValuePair<string, string>(ActionSummary, "SoftwareCollectionType_Add"),
                        new KeyValuePair<string, string>(ActionEdit, "SoftwareCollectionType_Edit"),
                        new KeyValuePair<string, string>(ActionDelete, "SoftwareCollectionType_Delete"),
                        new KeyValuePair<string, string>(ActionInitDelete, "SoftwareCollectionType_Delete"),
                    };
    }

    /// <summary>
    /// Shared by Create and Edit. The manager receives the controller as well as the server and
    /// decides from the model whether to insert or update.
    /// </summary>
    private ActionResult Save(SoftwareCollectionType group)
    {
      var result = SoftwareCollectionTypeManager.SaveSoftwareCollectionType(group, this, this.ZenveVikServer);

      // DenyGet is used for the same reason as in Delete.
      return Json(result, JsonRequestBehavior.DenyGet);
    }
  }
}
