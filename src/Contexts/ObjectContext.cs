/*
 * Wraps any object as a named context that can be queried by dotted path and written out as entity
 * XML. GetData resolves paths against the wrapped object with reflection. Serialize accepts a
 * single BaseEntity or a sequence of them and writes them under an Entities root to a file name
 * that does not clash with existing files. In Extended mode it follows them with the aggregated
 * entities collected in the run's info, marking each as exported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Enums;
using AlneDex.BatchInput.Common.Process;
using Fenlalio.CommonLibrary.Entities;
using System.IO;

namespace AlneDex.BatchInput.Common.Contexts
{
    public class ObjectContext : IContext
    {
        public string ContextType { get { return "ObjectContext"; } }
        public string ContextName { get; set; }
        public object ContextData { get; set; }

        public ObjectContext(string name, object element)
        {
            this.ContextName = name;
            this.ContextData = element;
        }

        /// <summary>
        /// Paths start with the context name: "Ctx" and "Ctx.Item" return the data itself,
        /// "Ctx.Item.Name" a list of each item's Name property, and "Ctx.Total" the data's Total
        /// property; segments beyond these are ignored.
        /// </summary>
        public object GetData(string path)
        {
            string[] parts = path.Split('.');
            object result = null;
            if (parts[0] == this.ContextName)
            {
                if (parts.Length >= 2)
                {
                    if(parts[1] == "Item")
                    {
                        if(parts.Length >= 3)
                        {
                            var items = (IEnumerable)this.ContextData;
                            result = new List<object>();
                            foreach(var i in items)
                            {
                                // A property name that the item's type lacks gives a null
                                // PropertyInfo, so GetValue throws.
                                var propertyInfo = i.GetType().GetProperty(parts[2]);
                                ((List<object>)result).Add(propertyInfo.GetValue(i, null));
                            }
                        }
                        else
                        {
                            result = this.ContextData;
                        }
                       
                    }
                    else
                    {
                        var property = this.ContextData.GetType().GetProperty(parts[1]);
                        result = property.GetValue(this.ContextData, null);
                    }
                    
                }
                else
                {
                    result = this.ContextData;
                }
            }
            else
            {
                throw new ArgumentException(String.Format("Incorrect Path Format: {0} (ex: ContextName.PropertyName).", path));
            }

            return result;
        }

        public string Serialize(string path, ExportMode mode, List<string> endPaths, BatchInputProcessInfo info)
        {
            // The file is written to the first free name, so the returned path can differ from the
            // one asked for.
            string filePath = CheckIfFileExists(path);

            if (this.ContextData is BaseEntity)
            {
                using (XmlWriter xmlW = XmlWriter.Create(filePath))
                {
                    xmlW.WriteStartElement("Entities");
                    var entity = (BaseEntity)this.ContextData;
                    SerializeEntity(mode, endPaths, info, xmlW, entity);
                    // Aggregations are written after the main entities, inside the same Entities
                    // root.
                    if (mode == ExportMode.Extended)
                    {
                        SerializeAggregations(endPaths, info, xmlW);
                    }
                    xmlW.WriteEndElement();
                    xmlW.Flush();
                }
            }
            else if (this.ContextData is IEnumerable<BaseEntity>)
            {
                using (var xmlW = XmlWriter.Create(filePath, null))
                {
                    xmlW.WriteStartElement("Entities");
                    foreach (var entity in (IEnumerable<BaseEntity>)this.ContextData)
                    {
                        SerializeEntity(mode, endPaths, info, xmlW, entity);
                    }

                    if (mode == ExportMode.Extended)
                    {
                        SerializeAggregations(endPaths, info, xmlW);
                    }
                    xmlW.WriteEndElement();
                    xmlW.Flush();
                }
            }
            else
            {
                // Plain objects and lists of non-entities cannot be serialized.
                throw new ArgumentException(String.Format("Unsupported Serialization type: {0}. Only Entities can be serialized.", this.ContextData.ToString()));
            }
            return filePath;
        }

        private static void SerializeAggregations(List<string> endPaths, BatchInputProcessInfo info, XmlWriter xmlW)
        {
            // The count is read again on each pass, so entries added to AggregatedEntitiesToExport
            // during this loop are visited as well.
            for (int i = 0; info.AggregatedEntitiesToExport.Values.Count > i; i++)
            {
                var entity = info.AggregatedEntitiesToExport.Values.ElementAt(i);
                // The Exported flag keeps an entity from being written twice, also across later
                // Serialize calls sharing the same info.
                if (!entity.Exported)
                {
                    // End-path entities use the plain overload, without the aggregation collection
                    // and path.
                    if (endPaths.Contains(entity.Path))
                    {
                        entity.Entity.SerializeToXml(xmlW);
                    }
                    else
                    {
                        entity.Entity.SerializeToXml(xmlW, null, info.AggregatedEntitiesToExport, entity.Path);
                    }
                    entity.Exported = true;
                }
            }
        }

        private static void SerializeEntity(ExportMode mode, List<string> endPaths, BatchInputProcessInfo info, XmlWriter xmlW, BaseEntity entity)
        {
            string simpleName;
            switch (mode)
            {
               
                case ExportMode.Simple:
                    entity.SerializeToXml(xmlW);
                    break;
                case ExportMode.Extended:

                    // The simple name is the part after the last dot, for example
                    // "Shop.Entities.Order" gives "Order"; a name with no dot is kept whole.
                    simpleName = entity.ClassName.Substring(entity.ClassName.LastIndexOf('.') + 1);

                    // Other entities pass the aggregation collection and their simple name as the
                    // path.
                    if (endPaths.Contains(simpleName))
                    {
                        entity.SerializeToXml(xmlW);
                    }
                    else
                    {
                        entity.SerializeToXml(xmlW, null, info.AggregatedEntitiesToExport, simpleName);
                    }
                    break;
                // Modes other than Simple and Extended write nothing for the entity.
                default:
                    break;
            }
        }

        private string CheckIfFileExists(string path)
        {
            return CheckIfFileExists(path, 2);                      
        }

        /// <summary>
        /// Inserts "(n)" before the last dot, starting at 2: if "out.xml" and "out(2).xml" exist,
        /// "out(3).xml" is returned. Each retry starts from the original path with the next index,
        /// and the path must contain a dot or Insert throws.
        /// </summary>
        private string CheckIfFileExists(string path, int existsIndex)
        {
            string filePath = path;
            if (File.Exists(path))
            {
                var insertIndex = path.LastIndexOf('.');
                var newFilePath = path.Insert(insertIndex, $"({existsIndex})");
                if (File.Exists(newFilePath))
                {
                    filePath = CheckIfFileExists(path, ++existsIndex);
                }
                else
                {
                    filePath = newFilePath;
                }
            }
            return filePath;
        }
    }
}
