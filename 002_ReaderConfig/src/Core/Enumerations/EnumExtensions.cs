/*
 * Maps enum values to display text taken from an EnumExtensionAttribute on each member, falling
 * back to the member name, and maps that text back to a value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObleMex.Rfid.AsciiProtocol;

namespace Core.Enumerations
{
    public static class EnumExtensions
    {
        public static string GetDescription(this System.Enum value)
        {
            // Looks for the declared member whose name equals value.ToString(). An undefined
            // numeric value prints as digits, matches no member and is returned as that text.
            var descriptionAttribute = value.GetType().GetTypeInfo().DeclaredMembers.FirstOrDefault(i => i.Name == value.ToString())?.
                GetCustomAttribute<EnumExtensionAttribute>();

            if (descriptionAttribute != null)
            {
                return descriptionAttribute.Description;
            }
            else
            {
                return value.ToString();
            }
        }
        public static IEnumerable<string> GetDescriptions(System.Type type)
        {
            var values = System.Enum.GetValues(type).Cast<System.Enum>();

            var descriptions = new List<string>();

            foreach (var value in values)
            {
                descriptions.Add(value.GetDescription());
            }
            return descriptions;
        }

        public static System.Enum GetEnumFromDescription(string description, System.Type enumType)
        {
            var values = System.Enum.GetValues(enumType).Cast<System.Enum>();

            // ToDictionary throws if two values produce the same description, for example two
            // members sharing one number. The indexer throws when the description matches none.
            var dictionary = values.ToDictionary(k => k.GetDescription(), v => v);

            return dictionary[description];
        }
    }
}
