/*
 * Web model for a software collection type. ConvertFromServiceObject copies the service fields and
 * maps the member type enum. It also uses the current principal to decide whether the edit and
 * delete actions are shown, and builds a selectable list of correlation keys from the group names
 * in the install pattern. ConvertToServiceObject sends the fields back with the labels of the
 * options marked selected. The option list therefore carries the chosen keys through the round
 * trip.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Claims;
using System.Web.Mvc;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using ServiceSoftwareCollectionType = Velvenor.ZenveVik.Management.Common.Software.SoftwareCollectionType;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public class SoftwareCollectionType
	{
		public SoftwareCollectionType()
		{
			// Empty option list so a freshly created model can be enumerated;
			// ConvertFromServiceObject replaces it with keys parsed from the patterns.
			CorrelationKeyOptions = new List<CorrelationKeyOption>();
		}

		public int ID { get; set; }

		[LocalizedDisplayName("MEMBER_TYPE", NameResourceType = typeof(NameStrings))]
		public MemberType MemberType { get; set; }

		[LocalizedDisplayName("MEMBER_TYPE", NameResourceType = typeof(NameStrings))]
		public string MemberTypeDescription
		{
			get { return MemberType.ToDescription(); }
		}

		[Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
		[StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
		[LocalizedDisplayName("SOFTWARE_LABEL", NameResourceType = typeof(NameStrings))]
		public string SoftwareLabel { get; set; }

		/// <summary>
		/// AllowHtml is needed because regex patterns with named groups contain '&lt;' and '&gt;',
		/// which MVC request validation would otherwise reject as markup.
		/// </summary>
		[Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
		[StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
		[LocalizedDisplayName("REGEX_INSTALL_COLLECTION", NameResourceType = typeof(NameStrings))]
		[AllowHtml]
		public string RegexInstallCollection { get; set; }

		[Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
		[StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
		[LocalizedDisplayName("REGEX_UNINSTALL_COLLECTION", NameResourceType = typeof(NameStrings))]
		[AllowHtml]
		public string RegexUninstallCollection { get; set; }

		/// <summary>
		/// RequiredAttribute only rejects null for values that are not strings, so an empty option
		/// list still passes validation.
		/// </summary>
		[Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
		public ICollection<CorrelationKeyOption> CorrelationKeyOptions { get; set; }

		/// <summary>
		/// The action states have private setters and are fixed at conversion time from the
		/// permissions of the principal current at that moment.
		/// </summary>
		public PageActionState EditActionState { get; private set; }

		public PageActionState DeleteActionState { get; private set; }

		public static SoftwareCollectionType ConvertFromServiceObject(ServiceSoftwareCollectionType serviceObject)
		{
			// Each resource check runs against ClaimsPrincipal.Current, so the result depends on
			// the principal attached to the thread during conversion. A denied action becomes
			// Hidden rather than Disabled.
			var editActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "SoftwareCollectionType_Edit")
				? PageActionState.Enabled
				: PageActionState.Hidden;

			var deleteActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "SoftwareCollectionType_Delete")
				? PageActionState.Enabled
				: PageActionState.Hidden;

			return new SoftwareCollectionType
			{
				ID = serviceObject.ID,
				MemberType = EnumConverter.ConvertToWebpageEnum(serviceObject.MemberType),
				SoftwareLabel = serviceObject.SoftwareLabel,
				RegexInstallCollection = serviceObject.RegexInstallCollection,
				RegexUninstallCollection = serviceObject.RegexUninstallCollection,
				CorrelationKeyOptions = GetCorrelationKeyOptions(
					serviceObject.RegexInstallCollection,
					serviceObject.RegexUninstallCollection,
					serviceObject.CorrelationKeys),
				EditActionState = editActionState,
				DeleteActionState = deleteActionState
			};
		}

		public ServiceSoftwareCollectionType ConvertToServiceObject() {
			// Only options whose Selected is true are returned, as their labels. The Where/Select
			// query is deferred and runs when the service object's CorrelationKeys is enumerated.
			return new ServiceSoftwareCollectionType
			{
				ID = ID,
				MemberType = EnumConverter.ConvertToServiceEnum( MemberType ),
				SoftwareLabel = SoftwareLabel,
				RegexInstallCollection = RegexInstallCollection,
				RegexUninstallCollection = RegexUninstallCollection,
				CorrelationKeys =
					CorrelationKeyOptions.Where( x => x.Selected == true ).Select( x => x.Label )
			};
		}

		/// <summary>
		/// Splits the pattern on '&gt;' and takes the text after the first '&lt;' in each piece.
		/// For "(?&lt;name&gt;.+)_(?&lt;ver&gt;\d+)" the pieces are "(?&lt;name", ".+)_(?&lt;ver"
		/// and "\d+)", which give the keys "name" and "ver". Each key becomes an option, and its
		/// Selected flag records whether correlationKeys already contains it.
		/// </summary>
		private static ICollection<CorrelationKeyOption> GetCorrelationKeyOptions(
			string regexInstallCollection,
			string regexUninstallCollection,
			IEnumerable<string> correlationKeys)
		{
			var installKeys = regexInstallCollection.Split( '>' );
			var uninstallKeys = regexUninstallCollection.Split( '>' );

			var allKeys = new List<string>( installKeys.Length );

			foreach( var s in installKeys ) {
				if(s.Contains('<')) {
					allKeys.Add(s.Substring(s.IndexOf('<') + 1));
				}
			}

			var correlationKeyOptions = new List<CorrelationKeyOption>();
			// Options follow the order of the install pattern's pieces, so the list order matches
			// the group order in that pattern. A key that appears twice produces two options.
			foreach( var s in installKeys ) {
				if(!s.Contains('<')) continue;

				var keyName = s.Substring( s.IndexOf( '<' ) + 1 );
				if(!allKeys.Contains(keyName)) continue;

				// Contains compares with the default, case-sensitive string equality, so "Name"
				// does not select "name".
				var selected = correlationKeys.Contains(keyName);

				correlationKeyOptions.Add(new CorrelationKeyOption {
					Label = keyName,
					Selected = selected
				});
			}

			return correlationKeyOptions;
		}
	}
}
