/*
 * Declares a field that is located in XML by an XPath string.
 */
namespace AlneDex.BatchInput.Common.Contexts
{
    using AlneDex.BatchInput.Common.Interfaces;

    public interface IXmlField
    {
        string XPath { get; set; }

    }
}
