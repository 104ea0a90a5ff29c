// Stand-in for the maker's framework: FSG.Util.Helpers.EnumHelpers.
using System;
using System.ComponentModel;
using System.Reflection;

namespace FSG.Util.Helpers
{
    public static class EnumHelpers
    {
        public static int GetLength(Type enumType)
        {
            return Enum.GetValues(enumType).Length;
        }

        /// <summary>The [Description] text of the value, or its name when it has none.</summary>
        public static string Description(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
