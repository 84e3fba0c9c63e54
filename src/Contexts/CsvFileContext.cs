/*
 * Reads a CSV file from the archive and exposes each line's fields by name. CsvFileContext takes
 * the context name, file id, separator and a Fields mapping from its XML element. It fetches the
 * file bytes for the run's owners, decodes them as UTF-8 and wraps each line in a CsvLineContext.
 * All lines share one CsvFieldCollection, which maps field names to 1-based column positions used
 * by GetFieldByName.
 */
using AlneDex.Archive.Client;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace AlneDex.BatchInput.Common.Contexts
{
    public class CsvFileContext : IContext
    {
        public string ContextType { get { return "CsvFileContext"; } }
        public string ContextName { get; set; }

        public string FileId { get; set; }

        public string Separator { get; set; }


        public CsvFieldCollection Fields { get; set; }
        public List<CsvLineContext> CsvLines { get; set; }

        public CsvFileContext(XElement element, BatchInputProcessInfo info)
        {
            // The Name, FileId and Separator attributes are required; a missing one throws when
            // Value is read.
            this.ContextName = element.Attribute("Name").Value;
            this.FileId = element.Attribute("FileId").Value;
            this.Separator = element.Attribute("Separator").Value;

            // Process the Mapping Fields.
            XElement fieldsElement = element.Elements().Single(elemName => elemName.Name.LocalName == "Fields");

            this.Fields = new CsvFieldCollection(fieldsElement);

            this.CsvLines = new List<CsvLineContext>();

            // Get the data.

            var archive = new ClientArchive();

            var fileData = archive.RetrieveFileData(FileId,info.Owners,info.OwnerTypes);

            string data = Encoding.UTF8.GetString(fileData);

            // Lines end with "\n" or "\r\n". Trailing line ends are dropped first, so they give no
            // empty last line.
            foreach (string lineData in data.TrimEnd('\r', '\n').Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                // Every line becomes a line context, a header line included, and each line context
                // gets an empty name.
                this.CsvLines.Add(new CsvLineContext("", lineData, this.Separator, this.Fields));
            }
        }
    }

    public class CsvField
    {
        public string Name { get; set; }
        public int Position { get; set; }

        public CsvField(XElement element)
        {
            this.Name = element.Attribute("Name").Value;
            // Position counts from 1, so the first column is Position 1.
            this.Position = int.Parse(element.Attribute("Position").Value);
        }
    }

    public class CsvFieldCollection
    {
        public List<CsvField> Fields { get; set; }

        public CsvFieldCollection(XElement element)
        {
            this.Fields = new List<CsvField>();

            foreach (var fieldElem in element.Elements())
            {
                // Children other than Field are ignored.
                if (fieldElem.Name.LocalName == "Field")
                {
                    this.Fields.Add(new CsvField(fieldElem));
                }
            }
        }
    }

    public class CsvLineContext : IContext
    {
        public string ContextType { get { return "CsvLineContext"; } }
        public string ContextName { get; set; }
        public string ContextData { get; set; }
        public string Separator { get; set; }
        public CsvFieldCollection MappingFields { get; set; }

        public string[] DataParts { get; set; }

        public CsvLineContext(string name, string data, string separator, CsvFieldCollection mappingFields)
        {
            this.ContextName = name;

            this.ContextData = data;

            this.Separator = separator;

            this.MappingFields = mappingFields;

            // The separator is matched as literal text and no quoting is recognised; empty fields
            // are kept, so "a;;c" with ";" gives three parts.
            this.DataParts = this.ContextData.Split(new string[] { this.Separator }, StringSplitOptions.None);
        }

        public string GetFieldByName(string fieldName)
        {
            string result = null;

            var field = this.MappingFields.Fields.FirstOrDefault(mappingField => mappingField.Name == fieldName);

            if(field != null)
            {
                // For example "x;y;z" with a field at Position 2 returns "y"; an unknown name
                // returns null, while a position past the last part throws.
                result = this.DataParts[(field.Position - 1)];
            }

            return result;
        }
    }
}
