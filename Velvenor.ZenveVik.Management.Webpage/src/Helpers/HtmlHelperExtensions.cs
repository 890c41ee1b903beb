/*
 * Renders an Active Directory group picker for a Group-typed model property. It consists of a
 * visible text input for the name, a hidden input for the Sid, and a list holding hidden success
 * and error message spans plus "browse" and "check name" links. The element ids give client script
 * fixed hooks to act on.
 */
using System;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using Newtonsoft.Json;

using Velvenor.ActiveDirectory;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public static class HtmlHelperExtensions
   {
      #region Extension Methods

      /// <summary>
      /// Uses the default link labels "Browse" and "Check Name".
      /// </summary>
      public static MvcHtmlString ActiveDirectoryGroupBrowserFor<TModel>(this HtmlHelper<TModel> htmlHelper,
                                                                         Expression<Func<TModel, Group>> expression,
                                                                         string textBoxCssClass,
                                                                         string actionSectionCssClass)
      {
         return ActiveDirectoryGroupBrowserFor(htmlHelper,
                                               expression,
                                               textBoxCssClass,
                                               actionSectionCssClass,
                                               "Browse",
                                               "Check Name");
      }

      public static MvcHtmlString ActiveDirectoryGroupBrowserFor<TModel>(this HtmlHelper<TModel> htmlHelper,
                                                                         Expression<Func<TModel, Group>> expression,
                                                                         string textBoxCssClass,
                                                                         string actionSectionCssClass,
                                                                         string labelBrowse,
                                                                         string labelCheckName)
      {
         var metaData = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);
         // A null property value is replaced by an empty Group, so both inputs still render and
         // take their values from that empty Group.
         Group group = metaData.Model == null ? new Group() : (Group)metaData.Model;

         TagBuilder builder = new TagBuilder("div");

         TagBuilder input = new TagBuilder("input");
         input.AddCssClass(textBoxCssClass);
         input.MergeAttribute("type", "text");
         // For a property named AdminGroup, the id is "AdminGroup_Name" and the name is
         // "AdminGroup.Name". The dotted name lets the default model binder rebuild the Group's
         // Name on post, and the hidden Sid input works the same way.
         input.MergeAttribute("id", string.Format("{0}_{1}", metaData.PropertyName, "Name"));
         input.MergeAttribute("name", string.Format("{0}.{1}", metaData.PropertyName, "Name"));
         input.MergeAttribute("value", group.Name);

         TagBuilder innerInput = new TagBuilder("input");
         innerInput.MergeAttribute("type", "hidden");
         innerInput.MergeAttribute("id", string.Format("{0}_{1}", metaData.PropertyName, "Sid"));
         innerInput.MergeAttribute("name", string.Format("{0}.{1}", metaData.PropertyName, "Sid"));
         innerInput.MergeAttribute("value", group.Sid);

         TagBuilder divBuilder = new TagBuilder("div");
         divBuilder.AddCssClass(actionSectionCssClass);
         
         TagBuilder ulBuilder = new TagBuilder("ul");

         TagBuilder liMessageBuilder = new TagBuilder("li");

         // Both message spans start hidden with display:none. Their ids derive from the property
         // name, for example "AdminGroup-success" and "AdminGroup-error".
         TagBuilder aMessageSuccessBuilder = new TagBuilder("span");
         aMessageSuccessBuilder.MergeAttribute("id", string.Format("{0}-success", metaData.PropertyName));
         aMessageSuccessBuilder.MergeAttribute("style", "display:none");
         aMessageSuccessBuilder.AddCssClass("ad-lookup-success");

         TagBuilder aMessageErrorBuilder = new TagBuilder("span");
         aMessageErrorBuilder.MergeAttribute("id", string.Format("{0}-error", metaData.PropertyName));
         aMessageErrorBuilder.MergeAttribute("style", "display:none");
         aMessageErrorBuilder.AddCssClass("ad-lookup-error");

         TagBuilder liBuilder = new TagBuilder("li");

         // The two link ids are fixed strings and do not depend on the property name. SetInnerText
         // HTML-encodes the labels.
         TagBuilder aBrowseActionBuilder = new TagBuilder("a");
         aBrowseActionBuilder.MergeAttribute("id", "browse-groups-action");
         aBrowseActionBuilder.MergeAttribute("href", "javascript:void(0);");
         aBrowseActionBuilder.SetInnerText(labelBrowse);
         
         TagBuilder aCheckGroupActionBuilder = new TagBuilder("li");

         TagBuilder aCheckGroupNameActionBuilder = new TagBuilder("a");
         aCheckGroupNameActionBuilder.MergeAttribute("id", "check-group-name-action");
         aCheckGroupNameActionBuilder.MergeAttribute("href", "javascript:void(0);");
         aCheckGroupNameActionBuilder.SetInnerText(labelCheckName);

         // Builds the markup from the inside out: message spans go into the first li, and each
         // link goes into its own li. All three li go into the ul, then into the action div, and
         // finally come after both inputs in the outer div.
         liMessageBuilder.InnerHtml = aMessageSuccessBuilder.ToString();
         liMessageBuilder.InnerHtml += aMessageErrorBuilder.ToString();
         liBuilder.InnerHtml = aBrowseActionBuilder.ToString();
         aCheckGroupActionBuilder.InnerHtml = aCheckGroupNameActionBuilder.ToString();
         ulBuilder.InnerHtml = liMessageBuilder.ToString();
         ulBuilder.InnerHtml += liBuilder.ToString();
         ulBuilder.InnerHtml += aCheckGroupActionBuilder.ToString();
         
         divBuilder.InnerHtml = ulBuilder.ToString();

         builder.InnerHtml = input.ToString();
         builder.InnerHtml += innerInput.ToString();
         builder.InnerHtml += divBuilder.ToString();

         return MvcHtmlString.Create(builder.ToString());
      }

      #endregion
   }
}
