/*
 * Declares list, get, add, update and delete for profiles, where AddProfile returns an int and
 * update and delete return a bool.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IProfileManagerInternal
  {
    ICollection<Profile> ListProfiles();

    Profile GetProfile(int profileID);

    int AddProfile(Profile profile);

    bool UpdateProfile(Profile profile);

    bool DeleteProfile(int profileID);
  }
}
