using System.Reflection;

namespace ObjectExtensions
{
    /// <summary>Reads public instance properties by name through reflection.</summary>
    public static class ObjectExtensions
    {
        public static bool HasProperty(this object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance) != null;
        }

        /// <summary>The property's value when it exists and is a T; otherwise default(T).</summary>
        public static T GetPropertyValueOrDefault<T>(this object obj, string propertyName)
        {
            var property = obj.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
                return default(T);

            var value = property.GetValue(obj, null);
            return value is T ? (T)value : default(T);
        }
    }
}
