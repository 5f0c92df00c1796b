/*
 * IsValid turns the value into a sequence of items and checks each one's text against the names of
 * EnumType. It stops at the first item that matches none and returns an error tied to the
 * validated member.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Infrastructure.Helpers
{
    /// <summary>
    /// Checks that a string, or each string of a list, names a value of the enum (case ignored).
    /// A null value passes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class EnumValuesValidationAttribute : ValidationAttribute
    {
        public Type EnumType { get; }

        public EnumValuesValidationAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The string case must come before IEnumerable, because a string is itself an
            // enumerable of chars and would otherwise be checked letter by letter. Null yields no
            // items, so it succeeds.
            var values = value switch
            {
                null => Enumerable.Empty<object>(),
                string text => new object[] { text },
                IEnumerable list => list.Cast<object>(),
                _ => new[] { value }
            };

            var names = Enum.GetNames(EnumType);
            foreach (var item in values)
            {
                // A null element gives a null name, which matches nothing and fails. Numeric text
                // such as "1" also fails, because only names are compared.
                var name = item?.ToString();
                if (!names.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return new ValidationResult(
                        ErrorMessage ?? $"'{name}' n'est pas une valeur de {EnumType.Name} ({string.Join(", ", names)}).",
                        validationContext.MemberName is null ? null : new[] { validationContext.MemberName });
                }
            }

            return ValidationResult.Success;
        }
    }
}
