using System;
using System.ComponentModel;
using System.Reflection;

namespace DM2WebLib
{
    /// <summary>
    /// Reads attributes placed on enum members.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The attribute of type T on the enum member, or null when the member has none (or the
        /// value is not a single named member).
        /// </summary>
        public static T GetCustomAttributes<T>(this Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttribute<T>();
        }

        /// <summary>
        /// The text of the member's Description attribute, or the member's name when it has none.
        /// </summary>
        public static string Description(this Enum value)
        {
            DescriptionAttribute description = value.GetCustomAttributes<DescriptionAttribute>();
            return description == null ? value.ToString() : description.Description;
        }
    }
}
