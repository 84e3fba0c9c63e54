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
        /// The path format is ContextName[.RootName[.Child...]]. The second segment must equal the
        /// root element's local name.
        /// </summary>
        public XElement GetData(string path)
        {
            string[] parts = path.Split('.');
            XElement result = null;
            if (parts[0] == this.ContextName)
            {
                if (parts.Length >= 2)
                {
                    // A second segment other than the root's name returns null; further segments
                    // walk child elements down from the root.
                    if(parts[1] == this.ContextData.Name.LocalName)
                    {
                        result = this.ContextData;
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
