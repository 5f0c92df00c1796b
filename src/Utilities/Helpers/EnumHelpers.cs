using System.ComponentModel;
using System.Reflection;

namespace Com.Brimedor.Utilities.Helpers
{
    public static class EnumHelpers
    {
        /// <summary>
        /// The [Description] of an enum value, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            if (value is null) return null;
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
