/*
 * Declares how an entity object is built, either from an XML element with field mappings or from
 * one CSV line context.
 */
namespace AlneDex.BatchInput.Common.Interfaces
{
    using AlneDex.BatchInput.Common.Contexts;
    using System.Xml.Linq;
    using Fenlalio.CommonLibrary.Entities;

    public interface IEntityBase
    {
        object BuildFromXml(XElement dataElement, XmlFieldCollection mappings);
        object BuildFromCsvLine(CsvLineContext ctx);
    }
}
