// Stand-in for the maker's common library (Fenlalio.CommonLibrary), which can't be had here:
// builds entities from the elements that BaseEntity.SerializeToXml writes.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Fenlalio.CommonLibrary.Entities
{
    public static class BaseEntityDeserializer
    {
        private static readonly ConcurrentDictionary<string, Type> entityTypes = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Registers T under its simple class name, the name of the elements it is read from.
        /// </summary>
        public static void Register<T>() where T : BaseEntity, new()
        {
            entityTypes[typeof(T).Name] = typeof(T);
        }

        /// <summary>
        /// Reads the element the reader stands on: scalar properties are set, and the entity's key
        /// and its aggregations' keys are kept. An element whose name is not registered throws.
        /// </summary>
        public static T DeserializeFromXml<T>(XmlReader reader, string ns) where T : BaseEntity
        {
            reader.MoveToContent();

            Type entityType;
            if (!entityTypes.TryGetValue(reader.LocalName, out entityType))
            {
                throw new InvalidOperationException(string.Format("No entity type is registered for element {0}.", reader.LocalName));
            }

            var entity = (BaseEntity)Activator.CreateInstance(entityType);
            var properties = entity.DataProperties().ToDictionary(property => property.Name);

            while (reader.MoveToNextAttribute())
            {
                PropertyInfo property;
                if (reader.LocalName == BaseEntity.KeyAttribute)
                {
                    entity.key = reader.Value;
                }
                else if (properties.TryGetValue(reader.LocalName, out property))
                {
                    if (typeof(BaseEntity).IsAssignableFrom(property.PropertyType))
                    {
                        entity.aggregationKeys[property.Name] = reader.Value;
                    }
                    else if (BaseEntity.IsScalar(property.PropertyType))
                    {
                        property.SetValue(entity, BaseEntity.FromText(reader.Value, property.PropertyType), null);
                    }
                }
            }

            reader.MoveToElement();
            return (T)entity;
        }
    }
}
