/*
 * Wraps one entity with the display text of its foreign values and a deletion flag. It reads,
 * writes and formats the entity's properties by name through reflection.
 */
using System.Globalization;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParameterEntityData<T> where T : class, IParametrable, new()
    {
        public T Data { get; set; } = new();

        /// <summary>Header Name → text of the referenced entity (DropdownList) or file name (Document).</summary>
        public Dictionary<string, string> ForeignData { get; set; } = new();

        public bool CanBeDeleted { get; set; }

        public object? GetPropertyValue(string propertyName)
        {
            // An unknown property name makes GetProperty return null, and the ! turns that into a
            // NullReferenceException.
            return typeof(T).GetProperty(propertyName)!.GetValue(Data);
        }

        public void SetPropertyValue(string propertyName, object? value)
        {
            var property = typeof(T).GetProperty(propertyName)!;
            // Unwrapping Nullable lets an int? property accept a converted int, for example the
            // string "42" becomes 42 under the invariant culture, while null is stored as is.
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;

            property.SetValue(Data, value == null ? null : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        public string GetPropertyValueFormat(string propertyName, EParameterType type)
        {
            var value = GetPropertyValue(propertyName);

            // Date columns render as day/month/four-digit year and Boolean columns as "Oui" or
            // "Non"; other values use ToString, and null gives an empty string.
            return value switch
            {
                null => "",
                DateTime date when type == EParameterType.Date => date.ToString("dd/MM/yyyy"),
                bool boolean when type == EParameterType.Boolean => boolean ? "Oui" : "Non",
                _ => value.ToString() ?? ""
            };
        }
    }
}
