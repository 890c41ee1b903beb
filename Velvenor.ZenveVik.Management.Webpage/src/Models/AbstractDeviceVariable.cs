/*
 * Base class for the device variable definitions edited in the web UI. It holds the name, display
 * text, description, flags and ordering that every variable kind shares. Each subclass supplies
 * its fixed data type and its own check of a raw string value. Validation attributes on the
 * properties supply both the limits and the localized error messages.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public abstract class AbstractDeviceVariable
	{
		/// <summary>
		/// New variables start out optional, editable and hidden from the grid, and callers can
		/// overwrite these values after construction.
		/// </summary>
		protected AbstractDeviceVariable()
		{
			Required = false;
			Editable = true;
			ShowInGrid = false;
		}

		[LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
		public int ID { get; set; }

		public Guid Guid { get; set; }

		/// <summary>
		/// RegularExpressionAttribute requires the whole value to match. A name is therefore 1 to
		/// 255 characters, starts with an ASCII letter and continues with letters, digits,
		/// underscores or hyphens. For example, "Site-01" passes and "1Site" fails.
		/// </summary>
		[Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
		[RegularExpression(@"[A-Za-z]([A-Za-z0-9_]|-){0,254}", ErrorMessageResourceName = "VARIABLE_NAME", ErrorMessageResourceType = typeof(ValidationStrings))]
		[LocalizedDisplayName("VARIABLE_NAME", NameResourceType = typeof(NameStrings))]
		public string VariableName { get; set; }

		/// <summary>
		/// AllowHtml lets MVC request validation accept markup characters in this free-text field
		/// and in Description.
		/// </summary>
		[Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
		[StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
		[LocalizedDisplayName("VARIABLE_DISPLAY_NAME", NameResourceType = typeof(NameStrings))]
		[AllowHtml]
		public string VariableDisplayName { get; set; }

		[StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
		[LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
		[AllowHtml]
		public string Description { get; set; }

		[LocalizedDisplayName("REQUIRED", NameResourceType = typeof(NameStrings))]
		public bool Required { get; set; }

		[LocalizedDisplayName("EDITABLE", NameResourceType = typeof(NameStrings))]
		public bool Editable { get; set; }

		[LocalizedDisplayName("SHOWINGRID", NameResourceType = typeof(NameStrings))]
		public bool ShowInGrid { get; set; }

		[LocalizedDisplayName("DATA_TYPE", NameResourceType = typeof(NameStrings))]
		public abstract DeviceVariableDataType DataType { get; }


		/// <summary>
		/// The type is nullable, so a variable can exist without an explicit position.
		/// </summary>
		public int? SortOrder { get; set; }

		/// <summary>
		/// Checks a raw string against the subclass's data type. The bool reports success, and
		/// valueFormed receives the value as the subclass forms it.
		/// </summary>
		public abstract bool ValidateStringValue(string value, out string valueFormed);
	}
}
