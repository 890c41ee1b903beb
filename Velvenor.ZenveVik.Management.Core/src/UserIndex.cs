/*
 * Holds a flattened, searchable copy of a user. The list values are packed into tab-delimited
 * strings and then merged with the name fields into SearchKey. The constructor builds the key from
 * the values it is given. CreateIndex first rebuilds PrimaryDevice and ADGroup from the inherited
 * lists and then rebuilds the key, so the key reflects the latest values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserIndex : UserItem
    {
        /// <summary>
        /// A tab delimits every packed entry and every search key term.
        /// </summary>
        private const string Separator = "\t";

        public UserIndex()
        { }

        public UserIndex(int resourceID, string fullName, string userName, string domainName, string uniqueUserName, string ouPath, string adGroup, string primaryDevice,
            string userGroup, List<UserGroup> userGroups)
        {
            this.ResourceID = resourceID;
            this.FullName = fullName;
            this.UserName = userName;
            this.DomainName = domainName;
            this.UniqueUserName = uniqueUserName;
            this.OUPath = ouPath;
            this.ADGroup = adGroup;
            this.PrimaryDevice = primaryDevice;
            this.UserGroup = userGroup;
            this.UserGroups = userGroups;
            // The key is built from ADGroup and PrimaryDevice exactly as passed in, with no comma
            // splitting.
            CreateSearchKey();
        }

        public string ADGroup
        {
            get;
            set;
        }

        public string PrimaryDevice
        {
            get;
            set;
        }

        public string UserGroup
        {
            get;
            set;
        }

        public IEnumerable<UserGroup> UserGroups
        {
            get;
            set;
        }

        public IEnumerable<string> UserGroupNames
        {
            get;
            set;
        }

        public string SearchKey
        {
            get;
            set;
        }

        /// <summary>
        /// Wraps the joined items in tabs on both sides. Example: ["A", "B"] gives "\tA\tB\t". A
        /// null or empty sequence gives an empty string.
        /// </summary>
        public static string ItemsToString(IEnumerable<string> items)
        {
            if (items == null)
            {
                return string.Empty;
            }

            if (!items.Any())
            {
                return string.Empty;
            }

            return Separator + String.Join(Separator, items) + Separator;
        }

        /// <summary>
        /// Order matters: ADGroup is split on commas before it is overwritten with its tab form.
        /// Example: "A,B" becomes ADGroups ["A", "B"] and then ADGroup "\tA\tB\t".
        /// </summary>
        public void CreateIndex()
        {
            this.PrimaryDevice = ItemsToString(this.PrimaryDeviceNames);
            this.ADGroups = this.ADGroup.Split(',');
            this.ADGroup = ItemsToString(this.ADGroups);
            CreateSearchKey();
        }

        /// <summary>
        /// Concatenates the non-empty name fields, each followed by a tab, then puts a leading tab
        /// before them.
        /// </summary>
        private void CreateSearchKey()
        {
            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrEmpty(this.FullName))
            {
                builder.Append(this.FullName);
                builder.Append(Separator);
            }

            if (!string.IsNullOrEmpty(this.UserName))
            {
                builder.Append(this.UserName);
                builder.Append(Separator);
            }

            if (!string.IsNullOrEmpty(this.DomainName))
            {
                builder.Append(this.DomainName);
                builder.Append(Separator);
            }

            if (!string.IsNullOrEmpty(this.OUPath))
            {
                builder.Append(this.OUPath);
                builder.Append(Separator);
            }

            if (builder.Length > 0)
            {
                builder.Insert(0, Separator);
            }

            if (!string.IsNullOrEmpty(this.ADGroup))
            {
                // The builder already ends in a tab, so the leading tab of the packed value is
                // trimmed to avoid an empty term. Example: "\tAnn\t" plus "\tA\tB\t" gives
                // "\tAnn\tA\tB\t".
                builder.Append(builder.Length > 0 ? this.ADGroup.TrimStart(Separator.ToCharArray()) : this.ADGroup);
            }

            if (!string.IsNullOrEmpty(this.PrimaryDevice))
            {
                builder.Append(builder.Length > 0 ? this.PrimaryDevice.TrimStart(Separator.ToCharArray()) : this.PrimaryDevice);
            }

            if (!string.IsNullOrEmpty(this.UserGroup))
            {
                builder.Append(builder.Length > 0 ? this.UserGroup.TrimStart(Separator.ToCharArray()) : this.UserGroup);
            }

            this.SearchKey = builder.ToString();
        }
    }
}
