/*
 * Checks how each context kind resolves data: ObjectContext and XmlElementContext by dotted paths
 * whose first step is the context's name, XmlFileContext by reading an archive file and its field
 * mappings, and CsvFileContext by splitting lines into fields named by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AlneDex.BatchInput.Common.Contexts;
using AlneDex.BatchInput.Common.Process;
using AlneDex.BatchInput.Example;
using Fenlalio.CommonLibrary.BusinessTransactions;
using Xunit;

namespace AlneDex.BatchInput.Common.Tests
{
    public class ContextTests
    {
        [Fact]
        public void ObjectContextGetsDataByPath()
        {
            var orders = new List<Order> { new Order { Number = 1 }, new Order { Number = 2 } };
            var list = new ObjectContext("Orders", orders);
            var single = new ObjectContext("Order", orders[0]);

            Assert.Same(orders, ContextHelper.GetObjectFromObject<List<Order>>(list, "Orders"));
            Assert.Equal(1, ContextHelper.GetObjectFromObject<int>(single, "Order.Number"));
            // Item steps into each element of the list, so Orders.Item.Number collects 1 and 2,
            // while Orders.Item alone returns the list itself.
            Assert.Equal(new List<object> { 1, 2 }, list.GetData("Orders.Item.Number"));
            Assert.Same(orders, list.GetData("Orders.Item"));
            // A path whose first step isn't the context's name throws rather than returning null.
            Assert.Throws<ArgumentException>(() => list.GetData("Other.Number"));
        }

        [Fact]
        public void XmlElementContextWalksFromTheRoot()
        {
            var item = new XmlElementContext("Item", XElement.Parse(TestRun.OrderItem(1, "ACME")), null);

            Assert.Same(item.ContextData, item.GetData("Item"));
            Assert.Same(item.ContextData, item.GetData("Item.Order"));
            Assert.Equal("ACME", item.GetData("Item.Order.Customer.Code").Value);
            // An unmatched step under the right context name gives null, unlike an unmatched first
            // step below.
            Assert.Null(item.GetData("Item.Other.Customer"));
            Assert.Throws<ArgumentException>(() => item.GetData("Other.Order"));
        }

        [Fact]
        public void XmlFileContextReadsTheFirstOwnerPairAndMapsItsFields()
        {
            string company = TestRun.NewCompany();
            TestRun.AddArchiveFile(company, "orders.xml", "<Root><Orders>" + TestRun.OrderItem(1, "A") + TestRun.OrderItem(2, "B") + "</Orders></Root>");
            // Owners and OwnerTypes are parallel: the file is under the first owner's own type.
            var info = new BatchInputProcessInfo(company, "U", null, new[] { company, "Other" }, new[] { "Company", "Supplier" }, new ProcessInfo(), new ApplicationInfo());

            // Mappings hold each plain field's xpath by name, and MappingsCollections hold each
            // nested collection by its name.
            var context = new XmlFileContext(XElement.Parse("<XmlFileContext Name='O' FileId='orders.xml' xpath='root/Orders'>" + TestRun.OrderFields + "</XmlFileContext>"), info);

            Assert.Equal(2, context.GetXPathElement().Elements("Order").Count());
            Assert.Equal("Number", context.Fields.Mappings["Number"]);
            Assert.Equal(new[] { "Order", "Customer" }, context.Fields.MappingsCollections.Keys);
            Assert.Equal("Code", context.Fields.MappingsCollections["Customer"]["Code"]);
        }

        [Fact]
        public void CsvFileContextSplitsLinesAndReadsFieldsByPosition()
        {
            string company = TestRun.NewCompany();
            TestRun.AddArchiveFile(company, "customers.csv", "Acme;ACME\r\nGlobex;;x\r\n");
            var element = XElement.Parse("<CsvFileContext Name='C' FileId='customers.csv' Separator=';'><Fields><Field Name='Code' Position='2'/><Field Name='Name' Position='1'/></Fields></CsvFileContext>");

            var context = new CsvFileContext(element, TestRun.NewInfo(company));

            // The trailing line break yields no empty third line.
            Assert.Equal(2, context.CsvLines.Count);
            var customer = (Customer)new Customer().BuildFromCsvLine(context.CsvLines[0]);
            // Positions count from 1: Code is the second field, ACME, and Name is the first, Acme.
            Assert.Equal(("ACME", "Acme"), (customer.Code, customer.Name));
            // Globex;;x has an empty second field, read as an empty string, while a name with no
            // mapping gives null.
            Assert.Equal("", context.CsvLines[1].GetFieldByName("Code"));
            Assert.Null(context.CsvLines[1].GetFieldByName("Unknown"));
        }
    }
}
