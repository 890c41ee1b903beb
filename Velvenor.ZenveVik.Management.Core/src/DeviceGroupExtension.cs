/*
 * Converts device groups and their conditions between the data-access entities and the permission
 * model types, and checks a group name against the database context. ToDeviceGroup builds the full
 * model by passing each stored condition through ToCondition. ToConditionEntity does the reverse
 * for saving. ToDeviceGroupInfo yields only the summary fields.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Linq;
    using Common.Permissions;
    using DataAccess;

    internal static class DeviceGroupExtension
    {
        /// <summary>
        /// Copies only ID, Name and Description. Conditions and connected profiles are left out, so
        /// listings need not load them.
        /// </summary>
        public static DeviceGroupInfo ToDeviceGroupInfo(this DataAccess.DeviceGroup deviceGroupEntity)
        {
            return new DeviceGroupInfo()
            {
                ID = deviceGroupEntity.ID,
                Name = deviceGroupEntity.Name,
                Description = deviceGroupEntity.Description
            };
        }

        /// <summary>
        /// If any stored condition has a Type with no matching case, ToCondition throws and the
        /// whole group fails to convert.
        /// </summary>
        public static Common.Permissions.DeviceGroup ToDeviceGroup(this DataAccess.DeviceGroup deviceGroupEntity)
        {
            return new Common.Permissions.DeviceGroup()
            {
                ID = deviceGroupEntity.ID,
                Name = deviceGroupEntity.Name,
                Description = deviceGroupEntity.Description,
                Conditions = deviceGroupEntity.Condition.Select(x => ToCondition(x)).ToList(),
                ConnectedProfiles = deviceGroupEntity.Profile.Select(x => x.ToProfileInfo()).ToList()
            };
        }

        /// <summary>
        /// Returns true when a group with a different ID already uses the same name, ignoring case.
        /// Example: if group 5 is renamed to "LAB" while group 7 is named "Lab", the result is
        /// true. If group 7 itself is renamed to "LAB", the result is false, because its own row is
        /// excluded by the ID check.
        /// </summary>
        public static bool IsNameExisting(this Common.Permissions.DeviceGroup deviceGroup, ZenveVikEntities context)
        {
            return context.DeviceGroup.Count(dt => dt.Name.Equals(deviceGroup.Name, StringComparison.InvariantCultureIgnoreCase)
                && dt.ID != deviceGroup.ID) > 0;
        }

        /// <summary>
        /// The entity stores the condition type as an int, which is cast to ConditionType. Name is
        /// read only for variable conditions, where it becomes VariableName. Any other value throws
        /// ArgumentException, and the message shows the raw number.
        /// </summary>
        public static AbstractCondition ToCondition(this Condition conditionEntity)
        {
            switch ((ConditionType)(conditionEntity.Type))
            {
                case ConditionType.DeviceVariableCondition:
                    return new DeviceVariableCondition()
                    {
                        ID = conditionEntity.ID,
                        VariableName = conditionEntity.Name,
                        Pattern = conditionEntity.Pattern
                    };
                case ConditionType.DeviceNameCondition:
                    return new DeviceNameCondition()
                    {
                        ID = conditionEntity.ID,
                        Pattern = conditionEntity.Pattern
                    };
                case ConditionType.DeviceTypeNameCondition:
                    return new DeviceTypeNameCondition()
                    {
                        ID = conditionEntity.ID,
                        Pattern = conditionEntity.Pattern
                    };
                default:
                    throw new ArgumentException(string.Format("invalid type '{0}'", conditionEntity.Type));
            }
        }

        /// <summary>
        /// The returned entity has no ID set, and Name is filled only for variable conditions. Each
        /// `as` cast relies on Type matching the condition's concrete class; if they differ, the
        /// local is null.
        /// </summary>
        public static Condition ToConditionEntity(this AbstractCondition condition)
        {
            switch (condition.Type)
            {
                case ConditionType.DeviceVariableCondition:
                    var variableCondition = condition as DeviceVariableCondition;
                    return new Condition()
                    {
                        Name = variableCondition.VariableName,
                        Pattern = variableCondition.Pattern,
                        Type = (int)ConditionType.DeviceVariableCondition
                    };
                case ConditionType.DeviceNameCondition:
                    var deviceNameCondition = condition as DeviceNameCondition;
                    return new Condition()
                    {
                        Name = null,
                        Pattern = deviceNameCondition.Pattern,
                        Type = (int)ConditionType.DeviceNameCondition
                    };
                case ConditionType.DeviceTypeNameCondition:
                    var deviceTypeNameCondition = condition as DeviceTypeNameCondition;
                    return new Condition()
                    {
                        Name = null,
                        Pattern = deviceTypeNameCondition.Pattern,
                        Type = (int)ConditionType.DeviceTypeNameCondition
                    };
                default:
                    throw new ArgumentException(string.Format("invalid type '{0}'", condition.Type));
            }
        }
    }
}
