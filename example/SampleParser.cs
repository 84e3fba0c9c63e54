/*
 * Drives a batch flow: each child element of the Flow is run in document order with no context,
 * and RunStep picks the step class by the element's local name. ForEach hands each nested step
 * back to RunStep together with the item's context, so nested and top-level steps share one
 * dispatch. The small subclasses only pass their arguments to the release bases, and ImportContext
 * also registers the entity types an import may read.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using AlneDex.BatchInput.Common;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;
using AlneDex.BatchInput.Common.Releases;
using Fenlalio.CommonLibrary.Entities;

namespace AlneDex.BatchInput.Example
{
    /// <summary>
    /// Runs each child of Flow as a step.
    /// </summary>
    public class SampleParser : BatchInputParserBase
    {
        protected override void ProcessFlow(XElement flowElem, BatchInputProcessInfo info)
        {
            foreach (XElement step in flowElem.Elements())
            {
                RunStep(step, null, info);
            }
        }

        /// <summary>
        /// Chooses the step's class by the element's name; a BusinessTransaction element names its
        /// transaction.
        /// </summary>
        public static void RunStep(XElement step, IContext context, BatchInputProcessInfo info)
        {
            switch (step.Name.LocalName)
            {
                case "ImportContext":
                    new ImportContext(step, context, info);
                    break;
                case "ExportContext":
                    new ExportContext(step, context, info);
                    break;
                case "DisposeContext":
                    new DisposeContext(step, context, info);
                    break;
                case "ForEach":
                    new ForEach(step, context, info);
                    break;
                case "BusinessTransaction":
                    // The candidate list holds only CreateOrder, so any other Name makes Single
                    // throw InvalidOperationException, and a missing Name attribute fails before
                    // the match.
                    IBusinessTransactionBase transaction = new IBusinessTransactionBase[] { new CreateOrder() }
                        .Single(candidate => candidate.BusinessTransactionName == step.Attribute("Name").Value);
                    transaction.Initialize(step, context, info);
                    break;
                default:
                    // An element that names no known step stops the flow here rather than being
                    // skipped.
                    throw new ArgumentException(string.Format("Unknown step {0}.", step.Name.LocalName));
            }
        }
    }

    public class ImportContext : ImportContextReleaseBase
    {
        public ImportContext(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
            : base(batchInputElement, context, info)
        {
        }

        public override void InitializeBaseEntityDeserializer()
        {
            // Entities are looked up by simple class name, so these calls let Customer and Order
            // elements in an imported file be read.
            BaseEntityDeserializer.Register<Customer>();
            BaseEntityDeserializer.Register<Order>();
        }
    }

    public class ExportContext : ExportContextReleaseBase
    {
        public ExportContext(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
            : base(batchInputElement, context, info)
        {
        }
    }

    public class DisposeContext : DisposeContextReleaseBase
    {
        public DisposeContext(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
            : base(batchInputElement, context, info)
        {
        }
    }

    public class ForEach : ForEachReleaseBase
    {
        public ForEach(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
            : base(batchInputElement, context, info)
        {
        }

        public override void GetReleaseByNameInternal(XElement rel, IContext elementLocalCtx, BatchInputProcessInfo info)
        {
            // CreateOrder casts the context it gets to XmlElementContext, so a BusinessTransaction
            // step can only run in a ForEach over XML items.
            SampleParser.RunStep(rel, elementLocalCtx, info);
        }
    }
}
