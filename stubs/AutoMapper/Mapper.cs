// Stand-in for AutoMapper's static Mapper.DynamicMap (gone from the versions a registry serves here).
using System.Linq;

namespace AutoMapper
{
    public static class Mapper
    {
        /// <summary>
        /// Copies each public readable property of the source onto the destination's public
        /// writable property of the same name and type; returns the destination.
        /// </summary>
        public static object DynamicMap(object source, object destination)
        {
            var destinationType = destination.GetType();
            foreach (var sourceProperty in source.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var destinationProperty = destinationType.GetProperty(sourceProperty.Name, sourceProperty.PropertyType);
                if (destinationProperty != null && destinationProperty.CanWrite && destinationProperty.GetSetMethod() != null
                    && destinationProperty.GetIndexParameters().Length == 0)
                {
                    destinationProperty.SetValue(destination, sourceProperty.GetValue(source, null), null);
                }
            }
            return destination;
        }
    }
}
