/*
 * Removes a named context from the run's registry when the release is initialized, and throws if
 * that name is not registered.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using AlneDex.BatchInput.Common.Enums;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;

namespace AlneDex.BatchInput.Common.Releases
{
    public abstract class DisposeContextReleaseBase : IReleaseBase
    {
        public string ReleaseName { get { return "DisposeContext"; } }
        public string ContextName { get; set; }
        public IPackageBase Package { get; set; }

        /// <summary>
        /// This constructor does nothing, so Initialize has to be called before the context is
        /// dropped.
        /// </summary>
        public DisposeContextReleaseBase()
        {

        }
        public DisposeContextReleaseBase(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            this.Initialize(batchInputElement, context, info);
        }

        public void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            this.ContextName = batchInputElement.Attribute("ContextName").Value;

            if (info.CurrentContexts.ContainsKey(ContextName))
            {
                info.CurrentContexts.Remove(ContextName);
                // Forces a garbage collection right after the registry drops its reference. Memory
                // held by a large context, such as a loaded document, can then be reclaimed at
                // once if nothing else refers to it.
                GC.Collect();
            }
            else
            {
                throw new ArgumentException(string.Format("Context {0} not found in available contexts.", ContextName));
            }
        }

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
