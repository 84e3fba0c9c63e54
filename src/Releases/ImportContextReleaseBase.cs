/*
 * Imports the records of one named context from an XML file context into the store. Initialize
 * reads ContextName and an optional Mode from the batch input element, then calls
 * ProcessContextInternal. That method looks the context up in info.CurrentContexts, deserializes
 * it into entities, links them, marks them new, validates them and persists them. Subclasses must
 * override InitializeBaseEntityDeserializer, which Initialize calls first and which throws by
 * default. Only XmlFileContext is supported; any other context type, or a null context, raises
 * ArgumentException.
 */
namespace AlneDex.BatchInput.Common.Releases
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Schema;
    using System.Xml.Linq;
    using Fenlalio.CommonLibrary.Entities;
    using AlneDex.BatchInput.Common.Contexts;
    using AlneDex.BatchInput.Common.Interfaces;
    using Fenlalio.CommonLibrary.BusinessTransactions;
    using AlneDex.BatchInput.Common.Process;
    using AlneDex.BatchInput.Common.Enums;

    public abstract class ImportContextReleaseBase : IReleaseBase
    {
        /// <summary>
        /// Fixed for every instance, unlike ContextName, which comes from the XML.
        /// </summary>
        public string ReleaseName
        { get { return "ImportContext"; } }
        public string ContextName { get; set; }
        public IPackageBase Package { get; set; }
        public ImportMode Mode { get; set; }

        /// <summary>
        /// ContextName stays null until Initialize is called.
        /// </summary>
        public ImportContextReleaseBase()
        {
        }
        /// <summary>
        /// Constructing with arguments runs the whole import at once, since Initialize ends by
        /// processing the context.
        /// </summary>
        public ImportContextReleaseBase(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            this.Initialize(batchInputElement, context, info);
        }
        public void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info)
        {
            this.InitializeBaseEntityDeserializer();
            // The ContextName attribute is required: when it is absent, Attribute returns null and
            // reading Value throws.
            ContextName = batchInputElement.Attribute("ContextName").Value;
            var modeAttribute = batchInputElement.Attribute("Mode");
            // Enum.Parse matches names case-sensitively, so Mode="Safe" gives ImportMode.Safe,
            // while "safe" or an unknown name throws ArgumentException.
            if (modeAttribute != null)
                Mode = (ImportMode)Enum.Parse(typeof(ImportMode), modeAttribute.Value);
            else Mode = ImportMode.Bulk;
            // Runs last because the lookup needs ContextName and deserialization needs Mode.
            ProcessContextInternal(this.ContextName, info);
        }

        /// <summary>
        /// Called first by Initialize; the base version throws, so every concrete release must
        /// override it.
        /// </summary>
        public virtual void InitializeBaseEntityDeserializer()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Virtual hook that throws NotImplementedException unless a subclass overrides it.
        /// </summary>
        public virtual IPackageBase GetPackageByName(string name, XElement pack, IContext context, BatchInputProcessInfo info)
        {
            throw new NotImplementedException();
        }

        public virtual void ProcessContextInternal(string contextName, BatchInputProcessInfo info)
        {
            var context = info.CurrentContexts[this.ContextName];
            var businessTransaction = new BusinessTransaction(this.ContextName, info.ApplicationInfo, info.SessionInfo, info.ProcessInfo, false);
            if (context != null)
            {
                if (context is XmlFileContext)
                {
                    var xmlCtx = (XmlFileContext)context;

                    // The parsed Mode is handed to the deserializer here, its only use in this
                    // class.
                    var objectsFromXml = xmlCtx.Deserialize(this.Mode);
                    // Aggregations are filled before validation, so validation runs on entities
                    // that are already linked.
                    this.FillObjectsAggregations(objectsFromXml);
                    foreach (var entity in objectsFromXml)
                    {
                        entity.MarkNew(true);
                    }

                    // Every record is validated before any is saved, so an invalid record leaves
                    // nothing of the import in the store.
                    foreach (BaseEntity obj in objectsFromXml)
                    {
                        if (!obj.ValidateOnBatchInputImport())
                        {
                            throw new Exception();
                        }
                    }
                    foreach (BaseEntity obj in objectsFromXml)
                    {
                        obj.Persist();
                    }

                    Console.WriteLine("Imported {0}.", this.ContextName);
                }
                else throw new ArgumentException(string.Format("Context serialization not supported for context type {0}.", context.ToString()));
            }
            else throw new ArgumentException(string.Format("Context to serialize {0} not found in available contexts.", this.ContextName));
        }
                
        private void Validate(XmlFileContext xmlCtx)
        {
            // Create the XmlSchemaSet class.
            XmlSchemaSet sc = new XmlSchemaSet();

            sc.Add("http://www.vendor.example/mdastudio/models/batchInputEntitiesModel", System.Xml.XmlReader.Create(new System.IO.FileStream("C:\\@Work\\AlneDex\\1_Applications\\BatchInput\\2_Src\\Xsd\\BatchInputEntitiesModel.gen.xsd", System.IO.FileMode.Open)));
            sc.Add("http://www.vendor.example/mdastudio/models/batchInputExpressionModel", System.Xml.XmlReader.Create(new System.IO.FileStream("C:\\@Work\\AlneDex\\1_Applications\\MdaStudio\\Mstudio\\XmlSchemas\\BatchInputExpressionModel.xsd", System.IO.FileMode.Open)));

            xmlCtx.ContextData.Validate(sc, (obj, evt) =>
            {
                throw new Exception("Invalid element " + evt.Message + evt.Exception + obj.GetType().ToString() + obj.ToString());
            });

        }


        /// <summary>
        /// Passes the whole list, including the entity itself, to each entity in turn.
        /// </summary>
        private void FillObjectsAggregations(List<BaseEntity> entities)
        {
            foreach (BaseEntity entity in entities)
            {
                entity.FillObjectsAggregations(entities);
            }
        }

        /// <summary>
        /// Not virtual, so subclasses cannot override it; it always throws NotImplementedException.
        /// </summary>
        public IPackageBase GetPackageByName(string name)
        {
            throw new NotImplementedException();
        }
    }
}
