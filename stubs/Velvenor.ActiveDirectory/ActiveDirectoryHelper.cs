// Stand-in for Velvenor.ActiveDirectory, which can't be had here (no Active Directory on this
// machine): the directory is a small fixed list of the built-in local groups and their
// well-known SIDs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ActiveDirectory
{
    public class Group
    {
        public string Name { get; set; }

        public string Sid { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class ActiveDirectoryHelper
    {
        private static readonly Group[] Groups =
        {
            new Group { Name = @"BUILTIN\Administrators", Sid = "S-1-5-32-544" },
            new Group { Name = @"BUILTIN\Users", Sid = "S-1-5-32-545" },
            new Group { Name = @"BUILTIN\Guests", Sid = "S-1-5-32-546" },
            new Group { Name = @"BUILTIN\Power Users", Sid = "S-1-5-32-547" },
            new Group { Name = @"BUILTIN\Account Operators", Sid = "S-1-5-32-548" },
            new Group { Name = @"BUILTIN\Backup Operators", Sid = "S-1-5-32-551" },
            new Group { Name = @"BUILTIN\Remote Desktop Users", Sid = "S-1-5-32-555" }
        };

        /// <summary>
        /// The group of that name (case ignored), or null.
        /// </summary>
        public static Group CheckGroupName(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return null;
            }
            return Copy(Groups.FirstOrDefault(g => string.Equals(g.Name, groupName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Groups whose name contains the search text ('*' wildcards are dropped; empty finds
        /// all), at most maxResults of them.
        /// </summary>
        public static List<Group> FindGroups(string searchString, int maxResults)
        {
            var text = (searchString ?? string.Empty).Replace("*", string.Empty);
            return Groups.Where(g => g.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(maxResults)
                .Select(Copy)
                .ToList();
        }

        public static Group FindGroupBySid(string sid)
        {
            return Copy(Groups.FirstOrDefault(g => string.Equals(g.Sid, sid, StringComparison.OrdinalIgnoreCase)));
        }

        private static Group Copy(Group group)
        {
            return group == null ? null : new Group { Name = group.Name, Sid = group.Sid };
        }
    }
}
