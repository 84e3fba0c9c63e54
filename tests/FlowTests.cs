/*
 * Runs whole flows and single steps against files put in the archive and checks what ends up in
 * the contexts, the export folder, the zip and the persisted store. CreateOrders turns each item
 * of the New XML context into an Order added to the Orders context. NewOrdersContext writes the
 * items to an archive file and returns the context that reads them, and ExportOrders writes Orders
 * under out/orders.xml. BaseEntity keeps persisted entities in one static list, so the import
 * tests pick out their own entities by a company code or a random number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using AlneDex.BatchInput.Base;
using AlneDex.BatchInput.Common.Contexts;
using AlneDex.BatchInput.Common.Listeners;
using AlneDex.BatchInput.Common.Process;
using AlneDex.BatchInput.Example;
using Fenlalio.CommonLibrary.BusinessTransactions;
using Fenlalio.CommonLibrary.Entities;
using Xunit;

namespace AlneDex.BatchInput.Common.Tests
{
    public class FlowTests
    {
        /// <summary>
        /// Each item is exposed as the Item context, and the Order child names Orders as the
        /// context that collects the built orders.
        /// </summary>
        private const string CreateOrders =
            "<ForEach Object='Item' InContext='New'><Steps><BusinessTransaction Name='CreateOrder'>"
            + "<Order><ContextValue ContextName='Orders'/></Order></BusinessTransaction></Steps></ForEach>";

        private static string NewOrdersContext(string company, params string[] items)
        {
            TestRun.AddArchiveFile(company, "new.xml", "<Orders>" + string.Concat(items) + "</Orders>");
            return "<XmlFileContext Name='New' FileId='new.xml' xpath='Orders'>" + TestRun.OrderFields + "</XmlFileContext>";
        }

        private static string ExportOrders(string mode, string endPath)
        {
            // Mode is Simple or Extended, and endPath, when given, becomes an EndPath child.
            return string.Format("<ExportContext ContextName='Orders' Path='out' Filename='orders.xml' Mode='{0}'>{1}</ExportContext>", mode, endPath == null ? "" : "<EndPath Value='" + endPath + "'/>");
        }

        private static XElement[] ZipEntry(string zipPath, string entryName)
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                using (Stream stream = zip.GetEntry(entryName).Open())
                {
                    // Returns the root's children, one per exported entity, so callers compare
                    // element names or counts.
                    return XDocument.Load(stream).Root.Elements().ToArray();
                }
            }
        }

        [Fact]
        public void DocumentFromStringReturnsTheZipOfItsExports()
        {
            string company = TestRun.NewCompany();
            string zipPath = TestRun.Execute(company, TestRun.Document(NewOrdersContext(company, TestRun.OrderItem(1, "A")), CreateOrders + ExportOrders("Simple", null)));

            // One item in gives one Order element in the zipped export.
            Assert.Equal(new[] { "Order" }, ZipEntry(zipPath, "out/orders.xml").Select(element => element.Name.LocalName));
        }

        [Fact]
        public void DocumentFromFileReturnsTheZipAndExecuteZipsAfterEachFile()
        {
            string company = TestRun.NewCompany();
            string first = Path.GetFullPath(company + "-1.xml");
            string second = Path.GetFullPath(company + "-2.xml");
            File.WriteAllText(first, TestRun.Document(NewOrdersContext(company, TestRun.OrderItem(1, "A")), CreateOrders + ExportOrders("Simple", null)));
            // The second document declares no context, so its export only works because the Orders
            // context built by the first file is still there within one Execute call.
            File.WriteAllText(second, TestRun.Document("", "<ExportContext ContextName='Orders' Path='again' Filename='orders.xml'/>"));
            var parser = new SampleParser();

            string zipPath = parser.ExecuteFile(first, null, "U", company, null, new[] { company }, new[] { "Company" }, new ProcessInfo(), new ApplicationInfo());
            Assert.Single(ZipEntry(zipPath, "out/orders.xml"));

            // Another company code gives the run its own folder; the archive owner stays the same.
            parser.Execute(new List<string> { first, second }, null, "U", company + "X", null, new[] { company }, new[] { "Company" }, new ProcessInfo(), new ApplicationInfo());
            // The test expects Execute's zip in the export folder, named with the company code
            // followed by an underscore.
            string executedZip = Directory.GetFiles("export", company + "X_*.zip").Single();
            Assert.Single(ZipEntry(executedZip, "again/orders.xml"));
        }

        [Fact]
        public void FlowThatExportsNothingReturnsNull()
        {
            string company = TestRun.NewCompany();
            // With no ExportContext step the run writes nothing and returns no zip path.
            Assert.Null(TestRun.Execute(company, TestRun.Document(NewOrdersContext(company, TestRun.OrderItem(1, "A")), CreateOrders)));
        }

        [Fact]
        public void ForEachOverXmlBuildsOneListAndDropsTheItemContext()
        {
            string company = TestRun.NewCompany();
            BatchInputProcessInfo info = TestRun.Run(company, TestRun.Document(NewOrdersContext(company, TestRun.OrderItem(1, "A"), TestRun.OrderItem(2, "B"), TestRun.OrderItem(3, "C")), CreateOrders));

            var orders = (IEnumerable<BaseEntity>)((ObjectContext)info.CurrentContexts["Orders"]).ContextData;
            // Each new order goes first, so items 1, 2, 3 end up as 3, 2, 1, and the first order's
            // customer is C.
            Assert.Equal(new[] { 3, 2, 1 }, orders.Cast<Order>().Select(order => order.Number));
            Assert.Equal("C", orders.Cast<Order>().First().Customer.Code);
            // The per-item context is gone once the ForEach ends.
            Assert.False(info.CurrentContexts.ContainsKey("Item"));
        }

        [Fact]
        public void ForEachOverObjectsRunsEachItemAndDropsTheItemContext()
        {
            string company = TestRun.NewCompany();
            string eachOrder = "<ForEach Object='One' InContext='Orders'><Steps><ExportContext ContextName='One' Path='each' Filename='order.xml'/></Steps></ForEach>";
            BatchInputProcessInfo info = TestRun.Run(company, TestRun.Document(NewOrdersContext(company, TestRun.OrderItem(1, "A"), TestRun.OrderItem(2, "B")), CreateOrders + eachOrder));

            string folder = Path.Combine(info.ProcessExportDir, "each");
            // Orders holds 2 then 1, and both exports use order.xml, so the first, order 2, takes
            // that name and the second is written as order(2).xml.
            Assert.Equal(new[] { "order(2).xml", "order.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
            Assert.Equal("2", XDocument.Load(Path.Combine(folder, "order.xml")).Root.Element("Order").Attribute("Number").Value);
            Assert.False(info.CurrentContexts.ContainsKey("One"));
        }

        [Fact]
        public void ImportPersistsEntitiesWithTheirAggregationLinked()
        {
            string company = TestRun.NewCompany();
            // A random number finds this test's order among every entity persisted by earlier
            // runs.
            int number = new Random().Next();
            // The order's Customer attribute holds the customer's Key, c, which the import links
            // back to the customer object, and Quantity uses a dot, read with the invariant
            // culture.
            TestRun.AddArchiveFile(company, "catalogue.xml", string.Format("<Entities><Customer Key='c' Code='{0}'/><Order Key='o' Number='{1}' Quantity='2.5' Customer='c'/></Entities>", company, number));

            TestRun.Run(company, TestRun.Document("<XmlFileContext Name='Catalogue' FileId='catalogue.xml' xpath='Entities'/>", "<ImportContext ContextName='Catalogue'/>"));

            Order order = BaseEntity.PersistedEntities.OfType<Order>().Single(entity => entity.Number == number);
            Assert.Equal(2.5m, order.Quantity);
            // The order holds the same object, not an equal copy: its aggregation points at the
            // persisted customer.
            Assert.Same(BaseEntity.PersistedEntities.OfType<Customer>().Single(entity => entity.Code == company), order.Customer);
        }

        [Fact]
        public void ImportStopsAtAnInvalidEntityAndNeedsAKnownContext()
        {
            string company = TestRun.NewCompany();
            // The first customer has no Code and fails its Required check, while the second is
            // valid but comes after it.
            TestRun.AddArchiveFile(company, "catalogue.xml", string.Format("<Entities><Customer Name='{0}'/><Customer Code='{0}' Name='{0}'/></Entities>", company));
            string context = "<XmlFileContext Name='Catalogue' FileId='catalogue.xml' xpath='Entities'/>";

            // Assert.Throws needs the exact type Exception, not a subclass.
            Assert.Throws<Exception>(() => TestRun.Run(company, TestRun.Document(context, "<ImportContext ContextName='Catalogue'/>")));
            // Neither customer, both named after the company, was persisted.
            Assert.DoesNotContain(BaseEntity.PersistedEntities.OfType<Customer>(), customer => customer.Name == company);
            // This run starts without the Catalogue context, so the lookup by name throws
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => TestRun.Run(company + "B", TestRun.Document("", "<ImportContext ContextName='Catalogue'/>")));
        }

        /// <summary>
        /// Both orders share one customer: Simple writes only the orders, and Extended adds the
        /// customer once after them because aggregations are keyed by the customer's key. An
        /// EndPath of Order keeps the customer out.
        /// </summary>
        [Theory]
        [InlineData("Simple", null, new[] { "Order", "Order" })]
        [InlineData("Extended", null, new[] { "Order", "Order", "Customer" })]
        [InlineData("Extended", "Order", new[] { "Order", "Order" })]
        public void ExportWritesEntitiesAndInExtendedModeEachAggregatedOnce(string mode, string endPath, string[] expected)
        {
            BatchInputProcessInfo info = TestRun.NewInfo(TestRun.NewCompany());
            var customer = new Customer { Code = "A" };
            info.CurrentContexts.Add("Orders", new ObjectContext("Orders", new List<BaseEntity> { new Order { Number = 1, Customer = customer }, new Order { Number = 2, Customer = customer } }));

            // The step runs directly against the prepared info, with no flow around it.
            SampleParser.RunStep(XElement.Parse(ExportOrders(mode, endPath)), null, info);

            XDocument written = XDocument.Load(Path.Combine(info.ProcessExportDir, "out", "orders.xml"));
            Assert.Equal(expected, written.Root.Elements().Select(element => element.Name.LocalName));
        }

        [Fact]
        public void DisposeRemovesTheContextAndRefusesAnUnknownOne()
        {
            BatchInputProcessInfo info = TestRun.NewInfo(TestRun.NewCompany());
            info.CurrentContexts.Add("Orders", new ObjectContext("Orders", new Order()));

            SampleParser.RunStep(XElement.Parse("<DisposeContext ContextName='Orders'/>"), null, info);

            Assert.Empty(info.CurrentContexts);
            // Disposing a name no longer present throws ArgumentException.
            Assert.Throws<ArgumentException>(() => SampleParser.RunStep(XElement.Parse("<DisposeContext ContextName='Orders'/>"), null, info));
        }

        private static void CreateOrder(BatchInputProcessInfo info, int number, string contextValue = "<ContextValue ContextName='Orders'/>")
        {
            // The item context carries the order field mappings that Order.BuildFromXml reads.
            var item = new XmlElementContext("Item", XElement.Parse(TestRun.OrderItem(number, "A")), new XmlFieldCollection(XElement.Parse(TestRun.OrderFields)));
            new CreateOrder().Initialize(XElement.Parse("<BusinessTransaction Name='CreateOrder'><Order>" + contextValue + "</Order></BusinessTransaction>"), item, info);
        }

        [Fact]
        public void ProcessContextBaseAddsThenPutsNewDataFirst()
        {
            BatchInputProcessInfo info = TestRun.NewInfo(TestRun.NewCompany());

            CreateOrder(info, 1);
            // After one call Orders holds the order itself, not a one-element list.
            Assert.Equal(1, ((Order)((ObjectContext)info.CurrentContexts["Orders"]).ContextData).Number);
            CreateOrder(info, 2);
            CreateOrder(info, 3);

            var orders = (IEnumerable<BaseEntity>)((ObjectContext)info.CurrentContexts["Orders"]).ContextData;
            // Later calls turn it into a list with the newest order first.
            Assert.Equal(new[] { 3, 2, 1 }, orders.Cast<Order>().Select(order => order.Number));
            // The Order child must hold a ContextValue element, and a Value element throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => CreateOrder(info, 4, "<Value ContextName='Orders'/>"));
        }

        /// <summary>
        /// This subclass only exposes the protected GetXElementOfParameters to the test.
        /// </summary>
        private class QueryTransaction : BusinessTransactionInputBase
        {
            public XElement Parameters(XElement batchInputElement)
            {
                return this.GetXElementOfParameters(batchInputElement);
            }
        }

        [Fact]
        public void GetXElementOfParametersPrefersTheQueryParametersChild()
        {
            XElement withQuery = XElement.Parse("<Query><QueryParameters/></Query>");
            XElement withoutQuery = XElement.Parse("<Query><Other/></Query>");

            Assert.Same(withQuery.Element("QueryParameters"), new QueryTransaction().Parameters(withQuery));
            // Without a QueryParameters child the element itself is returned.
            Assert.Same(withoutQuery, new QueryTransaction().Parameters(withoutQuery));
        }

        [Fact]
        public void ConsoleOutputListenerPrintsTheExportedZip()
        {
            string company = TestRun.NewCompany();
            string document = TestRun.Document(NewOrdersContext(company, TestRun.OrderItem(1, "A")), CreateOrders + ExportOrders("Simple", null));
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Console output is captured and restored in finally, so a failing run doesn't leave
            // later tests writing into this StringWriter.
            Console.SetOut(output);
            string zipPath;
            try
            {
                zipPath = new SampleParser().ExecuteXmlString(document, null, "U", company, new ConsoleOutputListener(), new[] { company }, new[] { "Company" }, new ProcessInfo(), new ApplicationInfo());
            }
            finally
            {
                Console.SetOut(console);
            }

            // The listener prints the same path that ExecuteXmlString returns.
            Assert.Contains("Exported data to " + zipPath + Environment.NewLine, output.ToString());
        }
    }
}
