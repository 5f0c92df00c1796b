/*
 * Validates a pair of properties on the object being validated and succeeds only when exactly one
 * of them is set. Both properties are read through reflection, so the value of the member carrying
 * the attribute is ignored.
 */
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Infrastructure.Helpers
{
    /// <summary>
    /// Checks that exactly one of the two named properties of the object is set (not null and,
    /// for a string, not empty).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExclusivePropertyAttribute : ValidationAttribute
    {
        public string FirstProperty { get; }
        public string SecondProperty { get; }

        public ExclusivePropertyAttribute(string firstProperty, string secondProperty)
        {
            FirstProperty = firstProperty;
            SecondProperty = secondProperty;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var instance = validationContext.ObjectInstance;
            var firstSet = IsSet(instance, FirstProperty);
            var secondSet = IsSet(instance, SecondProperty);

            // The inequality acts as an exclusive or: both set fails and neither set fails. For
            // example, an empty string with a null counts as neither set.
            return firstSet != secondSet
                ? ValidationResult.Success
                : new ValidationResult(ErrorMessage ?? $"Spécifiez exactement un de {FirstProperty} et {SecondProperty}.",
                    validationContext.MemberName is null ? null : new[] { validationContext.MemberName });
        }

        private static bool IsSet(object instance, string propertyName)
        {
            // A null instance or a name with no matching public property reads as unset.
            var value = instance?.GetType().GetProperty(propertyName)?.GetValue(instance);
            // Only strings get the empty check, so zero, false or an empty list all count as set.
            return value is string text ? !string.IsNullOrEmpty(text) : value is not null;
        }
    }
}
