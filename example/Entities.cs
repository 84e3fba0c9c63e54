/*
 * Customer and Order fill their properties either from an XML item, by the xpath that each mapped
 * field name points to, or from a CSV line by field name. Order reuses Customer.Field for its
 * scalars and builds its Customer from the single nested field collection, so an order's XML
 * mapping must hold exactly one such collection.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using AlneDex.BatchInput.Common.Contexts;
using AlneDex.BatchInput.Common.Interfaces;
using Fenlalio.CommonLibrary.Entities;

namespace AlneDex.BatchInput.Example
{
    public class Customer : BaseEntity, IEntityBase
    {
        /// <summary>
        /// An import validates entities through this attribute, so a customer read without a Code
        /// is rejected.
        /// </summary>
        [Required]
        public string Code { get; set; }
        public string Name { get; set; }

        public object BuildFromXml(XElement dataElement, XmlFieldCollection mappings)
        {
            this.Code = Field(dataElement, mappings, "Code");
            this.Name = Field(dataElement, mappings, "Name");
            return this;
        }

        public object BuildFromCsvLine(CsvLineContext ctx)
        {
            this.Code = ctx.GetFieldByName("Code");
            this.Name = ctx.GetFieldByName("Name");
            return this;
        }

        /// <summary>
        /// The value of the element that the named field's xpath selects under the item element.
        /// </summary>
        internal static string Field(XElement dataElement, XmlFieldCollection mappings, string name)
        {
            // The xpath is relative to dataElement, and its Value is read directly, so the mapped
            // name must exist and its xpath must select an element.
            return dataElement.XPathSelectElement(mappings.Mappings[name]).Value;
        }
    }

    public class Order : BaseEntity, IEntityBase
    {
        public int Number { get; set; }
        public decimal Quantity { get; set; }
        public Customer Customer { get; set; }

        /// <summary>
        /// The customer is built from the nested Fields collection, under the element its xpath
        /// selects.
        /// </summary>
        public object BuildFromXml(XElement dataElement, XmlFieldCollection mappings)
        {
            // Both values are parsed with the invariant culture, so a quantity written as 2.5
            // reads as 2.5 whatever the machine's culture.
            this.Number = int.Parse(Customer.Field(dataElement, mappings, "Number"), CultureInfo.InvariantCulture);
            this.Quantity = decimal.Parse(Customer.Field(dataElement, mappings, "Quantity"), CultureInfo.InvariantCulture);
            // Single throws when the mappings hold no nested collection or more than one.
            XmlFieldCollection customerFields = mappings.Fields.OfType<XmlFieldCollection>().Single();
            this.Customer = (Customer)new Customer().BuildFromXml(dataElement.XPathSelectElement(customerFields.XPath), customerFields);
            return this;
        }

        public object BuildFromCsvLine(CsvLineContext ctx)
        {
            this.Number = int.Parse(ctx.GetFieldByName("Number"), CultureInfo.InvariantCulture);
            this.Quantity = decimal.Parse(ctx.GetFieldByName("Quantity"), CultureInfo.InvariantCulture);
            return this;
        }
    }
}
