/*
 * Builds one field definition from an XML element; the Name attribute must be present, and a
 * missing xpath attribute leaves XPath null.
 */
using System.Xml.Linq;
using AlneDex.BatchInput.Common.Interfaces;

namespace AlneDex.BatchInput.Common.Contexts
{
    public class XmlField : IXmlField
    {
        public string Name { get; set; }
        public string XPath { get; set; }
        public XmlField(XElement element)
        {
            Name = element.Attribute("Name").Value;
            XPath = element.Attribute("xpath") != null ? element.Attribute("xpath").Value : null;
        }
    }
}
