/*
 * Loads an XML file from the archive as a named context and gives access to the element its xpath
 * points at. The constructor fetches the bytes by FileId for the first owner, parses them and
 * builds the field map from a Fields child if one exists. GetXPathElement walks the loaded
 * document along XPath, and Deserialize turns each child of that element into an entity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AlneDex.Archive.Client;
using AlneDex.BatchInput.Common.Enums;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;
using Fenlalio.CommonLibrary.Entities;

namespace AlneDex.BatchInput.Common.Contexts
{
    public class XmlFileContext : IContext
    {
        public string ContextType { get { return "XmlFileContext"; } }
        public string ContextName { get; set; }
        public string FileId { get; set; }
        public string XPath { get; set; }
        public XDocument ContextData { get; set; }
        public XmlFieldCollection Fields { get; set; }

        public XmlFileContext(XElement element, BatchInputProcessInfo info)
        {
            ContextName = element.Attribute("Name").Value;
            XPath = element.Attribute("xpath").Value;

            string owner = null;
            string ownerType = null;

            FileId = element.Attribute("FileId").Value;

            // Only the first pair of the parallel Owners and OwnerTypes arrays is used.
            owner = info.Owners[0];
            ownerType = info.OwnerTypes[0];

            ClientArchive archive = new ClientArchive();

            // The archive call runs inside the constructor, so a context exists only after its
            // file has been fetched and parsed.
            byte[] blob = archive.RetrieveTempFileData(FileId, owner, ownerType);

            MemoryStream memStream = new MemoryStream(blob);
            StreamReader reader = new StreamReader(memStream);

            ContextData = XDocument.Load(reader);

            // SingleOrDefault leaves Fields null when there is no Fields child and throws when
            // there is more than one.
            XElement fields = element.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == "Fields");

            if (fields != null)
            {
                Fields = new XmlFieldCollection(fields);
            }
        }

        public XElement GetXPathElement()
        {
            return GetElement(XPath);
        }

        private XElement GetElement(string xPath)
        {
            // Segments are split on either slash. A segment "root", in any case, returns to the
            // document root. A segment equal to the current element's own name is skipped. Any
            // other segment moves to the one child with that name and throws if there is none or
            // several. For a root named Data, "Data/Orders/Order" and "root/Orders/Order" both
            // reach the single Order under the single Orders.
            string[] elementsNames = xPath.Split('/', '\\');

            XElement xmlElement = ContextData.Root;

            foreach (string part in elementsNames)
            {
                if (part.ToLower() == "root")
                {
                    xmlElement = ContextData.Root;
                }
                else if (xmlElement.Name.LocalName != part)
                {
                    xmlElement = xmlElement.Elements().Single(elemName => elemName.Name.LocalName == part);
                }
            }

            return xmlElement;
        }

        public List<BaseEntity> Deserialize(ImportMode mode)
        {
            XElement currentXPathElement = this.GetXPathElement();
            List<BaseEntity> deserializedObjects = new List<BaseEntity>();

            // Children are visited in reverse, so the returned list runs from the last child
            // element to the first.
            foreach (XElement el in currentXPathElement.Elements().Reverse())
            {
                var xmlSettings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    IgnoreWhitespace = true,
                    IgnoreComments = true
                };


                using (var strReader = new StringReader(el.ToString()))
                {
                    using (var reader = XmlReader.Create(strReader, xmlSettings))
                    {
                        // Read moves onto the element's first node, so the deserializer starts at
                        // the element itself.
                        reader.Read();                        

                        var obj = BaseEntityDeserializer.DeserializeFromXml<BaseEntity>(reader, null);

                        deserializedObjects.Add(obj);

                        reader.Close();
                    }
                }
            }

            return deserializedObjects;
        }
    }
}
