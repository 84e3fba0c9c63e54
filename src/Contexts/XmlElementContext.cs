using System;
using System.Xml.Linq;
using AlneDex.BatchInput.Common.Interfaces;

namespace AlneDex.BatchInput.Common.Contexts
{
    public class XmlElementContext : IContext
    {

        public string ContextType { get { return "XmlElementContext"; } }
        public string ContextName { get; set; }
        public XElement ContextData { get; set; }
        public XmlFieldCollection MappingFields { get; set; }

        public XmlElementContext(string name, XElement element, XmlFieldCollection mappingFields)
        {
            this.ContextName = name;

            this.ContextData = element;

            this.MappingFields = mappingFields;
        }

        /// <summary>
        /// The path format is ContextName[.RootName]. Returning the root needs the second segment
        /// to equal the root element's local name.
        /// </summary>
        public XElement GetData(string path)
        {
            string[] parts = path.Split('.');
            XElement result = null;
            if (parts[0] == this.ContextName)
            {
                if (parts.Length >= 2)
                {
                    if(parts[1] == this.ContextData.Name.LocalName)
                    {
                        result = this.ContextData;
                    }
                    else
                    {
                        // In this branch result is still null. A path with three or more segments
                        // throws a null reference here, and a two-segment path with another name
                        // returns null.
                        for (int i = 2; i < parts.Length; i++)
                        {
                            result = result.Element(parts[i]);
                        }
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
    }
}
