/*
 * Builds contexts from their XML element names and reads values out of object contexts by dotted
 * path.
 */
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;
using System;
using System.Linq;
using System.Xml.Linq;

namespace AlneDex.BatchInput.Common.Contexts
{
    public static class ContextHelper
    {
        public static IContext GetContextByName(string name, XElement element, BatchInputProcessInfo info)
        {
            IContext result = null;
            switch (name)
            {
                case "CsvFileContext":
                    result = new CsvFileContext(element,info);
                    break;
                case "XmlFileContext":
                    result = new XmlFileContext(element, info);
                    break;
                default:
                    // Only CsvFileContext and XmlFileContext are known; any other element name
                    // throws.
                    throw new ArgumentException("Unkown type name.");
            }

            return result;
        }

        // Use this method to extract an object from the contexts.
        public static T GetObjectFromObject<T>(ObjectContext ctx, string path)
        {
            T result = default(T);

            // Resolution follows ObjectContext.GetData; a value of another type makes the cast
            // throw.
            result = (T)ctx.GetData(path);

            return result;
        }
    }
}
