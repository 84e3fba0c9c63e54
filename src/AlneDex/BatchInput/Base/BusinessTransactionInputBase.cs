/*
 * Finds where a batch input element keeps its parameters: its single QueryParameters child if
 * present, otherwise the element itself.
 */
using System.Linq;
using System.Xml.Linq;

namespace AlneDex.BatchInput.Base
{
    public class BusinessTransactionInputBase
    {
        protected XElement GetXElementOfParameters(XElement batchInputElement)
        {
            var xelem = batchInputElement.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == "QueryParameters");
            if(xelem != null)
            {
                return xelem;
            }

            return batchInputElement;
        }
    }
}
