/*
 * Converts software collection groups and their conditions between the data-access entities and
 * the permission-layer types, and checks whether a group name is already taken. Group conversion
 * builds nested lists by mapping each condition and connected profile, so the entity's
 * SoftwareCollectionCondition and Profile collections must be reachable when it runs. Conditions
 * store their member types as an int CollectionType, which maps to MemberTypeFlags in both
 * directions.
 */
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;
using System.Linq;
using SoftwareCollectionGroup = Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroup;
using SoftwareCollectionCondition = Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionCondition;
using SoftwareCollectionGroupEntity = Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup;
using SoftwareCollectionConditionEntity = Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionCondition;

namespace Velvenor.ZenveVik.Management.Core
{
    internal static class SoftwareCollectionGroupExtension
    {
        public static SoftwareCollectionGroupInfo ToSoftwareCollectionGroupInfo(this SoftwareCollectionGroupEntity softwareCollectionGroupEntity)
        {
            var softwareCollectionGroupInfo = new SoftwareCollectionGroupInfo()
            {
                ID = softwareCollectionGroupEntity.ID,
                Name = softwareCollectionGroupEntity.Name,
                Description = softwareCollectionGroupEntity.Description
            };

            return softwareCollectionGroupInfo;
        }

        public static SoftwareCollectionGroup ToSoftwareCollectionGroup(this SoftwareCollectionGroupEntity softwareCollectionGroupEntity)
        {
            // ToList materializes both lists, so the result holds its own mapped objects rather
            // than a lazy view over the entity's collections.
            var device = new SoftwareCollectionGroup()
            {
                ID = softwareCollectionGroupEntity.ID,
                Name = softwareCollectionGroupEntity.Name,
                Description = softwareCollectionGroupEntity.Description,
                Conditions = softwareCollectionGroupEntity.SoftwareCollectionCondition.Select(x => x.ToSoftwareCollectionCondition()).ToList(),
                ConnectedProfiles = softwareCollectionGroupEntity.Profile.Select(x => x.ToProfileInfo()).ToList()
            };

            return device;
        }

        public static SoftwareCollectionCondition ToSoftwareCollectionCondition(this SoftwareCollectionConditionEntity softwareCollectionConditionEntity)
        {
            // Starts empty and adds only the User and Device bits found in CollectionType; any
            // other bits in the stored int are dropped.
            var memberTypeFlags = MemberTypeFlags.None;

            var collectionType = softwareCollectionConditionEntity.CollectionType;
            // Bit test: the flag counts as set when masking leaves exactly its value, so a
            // CollectionType carrying both bits yields User | Device.
            if ((collectionType & (int)MemberTypeFlags.User) == (int)MemberTypeFlags.User)
            {
                memberTypeFlags |= MemberTypeFlags.User;
            }
            if ((collectionType & (int)MemberTypeFlags.Device) == (int)MemberTypeFlags.Device)
            {
                memberTypeFlags |= MemberTypeFlags.Device;
            }

            var softwareCollectionCondition = new SoftwareCollectionCondition()
            {
                ID = softwareCollectionConditionEntity.ID,
                MemberTypeFlags = memberTypeFlags,
                Pattern = softwareCollectionConditionEntity.Pattern
            };

            return softwareCollectionCondition;
        }

        public static SoftwareCollectionConditionEntity ToSoftwareCollectionConditionEntity(this SoftwareCollectionCondition softwareCollectionCondition)
        {
            // The whole flag value is cast to int, so this direction keeps every bit; ID is not
            // carried over to the new entity.
            var softwareCollectionConditionEntity = new SoftwareCollectionConditionEntity()
            {
                CollectionType = (int)softwareCollectionCondition.MemberTypeFlags,
                Pattern = softwareCollectionCondition.Pattern
            };

            return softwareCollectionConditionEntity;
        }

        public static bool IsNameExisting(this SoftwareCollectionGroup softwareCollectionGroup, ZenveVikEntities context)
        {
            // Compares names ignoring case and skips the row with the group's own ID, so saving an
            // existing group under its current name isn't reported as a clash, while a group whose
            // ID matches no row is checked against all of them.
            return context.SoftwareCollectionGroup
                .Where(x => x.Name.Equals(softwareCollectionGroup.Name, System.StringComparison.InvariantCultureIgnoreCase) && x.ID != softwareCollectionGroup.ID)
                .Count() > 0;
        }
    }
}
