/*
 * Validation rule that passes only for a boxed bool true; null, false and non-bool values fail.
 */
using System.ComponentModel.DataAnnotations;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Framework {
    public class MustBeTrueAttribute : ValidationAttribute {
        public override bool IsValid(object value) {
            return value != null && value is bool && (bool)value;
        }
    }
}
