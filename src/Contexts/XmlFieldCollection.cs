/*
 * Parses a Fields element into a tree of field definitions and flattens it into name-to-xpath maps
 * keyed by each collection's xpath. Field children become leaves, nested Fields children become
 * sub-collections, and other children are ignored. Nested collections are built first, so their
 * maps are complete before this collection copies them.
 */
using System.Collections.Generic;

using System.Xml.Linq;
using AlneDex.BatchInput.Common.Interfaces;

namespace AlneDex.BatchInput.Common.Contexts
{
    public class XmlFieldCollection : IXmlField
    {
        public string XPath { get; set; }
        public List<IXmlField> Fields { get; set; }

        public Dictionary<string, string> Mappings { get; set; }
        /// <summary>
        /// Holds one entry per collection in this subtree: this collection's own Mappings under its
        /// XPath plus every entry of the nested collections. The inner dictionaries are shared by
        /// reference with the nested objects.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> MappingsCollections { get; set; }

        public XmlFieldCollection(XElement element)
        {
            XPath = element.Attribute("xpath").Value;
            Fields = new List<IXmlField>();

            foreach (XElement fieldElement in element.Elements())
            {
                if (fieldElement.Name.LocalName == "Field")
                {
                    Fields.Add(new XmlField(fieldElement));
                }
                else if (fieldElement.Name.LocalName == "Fields")
                {
                    Fields.Add(new XmlFieldCollection(fieldElement));
                }
            }

            Mappings = new Dictionary<string, string>();
            MappingsCollections = new Dictionary<string, Dictionary<string, string>>();
            MappingsCollections.Add(this.XPath, Mappings);

            foreach (IXmlField field in Fields)
            {
                if (field is XmlField)
                {
                    // Only direct Field children go into this map, and Add throws on a repeated
                    // Name.
                    Mappings.Add(((XmlField)field).Name, field.XPath);
                }
                else if (field is XmlFieldCollection)
                {
                    XmlFieldCollection col = (XmlFieldCollection)field;
                    foreach (var item in col.MappingsCollections)
                    {
                        // Add throws when a nested collection's xpath equals this one's or another
                        // collection's anywhere in the subtree.
                        this.MappingsCollections.Add(item.Key, item.Value);
                    }
                }
            }

        }
    }
}
