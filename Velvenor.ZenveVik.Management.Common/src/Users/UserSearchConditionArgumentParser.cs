/*
 * Maps property names to UserFilterProperty values, ignoring case and treating "Name" as an alias
 * for UserName, and builds Filter objects from name/value pairs. Every builder resolves the name
 * through ResolveUserFilterPropertyName against one static dictionary that all instances share, so
 * unknown names yield null or an empty string instead of an exception. The overridden CreateFilter
 * always produces a wildcard filter, and CreateRegexFilter is a separate public route to regex
 * matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Common.Users
{
    public class UserSearchConditionArgumentParser : AbstractSearchConditionArgumentParser
    {
        static UserSearchConditionArgumentParser instance;

        /// <summary>
        /// Keys are each enum member's name plus the "Name" alias, compared case-insensitively, so
        /// "username" and "USERNAME" resolve alike.
        /// </summary>
        static Dictionary<string, UserFilterProperty> properties;

        static UserSearchConditionArgumentParser()
        {
            properties = new Dictionary<string, UserFilterProperty>(StringComparer.InvariantCultureIgnoreCase);
            foreach (UserFilterProperty item in Enum.GetValues(typeof(UserFilterProperty)).Cast<UserFilterProperty>())
            {
                properties.Add(item.ToString(), item);
            }

            // Added after the enum names so "Name" maps to UserName and also appears in
            // PropertyNames.
            properties.Add("Name", UserFilterProperty.UserName);
        }

        public UserSearchConditionArgumentParser()
        {
        }

        /// <summary>
        /// Created on first read and reused on later reads.
        /// </summary>
        public static UserSearchConditionArgumentParser Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserSearchConditionArgumentParser();
                }

                return instance;
            }
        }

        public ICollection<string> PropertyNames
        {
            get
            {
                // SearchKey is left out of the listed names, although
                // ResolveUserFilterPropertyName still accepts it, and the "Name" alias stays in.
                IEnumerable<string> source = properties.Keys
                    .Except(new List<string> { UserFilterProperty.SearchKey.ToString() });
                return source
                    .OrderBy(x => x)
                    .ToList();
            }
        }

        public Filter CreateRegexFilter(string propertyName, string propertyValue, bool ignoreCase = true)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            if (string.IsNullOrEmpty(propertyValue))
            {
                throw new ArgumentException("propertyValue is null or empty");
            }

            // A null name was rejected above, and an empty or unknown name resolves to null,
            // giving a null filter.
            UserFilterProperty? prop = ResolveUserFilterPropertyName(propertyName);
            if (prop.HasValue == false)
            {
                return null;
            }

            FilterOption filterOption = FilterOption.IsRegexMatch;
            // These four properties match against a list of values, so they get
            // RegexMatchValueList, and every other property gets IsRegexMatch.
            if (prop == UserFilterProperty.SearchKey || prop == UserFilterProperty.ADGroup || prop == UserFilterProperty.PrimaryDevice || prop == UserFilterProperty.UserGroup)
            {
                filterOption = FilterOption.RegexMatchValueList;
            }

            // PropertyName takes the canonical enum name, so passing "name" yields a filter on
            // "UserName".
            return new Filter() { PropertyName = prop.ToString(), Value = propertyValue, IgnoreCase = ignoreCase, Option = filterOption };
        }

        protected override Filter CreateFilter(string propertyName, string propertyValue, FilterOption? filterOption, bool ignoreCase)
        {
            // The filterOption argument is ignored, and the option comes from the resolved
            // property instead.
            return CreateWildcardFilter(propertyName, propertyValue, ignoreCase);
        }

        protected override string GetDefaultPropertyName()
        {
            return UserFilterProperty.SearchKey.ToString();
        }

        protected override string ResolvePropertyName(string propertyName)
        {
            UserFilterProperty? prop = ResolveUserFilterPropertyName(propertyName);
            if (prop.HasValue == false)
            {
                // An empty string, not null, signals an unknown or empty name to the caller.
                return String.Empty;
            }

            return prop.ToString();
        }

        private Filter CreateWildcardFilter(string propertyName, string propertyValue, bool ignoreCase = true)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            if (string.IsNullOrEmpty(propertyValue))
            {
                throw new ArgumentException("propertyValue is null or empty");
            }

            UserFilterProperty? prop = ResolveUserFilterPropertyName(propertyName);
            if (prop.HasValue == false)
            {
                return null;
            }

            var filterOption = FilterOption.IsWildcardMatch;
            object value = null;
            if (prop == UserFilterProperty.SearchKey || prop == UserFilterProperty.ADGroup || prop == UserFilterProperty.PrimaryDevice || prop == UserFilterProperty.UserGroup)
            {
                filterOption = FilterOption.ContainsPattern;
            }

            // SearchKey values are wrapped in wildcards on both ends, for example "smith" becomes
            // "*smith*", "*smith" becomes "*smith*", and "*" stays "*".
            if (prop == UserFilterProperty.SearchKey)
            {
                var newpropertyValue = !propertyValue.StartsWith("*") ? "*" + propertyValue : propertyValue;
                newpropertyValue = !newpropertyValue.EndsWith("*") ? newpropertyValue + "*" : newpropertyValue;
                propertyValue = newpropertyValue;
            }

            // ResourceID replaces any earlier option with Equal and stores an int, not the text.
            if (prop == UserFilterProperty.ResourceID)
            {
                int resourceID;

                // The TryParse result is not checked, so "abc" leaves resourceID at 0 and yields
                // an Equal filter on 0.
                int.TryParse(propertyValue, out resourceID);
                filterOption = FilterOption.Equal;
                value = resourceID;
            }
            else
            {
                value = propertyValue;
            }

            return new Filter() { PropertyName = prop.ToString(), Value = value, IgnoreCase = ignoreCase, Option = filterOption };
        }

        /// <summary>
        /// Returns null for a null, empty or unrecognised name, and otherwise the dictionary's enum
        /// value.
        /// </summary>
        private UserFilterProperty? ResolveUserFilterPropertyName(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            if (properties.ContainsKey(propertyName) == false)
            {
                return null;
            }

            return properties[propertyName];
        }
    }
}
