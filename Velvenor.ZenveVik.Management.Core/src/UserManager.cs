using System.Security.Principal;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Facade that hands each call to a reader or the modifier; it holds no state of its own beyond
    /// these three collaborators.
    /// </summary>
    public class UserManager : IUserManagerInternal
    {
        private readonly IUserReader userReader;
        private readonly IUserInfoReader userInfoReader;
        private readonly IUserModifier userModifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserManager"/> class.
        /// </summary>
        /// <param name="userReader">The user reader.</param>
        /// <param name="userInfoReader">The user info reader.</param>
        /// <param name="userModifier">The user modifier.</param>
        public UserManager(IUserReader userReader, IUserInfoReader userInfoReader, IUserModifier userModifier)
        {
            // All three collaborators are required; failing here keeps a null from surfacing later
            // as a NullReferenceException inside a call.
            if (userReader == null)
            {
                throw new System.ArgumentNullException("userReader");
            }

            if (userInfoReader == null)
            {
                throw new System.ArgumentNullException("userInfoReader");
            }

            if (userModifier == null)
            {
                throw new System.ArgumentNullException("userModifier");
            }

            this.userReader = userReader;
            this.userInfoReader = userInfoReader;
            this.userModifier = userModifier;
        }

        /// <summary>
        /// Gets a list of users.
        /// </summary>
        /// <param name="identity">The user's identity.</param>
        /// <param name="dataRequest">The options that determine which users to select.</param>
        /// <returns>
        /// A list of users.
        /// </returns>
        public ListResult<User> ListUsers(WindowsIdentity identity, DataRequest dataRequest = null)
        {
            // A null dataRequest is passed through unchanged, so the reader decides what an
            // unfiltered list means.
            return this.userReader.ListUsers(identity, dataRequest);
        }

        /// <summary>
        /// Gets the user with the specified ID.
        /// </summary>
        /// <param name="resourceID">The ID of the user.</param>
        /// <param name="identity">The identity of the user requesting the user.</param>
        /// <returns>
        /// The user.
        /// </returns>
        public User GetUser(int resourceID, WindowsIdentity identity)
        {
            return this.userReader.GetUser(resourceID, identity);
        }

        /// <summary>
        /// Gets a list of user infos
        /// </summary>
        /// <param name="identity">The user's identity.</param>
        /// <param name="dataRequest">The options that determine which user infos to select.</param>
        /// <returns>
        /// A list of user infos.
        /// </returns>
        public ListResult<UserInfo> ListUserInfos(WindowsIdentity identity, DataRequest dataRequest = null)
        {
            return this.userInfoReader.ListUserInfos(identity, dataRequest);
        }

        /// <summary>
        /// Counts through the user info reader rather than by listing users.
        /// </summary>
        public int GetUserCount()
        {
            return userInfoReader.GetUserCount();
        }

        /// <summary>
        /// Any failure arrives wrapped in a general Exception by the modifier, with the cause as
        /// the inner exception.
        /// </summary>
        public void UpdateUser(User user, WindowsIdentity identity)
        {
            userModifier.UpdateUser(user, identity);
        }
    }
}
