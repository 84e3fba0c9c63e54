/*
 * Writes a registered object context to a file in the run's export folder when the release is
 * initialized. Initialize reads the target subfolder, file name, context name, export mode and a
 * list of end paths from the release element. It creates the folder, then calls
 * ProcessContextInternal, which hands the context to its Serialize method.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using AlneDex.BatchInput.Common.Contexts;
using AlneDex.BatchInput.Common.Enums;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Process;

using Fenlalio.CommonLibrary.Entities;

namespace AlneDex.BatchInput.Common.Releases
{
    public abstract class ExportContextReleaseBase : IReleaseBase
    {
        private string baseDir = ConfigurationManager.AppSettings["MagicBucket"];

        public string ReleaseName { get { return "ExportContext"; } }
        public string ContextName { get; set; }
        public string Filename { get; set; }
        public string Path { get; set; }
        public IPackageBase Package { get; set; }
        public ExportMode Mode { get; set; }
        public List<string> EndPaths { get; set; }

        public ExportContextReleaseBase() { }

        public ExportContextReleaseBase(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            this.Initialize(batchInputElement, context, info);
        }

        public void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            // Path is appended to the run folder as given, e.g. run folder + "out".
            this.Path = info.ProcessExportDir + batchInputElement.Attribute("Path").Value;

            // CreateDirectory also builds missing parent folders and does nothing if the folder
            // exists, so the run folder itself need not exist yet.
            Directory.CreateDirectory(this.Path);

            this.Filename = batchInputElement.Attribute("Filename").Value;
            this.ContextName = batchInputElement.Attribute("ContextName").Value;

            XAttribute modeAttribute = batchInputElement.Attribute("Mode");

            if (modeAttribute != null)
            {
                // Enum.Parse here is case-sensitive and throws for a name that ExportMode does not
                // have; without a Mode attribute the export is Simple.
                this.Mode = (ExportMode)Enum.Parse(typeof(ExportMode), modeAttribute.Value);
            }
            else
            {
                this.Mode = ExportMode.Simple;
            }

            IEnumerable<XElement> endPaths = batchInputElement.Elements();

            this.EndPaths = new List<string>();

            // Every child element counts as an end path, whatever its name, and must carry a Value
            // attribute.
            if (endPaths != null && endPaths.Count() > 0)
            {
                foreach (XElement path in endPaths)
                {
                    this.EndPaths.Add(path.Attribute("Value").Value);
                }
            }

            this.ProcessContextInternal(ContextName, info);
        }

        public virtual IPackageBase GetPackageByName(string name, XElement pack, IContext context, BatchInputProcessInfo info)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Subclasses can override this to export a context differently.
        /// </summary>
        public virtual void ProcessContextInternal(string contextName, BatchInputProcessInfo info)
        {
            // The lookup uses the ContextName property. A name that is not registered is skipped
            // without error, while a registered null entry or a context other than ObjectContext
            // throws ArgumentException.
            if (info.CurrentContexts.ContainsKey(ContextName))
            {
                IContext currentContext = info.CurrentContexts[ContextName];

                if (currentContext != null)
                {
                    if (currentContext is ObjectContext)
                    {
                        ObjectContext context = (ObjectContext)currentContext;

                        // Adds the platform's separator only when Path lacks a trailing separator.
                        string pathWithFilename = string.Format("{0}{1}{2}", Path, (Path.EndsWith("\\") || Path.EndsWith("/")) ? "" : System.IO.Path.DirectorySeparatorChar.ToString(), Filename);

                        // For a Path ending in "out" and a Filename of "data.xml", Serialize
                        // receives the folder, one separator and then "data.xml"; the path it
                        // returns is what gets printed.
                        string exportedPath = context.Serialize(pathWithFilename, Mode, EndPaths, info);

                        Console.WriteLine("Exported {0} to {1}.", ContextName, exportedPath);
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("Context serialization not supported for context type {0}.", currentContext.ToString()));
                    }
                }
                else
                {
                    throw new ArgumentException(string.Format("Context to serialize {0} not found in available contexts.", ContextName));
                }
            }
        }

        public IPackageBase GetPackageByName(string name)
        {
            throw new NotImplementedException();
        }
    }
}
