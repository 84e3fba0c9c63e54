using System.Xml.Linq;
using AlneDex.BatchInput.Base;
using AlneDex.BatchInput.Common.Contexts;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;

namespace AlneDex.BatchInput.Example
{
    /// <summary>
    /// Builds an order from the current ForEach item and hands it to each context that the
    /// transaction's Order child names, so the items build up one list.
    /// </summary>
    public class CreateOrder : BusinessTransactionOuputBase, IBusinessTransactionBase
    {
        public string BusinessTransactionName { get { return "CreateOrder"; } }
        public string Name { get; set; }
        public string Description { get; set; }
        public Order Order { get; private set; }

        public void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            var item = (XmlElementContext)context;
            this.Order = (Order)new Order().BuildFromXml(item.ContextData, item.MappingFields);
            this.ProcessContextBase(batchInputElement, this, info, new[] { "Order" });
        }
    }
}
