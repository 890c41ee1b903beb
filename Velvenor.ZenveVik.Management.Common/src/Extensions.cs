using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;


namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Common static extensions.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Validates an object, thought of and implemented for validating <see cref="DataContract"/> objects.
        /// </summary>
        /// <param name="o">The object to be validated. The objects to be validated must be adorned with <see cref="ValidationAttribute"/>s in order to be validated correctly.</param>
        /// <returns>A collection of <see cref="ValidationResult"/>s. Potentially empty if none of the <see cref="ValidationAttribute"/>s gets triggered.</returns>
        public static IEnumerable<ValidationResult> Validate(this object o)
        {
                // Validates every property's attributes (validateAllProperties is true), not only
                // Required, and collects failures instead of throwing.
                var results = new List<ValidationResult>();
                var context = new ValidationContext(o);
                Validator.TryValidateObject(o, context, results, true);
                return results;
        }

        /// <summary>
        /// Validates a string making it into a Regular expression. <br />
        /// The desired result of this extensions is to abstract the need for <b>try/catch</b> in the caller
        /// </summary>
        /// <param name="pattern">The string to turn into a regular expression</param>
        public static bool IsValidRegexPattern(this string pattern)
        {
            // Any construction failure, including a null pattern, counts as invalid.
            try
            {
                new Regex(pattern);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Attempt to parse an enum value into an enum instance and return whether or not the attempt was successful.
        /// </summary>
        /// <typeparam name="TEnum">The expected Type of the Enum</typeparam>
        /// <param name="enumValue">The integer value from the assumed Enum</param>
        /// <param name="retVal">The Enum instance, or the default value if the contract cannot be fulfilled</param>
        /// <returns></returns>
        public static bool TryParseEnum<TEnum>(this int enumValue, out TEnum retVal)
        {
            // On failure the out value is default(TEnum), which may itself be a defined member, so
            // check the return value.
            retVal = default(TEnum);

            // IsDefined rejects combined flag values, so e.g. 3 on a flags enum with 1 and 2
            // returns false.
            var membershipVerification = Enum.IsDefined(typeof(TEnum), enumValue);

            if (membershipVerification)
            {
                retVal = (TEnum)Enum.ToObject(typeof(TEnum), enumValue);
            }

            return membershipVerification;
        }

        /// <summary>
        /// Returns true if the Flags Enumeration is valid by the amount of flags it holds
        /// </summary>
        /// <param name="flagsenum">the Flags enum.</param>
        /// <param name="value">the amount of bits that are set in the flags enum.</param>
        /// <returns>true if value is valid.</returns>
        public static bool IsFlagsValid(this Enum flagsenum, int value)
        {
            var type = flagsenum.GetType();
            var success = false;

            // check if it's really an enum
            if (type.IsEnum)
            {
                success = true;

                // The loop runs until no set bits remain above the current index. Example: value 12
                // gives bits 0 to 3 checked.
                var currentvalue = value;
                var currentflagindex = 0;

                // check if all flags that are set are actual flags belonging to this enum
                do
                {
                    // Starts at bit 0 (value 1).
                    int flagvalue = 1 << currentflagindex;

                    if ((value & flagvalue) != 0)
                    {
                        // A single undefined set bit makes the whole value invalid.
                        success = Enum.IsDefined(type, flagvalue);
                        if (!success)
                            break;
                    }

                    currentflagindex++;
                } while (currentflagindex < 32 && (currentvalue >> currentflagindex) != 0);
            }

            return success;
        }

        /// <summary>
        /// Gets the first digit of a short. <br />
        /// </summary>
        /// <param name="i">the integer to find the first digit of</param>
        /// <returns>the first digit</returns>
        public static short GetFirstDigit(this short i)
        {
            // Divisions cascade, so 12345 becomes 1, then stays 1; 999 becomes 9 then 0 is never
            // reached because 9 < 10. Negative inputs are returned unchanged.
            if (i >= 10000)
            {
                i /= 10000;
            }
            if (i >= 100)
            {
                i /= 100;
            }
            if (i >= 10)
            {
                i /= 10;
            }
            return i;
        }

        /// <summary>
        /// Extension for an int as a Hexadecimal string representation. <br/>
        /// <para>Creates a string of the hexadecimal value based on the value of the integer.</para>
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string AsHexString(this int? value)
        {
            if (value.HasValue)
            {
                return value.Value.AsHexString();
            }
            return null;
        }

        /// <summary>
        /// Extension for an int as a Hexadecimal string representation. <br/>
        /// <para>Creates a string of the hexadecimal value based on the value of the integer.</para>
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string AsHexString(this int value)
        {
            // Negative values print as two's complement, e.g. -1 gives "0xFFFFFFFF".
            return string.Format("0x{0}", value.ToString("X"));
        }
    }
}
