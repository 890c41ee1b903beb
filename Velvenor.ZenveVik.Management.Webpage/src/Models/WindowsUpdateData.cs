/*
 * Web model of a single Windows update. ConvertFromServiceObject copies the identifiers, texts,
 * dates and flags, and maps classification, severity and state to webpage enums. Several read-only
 * properties turn those fields into display values, such as a localized description for each enum,
 * a numeric state index and a group membership count. Grids can then bind to plain strings and
 * numbers instead of enums and collections.
 */
using System;
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public class WindowsUpdateData
	{
		public int ConfigurationItemID { get; set; }

		[LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
		public string Name { get; set; }

		/// <summary>
		/// The converter assigns the service object's collection reference directly, so this model
		/// and the service object share the same collection instance.
		/// </summary>
		[LocalizedDisplayName("UPDATE_GROUP_MEMBERSHIPS", NameResourceType = typeof(NameStrings))]
		public ICollection<string> UpdateGroupNames { get; set; }

		[LocalizedDisplayName("UPDATE_GROUP_MEMBERSHIPS", NameResourceType = typeof(NameStrings))]
		public int UpdateGroupMembershipCount
		{
			// Count is read directly, so UpdateGroupNames must be set before this property is
			// used. A null collection throws NullReferenceException.
			get { return UpdateGroupNames.Count; }
		}

		[LocalizedDisplayName("VENDOR", NameResourceType = typeof(NameStrings))]
		public string VendorName { get; set; }

		[LocalizedDisplayName("ARTICLE_ID", NameResourceType = typeof(NameStrings))]
		public string ArticleID { get; set; }

		[LocalizedDisplayName("BULLETIN_ID", NameResourceType = typeof(NameStrings))]
		public string BulletinID { get; set; }

		[LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
		public string Description { get; set; }

		[LocalizedDisplayName("INFO_LINK", NameResourceType = typeof(NameStrings))]
		public string InfoUrl { get; set; }

		[LocalizedDisplayName("CLASSIFICATION", NameResourceType = typeof(NameStrings))]
		public WindowsUpdateClassification Classification { get; set; }

		[LocalizedDisplayName("CLASSIFICATION", NameResourceType = typeof(NameStrings))]
		public string ClassificationDescription
		{
			get { return Classification.ToDescription(); }
		}

		[LocalizedDisplayName("SEVERITY", NameResourceType = typeof(NameStrings))]
		public WindowsUpdateSeverity Severity { get; set; }

		[LocalizedDisplayName("STATE", NameResourceType = typeof(NameStrings))]
		public string SeverityDescription
		{
			get { return Severity.ToDescription(); }
		}

		[LocalizedDisplayName("DATE_RELEASED_OR_REVISED", NameResourceType = typeof(NameStrings))]
		public DateTime DateReleasedOrRevised { get; set; }

		[LocalizedDisplayName("LAST_STATE_TIME", NameResourceType = typeof(NameStrings))]
		public DateTime LastStatusCheckTime { get; set; }

		/// <summary>
		/// Nullable, so an update with no recorded error carries null instead of a code.
		/// </summary>
		[LocalizedDisplayName("ERROR_CODE", NameResourceType = typeof(NameStrings))]
		public int? LastErrorCode { get; set; }

		[LocalizedDisplayName("STATE", NameResourceType = typeof(NameStrings))]
		public WindowsUpdateState State { get; set; }

		[LocalizedDisplayName("STATE", NameResourceType = typeof(NameStrings))]
		public string StateDescription
		{
			get { return State.ToDescription(); }
		}

		/// <summary>
		/// Integer division groups State values in blocks of a thousand. A state with underlying
		/// value 2005 gives 2, and one with 999 gives 0, so all states in the same block share one
		/// index.
		/// </summary>
		public int StateIndex
		{
			get { return ((int) State)/1000; }
		}


		public bool Installed { get; set; }

		public bool Deployed { get; set; }

		public static WindowsUpdateData ConvertFromServiceObject(Common.WindowsUpdates.WindowsUpdateData serviceObj)
		{
			// Null input throws ArgumentNullException instead of yielding a default model.
			if (serviceObj == null)
			{
				throw new ArgumentNullException("The Service Object \"Common.WindowsUpdateData serviceObj\"can not be null");
			}
			return new WindowsUpdateData
			{
				ConfigurationItemID = serviceObj.ConfigurationItemID,
				Name = serviceObj.Name,
				UpdateGroupNames = serviceObj.UpdateGroupNames,
				VendorName = serviceObj.VendorName,
				ArticleID = serviceObj.ArticleID,
				BulletinID = serviceObj.BulletinID,
				Description = serviceObj.Description,
				InfoUrl = serviceObj.InfoUrl,
				Classification = EnumConverter.ConvertToWebpageEnum(serviceObj.Classification),
				Severity = EnumConverter.ConvertToWebpageEnum(serviceObj.Severity),
				DateReleasedOrRevised = serviceObj.DateReleasedOrRevised,
				LastStatusCheckTime = serviceObj.LastStatusCheckTime,
				LastErrorCode = serviceObj.LastErrorCode,
				State = EnumConverter.ConvertToWebpageEnum(serviceObj.State),
				Installed = serviceObj.Installed,
				Deployed = serviceObj.Deployed
			};
		}
	}
}
