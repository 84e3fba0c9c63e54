/*
 * Test helpers that build small batch-input documents and run them through SampleParser. Archive
 * files are written to the same folder layout ClientArchive reads, using the run's company as
 * owner and "Company" as owner type. Run loads the document and steps through the flow itself,
 * returning the process info to inspect; Execute goes through ExecuteXmlString instead and returns
 * its string result.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using AlneDex.BatchInput.Common.Process;
using AlneDex.BatchInput.Example;
using Fenlalio.CommonLibrary.BusinessTransactions;

namespace AlneDex.BatchInput.Common.Tests
{
    /// <summary>
    /// Runs of small documents: each run gets its own company code, which is also its owner in
    /// the archive, so runs don't share run folders or archive files.
    /// </summary>
    internal static class TestRun
    {
        /// <summary>
        /// Maps Number and Quantity under Order and a nested Customer with Code and Name, which are
        /// the elements OrderItem writes.
        /// </summary>
        public const string OrderFields =
            "<Fields xpath='Order'><Field Name='Number' xpath='Number'/><Field Name='Quantity' xpath='Quantity'/>"
            + "<Fields xpath='Customer'><Field Name='Code' xpath='Code'/><Field Name='Name' xpath='Name'/></Fields></Fields>";

        public static string NewCompany()
        {
            // "T" followed by the first 10 hex digits of a new Guid gives an 11-character code.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static string OrderItem(int number, string customerCode)
        {
            return string.Format("<Order><Number>{0}</Number><Quantity>1.5</Quantity><Customer><Code>{1}</Code><Name>N</Name></Customer></Order>", number, customerCode);
        }

        public static string Document(string contexts, string flow)
        {
            return string.Format("<BatchInput><ContextList>{0}</ContextList><Flow>{1}</Flow></BatchInput>", contexts, flow);
        }

        public static void AddArchiveFile(string company, string fileId, string contents)
        {
            // This is <ArchiveFolder>/Company/<company>, so RetrieveFileData with owner company
            // and owner type "Company" finds fileId here.
            string folder = Path.Combine(ConfigurationManager.AppSettings["ArchiveFolder"], "Company", company);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileId), contents);
        }

        public static BatchInputProcessInfo NewInfo(string company)
        {
            // The owners and owner types arrays each hold one entry, pairing the company with
            // "Company" as AddArchiveFile lays out.
            return new BatchInputProcessInfo(company, "U", null, new[] { company }, new[] { "Company" }, new ProcessInfo(), new ApplicationInfo());
        }

        /// <summary>
        /// Loads the document and runs its flow's steps as SampleParser.ProcessFlow does, keeping
        /// the process info to look at.
        /// </summary>
        public static BatchInputProcessInfo Run(string company, string document)
        {
            BatchInputProcessInfo info = NewInfo(company);
            XElement flow = new SampleParser().LoadBatchInputXmlString(document, null, info);
            foreach (XElement step in flow.Elements())
            {
                SampleParser.RunStep(step, null, info);
            }
            return info;
        }

        public static string Execute(string company, string document)
        {
            return new SampleParser().ExecuteXmlString(document, null, "U", company, null, new[] { company }, new[] { "Company" }, new ProcessInfo(), new ApplicationInfo());
        }
    }
}
