/*
 * Runs a block of nested releases once for each item of a registered context. Each item is wrapped
 * in its own context and registered under ObjectName, so the nested releases, which a subclass
 * builds through GetReleaseByNameInternal, can find it by name. The entry is removed after each
 * pass. Supported items are the child elements of an XML file context and the members of an
 * enumerable object context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using AlneDex.BatchInput.Common.Contexts;
using AlneDex.BatchInput.Common.Enums;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;

using Fenlalio.CommonLibrary.Entities;

namespace AlneDex.BatchInput.Common.Releases
{
    public abstract class ForEachReleaseBase : IReleaseBase
    {
        public string ReleaseName { get { return "ForEach"; } }
        public string ContextName { get; set; }
        public string ObjectName { get; set; }
        public IPackageBase Package { get; set; }

        public ForEachReleaseBase()
        {

        }

        public ForEachReleaseBase(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            this.Initialize(batchInputElement, context, info);
        }

        public void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            this.ObjectName = batchInputElement.Attribute("Object").Value;
            this.ContextName = batchInputElement.Attribute("InContext").Value;

            // The nested releases are the children of the element's first child; First throws when
            // the element has no child element.
            IEnumerable<XElement> elementsForEach = batchInputElement.Elements().First().Elements();

            // An unregistered context name, a null entry or a context of any other type runs
            // nothing.
            if (info.CurrentContexts.ContainsKey(ContextName))
            {
                IContext elementContext = info.CurrentContexts[ContextName];

                if (elementContext != null)
                {
                    if (elementContext is XmlFileContext)
                    {
                        XmlFileContext currentContext = (XmlFileContext)elementContext;
                        IContext elementLocalCtx = null;
                        foreach (XElement element in currentContext.GetXPathElement().Elements())
                        {
                            // Each item context gets the file context's field map, which is null
                            // when the file had no Fields element.
                            elementLocalCtx = new XmlElementContext(ObjectName, element, currentContext.Fields);

                            // Remove followed by Add replaces any entry already under ObjectName,
                            // including one from an enclosing loop. Because the entry is removed
                            // after each pass, such an entry is gone once the loop has run at
                            // least once.
                            if (info.CurrentContexts.ContainsKey(ObjectName))
                            {
                                info.CurrentContexts.Remove(ObjectName);
                                info.CurrentContexts.Add(ObjectName, elementLocalCtx);
                            }
                            else
                            {
                                info.CurrentContexts.Add(ObjectName, elementLocalCtx);
                            }                            

                            foreach (XElement elementForEach in elementsForEach)
                            {
                                // Nested releases run in document order, once per item, so 3 items
                                // and 2 nested elements call the subclass method 6 times.
                                GetReleaseByNameInternal(elementForEach, elementLocalCtx, info);
                            }

                            if (info.CurrentContexts.ContainsKey(ObjectName))
                            {
                                info.CurrentContexts.Remove(ObjectName);                                
                            }
                        }
                    }
                    else if (elementContext is ObjectContext)
                    {
                        ObjectContext currentContext = (ObjectContext)elementContext;
                        IContext elementLocalCtx = null;
                        // An object context whose data is not enumerable runs nothing. A string is
                        // IEnumerable, so string data is iterated one character at a time.
                        if (currentContext.ContextData is IEnumerable)
                        {
                            foreach (object element in (currentContext.ContextData as IEnumerable))
                            {
                                elementLocalCtx = new ObjectContext(ObjectName, element);
                                if (info.CurrentContexts.ContainsKey(ObjectName))
                                {
                                    info.CurrentContexts.Remove(ObjectName);
                                    info.CurrentContexts.Add(ObjectName, elementLocalCtx);
                                }
                                else
                                {
                                    info.CurrentContexts.Add(ObjectName, elementLocalCtx);
                                }
                                foreach (XElement elementForEach in elementsForEach)
                                {
                                    GetReleaseByNameInternal(elementForEach, elementLocalCtx, info);
                                }

                                // As in the XML branch, the item context is removed after each
                                // pass.
                                if (info.CurrentContexts.ContainsKey(ObjectName))
                                {
                                    info.CurrentContexts.Remove(ObjectName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called with the item's context both as an argument and as the registry entry under
        /// ObjectName.
        /// </summary>
        public abstract void GetReleaseByNameInternal(XElement rel, IContext elementLocalCtx, BatchInputProcessInfo info);

        public IPackageBase GetPackageByName(string name, XElement pack, IContext context, BatchInputProcessInfo info)
        {
            throw new NotImplementedException();
        }

        public IPackageBase GetPackageByName(string name)
        {
            throw new NotImplementedException();
        }
    }
}
