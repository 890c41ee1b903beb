/*
 * Defines a second static class of public string constants with no state or methods, each value
 * spelled exactly like its identifier, as in ValidationExpression.MAX_LENGTH yielding
 * "MAX_LENGTH".
 */
namespace Velvenor.ZenveVik.Management.Lang
{
    public static class ValidationExpression
    {
        /// <summary>
        /// REQUIRED here and NameExpressions.REQUIRED hold the same string, as do the two
        /// VARIABLE_NAME fields. Comparing values cannot tell which class a string came from; only
        /// the referencing source shows that.
        /// </summary>
        public const string REQUIRED = "REQUIRED";
        public const string MAX_LENGTH = "MAX_LENGTH";
        public const string EXACT_LENGTH = "EXACT_LENGTH";
        public const string VARIABLE_NAME = "VARIABLE_NAME";
        public const string VALID = "VALID";
        public const string VALID_DATE = "VALID_DATE";
        public const string VALID_REGEX = "VALID_REGEX";
        public const string AD_SID = "AD_SID";
        public const string RANGE_POSITIVE = "RANGE_POSITIVE";
        /// <summary>
        /// These four keys all begin with the value of NameExpressions.ENUM_DATA_TYPE,
        /// "ENUM_DATA_TYPE", so a StartsWith test on that value matches them as well as that key
        /// itself.
        /// </summary>
        public const string ENUM_DATA_TYPE_VALUES_IS_NULL = "ENUM_DATA_TYPE_VALUES_IS_NULL";
        public const string ENUM_DATA_TYPE_VALUES_IS_EMPTY = "ENUM_DATA_TYPE_VALUES_IS_EMPTY";
        public const string ENUM_DATA_TYPE_VALUE_NAME_NOT_UNIQUE = "ENUM_DATA_TYPE_VALUE_NAME_NOT_UNIQUE";
        public const string ENUM_DATA_TYPE_VALUE_DISPLAY_NAME_NOT_UNIQUE = "ENUM_DATA_TYPE_VALUE_DISPLAY_NAME_NOT_UNIQUE";
    }
}
