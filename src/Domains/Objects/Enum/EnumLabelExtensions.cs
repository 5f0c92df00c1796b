using System.ComponentModel;
using System.Reflection;

namespace Com.Brimedor.Domains.Objects.Enum
{
    /// <summary>
    /// Display label of an enum value.
    /// </summary>
    public static class EnumLabelExtensions
    {
        /// <summary>
        /// The value's [Description] text, else its name; null for a null value.
        /// </summary>
        public static string GetLabel(this System.Enum value)
        {
            if (value is null)
                return null;

            var name = value.ToString();
            var field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
