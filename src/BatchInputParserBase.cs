/*
 * Loads a batch input XML definition, registers its parameters and contexts in a
 * BatchInputProcessInfo, and hands its Flow element to a subclass through ProcessFlow. Each public
 * Execute method builds a fresh info from the caller's user, company, listener, owners and process
 * details, then loads and runs. Loading must come first so the parameters and contexts are already
 * in info when ProcessFlow runs. When the flow has exported files, running zips them and returns
 * the zip path. GetParameters only reads parameter definitions without running anything.
 */
using AlneDex.BatchInput.Common.Contexts;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Parameters;
using AlneDex.BatchInput.Common.Process;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fenlalio.CommonLibrary.BusinessTransactions;
using Fenlalio.CommonLibrary.Listeners;

namespace AlneDex.BatchInput.Common
{
    public abstract class BatchInputParserBase
    {
        public void Execute(List<string> paths, Dictionary<string, object> parameters, string user, string company, IListener listener, string[] owners, string[] ownerTypes, ProcessInfo pInfo, ApplicationInfo aInfo)
        {
            var info = new BatchInputProcessInfo(company, user, listener, owners, ownerTypes, pInfo, aInfo);
            XElement flow = null;

            // One info serves every path, so contexts and parameters from earlier files stay in it
            // when later files load, and each file's run result is discarded.
            foreach (string path in paths)
            {
                flow = LoadBatchInputFile(path, parameters, info);
                RunBatchInput(flow, info);
                
            }
        }

        public string ExecuteFile(string path, Dictionary<string, object> parameters, string user, string company, IListener listener, string[] owners, string[] ownerTypes, ProcessInfo pInfo, ApplicationInfo aInfo)
        {
            var info = new BatchInputProcessInfo(company, user, listener, owners, ownerTypes, pInfo, aInfo);
            var flow = LoadBatchInputFile(path, parameters, info);
            return RunBatchInput(flow, info);
        }

        public string ExecuteXmlString(string xmlcontents, Dictionary<string, object> parameters, string user, string company, IListener listener, string[] owners, string[] ownerTypes, ProcessInfo pInfo, ApplicationInfo aInfo)
        {
            var info = new BatchInputProcessInfo(company, user, listener, owners, ownerTypes, pInfo, aInfo);
            var flow = LoadBatchInputXmlString(xmlcontents, parameters, info);
            return RunBatchInput(flow, info);
        }

        public List<IBatchInputParameter> GetParameters(string xmlContents, IListener listener)
        {
            List<IBatchInputParameter> result = null;
            XDocument xml = null;
            if (xmlContents != null)
            {
                xml = XDocument.Parse(xmlContents);
            }
            else
            {
                throw new ArgumentException("Either xmlContents or xmlPath must not be null.");
            }

            XElement root = xml.Root;

            XElement parametersElem = root.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == "Parameters");

            // Without a Parameters element the method returns null rather than an empty list.
            if (parametersElem != null)
            {
                result = new List<IBatchInputParameter>();

                foreach (XElement parameterElem in parametersElem.Elements())
                {
                    // Only definitions are read here, so the helper gets no parameter values.
                    IBatchInputParameter parameter = ParameterHelper.GetParameter(null, parameterElem);
                    result.Add(parameter);
                }
            }

            return result;

        }

        public XElement LoadBatchInputXmlString(string xmlContents, Dictionary<string, object> parameters, BatchInputProcessInfo info)
        {
            return LoadBatchInput(xmlContents, null, parameters, info);
        }

        public XElement LoadBatchInputFile(string xmlPath, Dictionary<string, object> parameters, BatchInputProcessInfo info)
        {
            return LoadBatchInput(null, xmlPath, parameters, info);
        }

        private XElement LoadBatchInput(string xmlContents, string xmlPath, Dictionary<string, object> parameters, BatchInputProcessInfo info)
        {
            XDocument xml = null;
            // When both contents and a path are given, the contents win and the path is ignored.
            if (xmlContents != null)
            {
                xml = XDocument.Parse(xmlContents);
            }
            else if(xmlPath != null)
            {
                xml = XDocument.Load(xmlPath);
            }
            else
            {
                throw new ArgumentException("Either xmlContenst or xmlPath must not be null.");
            }

            XElement root = xml.Root;

            XElement configurationElement = root.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == "Configuration");

            XElement parametersElem = root.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == "Parameters");

            XElement contextList = root.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == "ContextList");

            // The Flow element is what gets run; if it is absent, null is returned and passed on
            // to ProcessFlow.
            XElement logic = root.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == "Flow");

            // Parameter values plus a Parameters element register the parameters; no values with a
            // non-empty Parameters element is an error; every other case skips parameters, for
            // example values given but no Parameters element.
            if (parameters != null && parametersElem != null)
            {
                ProcessParameters(parameters, parametersElem, info);
            }
            else if (parameters == null && parametersElem != null && parametersElem.Elements().Count() > 0)
            {
                throw new ArgumentException("Missing parameters.");
            }
            // Contexts are built after parameters, and a ContextList element must be present since
            // its children are read without a null check.
            ProcessContexts(contextList, info);

            return logic;
        }

        protected abstract void ProcessFlow(XElement flowElem, BatchInputProcessInfo info);

        private string RunBatchInput(XElement flowElement, BatchInputProcessInfo info)
        {
            string result = null;
            ProcessFlow(flowElement, info);

            // The result is the zip path only when the flow exported something; otherwise it stays
            // null.
            if (info.HasExportedFile)
            {
                info.Write(string.Format("Exported data to {0}", info.ZipExportedFiles()));
                result = info.ExportedZipFilePath;
            }

            return result;
        }

        private void ProcessContexts(XElement contextListElem, BatchInputProcessInfo info)
        {
            var contexts = contextListElem.Elements();

            foreach (XElement ctxElem in contexts)
            {
                // The element's own name chooses the context type, for example a CsvFileContext
                // element builds a CSV context.
                IContext ctx = ContextHelper.GetContextByName(ctxElem.Name.LocalName, ctxElem, info);
                
                info.CurrentContexts.Add(ctx.ContextName, ctx);
            }
        }

        private void ProcessParameters(Dictionary<string, object> parameters, XElement parametersElem, BatchInputProcessInfo info)
        {
            foreach (XElement parameterElem in parametersElem.Elements())
            {
                // Each parameter is built from its definition and the caller's values and stored
                // under its own Name.
                IBatchInputParameter parameter = ParameterHelper.GetParameter(parameters, parameterElem);
                info.CurrentParameters.Add(parameter.Name, parameter);
            }
        }
    }
}
