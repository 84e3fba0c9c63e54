// Stand-in for the maker's common library (Fenlalio.CommonLibrary), which can't be had here:
// entities written to and read from XML by reflection over a subclass's public read/write
// properties, validated through their DataAnnotations attributes and persisted to an in-memory
// store (the database is not rebuilt).
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using AlneDex.BatchInput.Common.Entities;

namespace Fenlalio.CommonLibrary.Entities
{
    public abstract class BaseEntity
    {
        /// <summary>
        /// The attribute holding an entity's key; an aggregation's attribute holds the key of the
        /// entity it points to.
        /// </summary>
        internal const string KeyAttribute = "Key";

        private static readonly List<BaseEntity> persistedEntities = new List<BaseEntity>();

        internal string key = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Keys of the aggregations read from XML, by property name, until FillObjectsAggregations
        /// links them.
        /// </summary>
        internal Dictionary<string, string> aggregationKeys = new Dictionary<string, string>();

        public string ClassName { get { return this.GetType().FullName; } }

        public bool IsNew { get; private set; }

        /// <summary>
        /// Every entity persisted so far, in the order Persist was called.
        /// </summary>
        public static List<BaseEntity> PersistedEntities
        {
            get
            {
                lock (persistedEntities)
                {
                    return persistedEntities.ToList();
                }
            }
        }

        public void MarkNew(bool isNew)
        {
            this.IsNew = isNew;
        }

        public void Persist()
        {
            lock (persistedEntities)
            {
                persistedEntities.Add(this);
            }
            this.IsNew = false;
        }

        public bool ValidateOnBatchInputImport()
        {
            return Validator.TryValidateObject(this, new ValidationContext(this), null, true);
        }

        /// <summary>
        /// Sets each aggregation read from XML to the entity of the list that has its key.
        /// </summary>
        public void FillObjectsAggregations(List<BaseEntity> entities)
        {
            foreach (var aggregation in this.aggregationKeys)
            {
                var target = entities.FirstOrDefault(entity => entity.key == aggregation.Value);
                if (target != null)
                {
                    this.GetType().GetProperty(aggregation.Key).SetValue(this, target, null);
                }
            }
        }

        public void SerializeToXml(XmlWriter writer)
        {
            this.SerializeToXml(writer, null, null, null);
        }

        /// <summary>
        /// Writes one element named after the class, with the key and each scalar property as
        /// attributes; an aggregation is written as the key of its entity, and each aggregated
        /// entity not yet in aggregated is added under that key, reached by path.Property.
        /// </summary>
        public void SerializeToXml(XmlWriter writer, string ns, Dictionary<string, BaseEntityToSerialize> aggregated, string path)
        {
            writer.WriteStartElement(this.GetType().Name, ns);
            writer.WriteAttributeString(KeyAttribute, this.key);

            foreach (PropertyInfo property in this.DataProperties())
            {
                object value = property.GetValue(this, null);
                if (value is BaseEntity)
                {
                    var aggregation = (BaseEntity)value;
                    writer.WriteAttributeString(property.Name, aggregation.key);
                    if (aggregated != null && !aggregated.ContainsKey(aggregation.key))
                    {
                        aggregated.Add(aggregation.key, new BaseEntityToSerialize { Entity = aggregation, Path = path + "." + property.Name, Exported = false });
                    }
                }
                else if (value != null && IsScalar(property.PropertyType))
                {
                    writer.WriteAttributeString(property.Name, ToText(value));
                }
            }

            writer.WriteEndElement();
        }

        internal IEnumerable<PropertyInfo> DataProperties()
        {
            return this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.DeclaringType != typeof(BaseEntity) && property.CanRead && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0);
        }

        internal static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid);
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }

            return value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        internal static object FromText(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            if (type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
