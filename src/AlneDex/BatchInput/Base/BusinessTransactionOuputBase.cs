/*
 * Turns values produced by a business transaction into named contexts and folds them into the
 * batch run's shared context table. ProcessContextBase looks up, for each requested element name,
 * the matching child of the XML result description. It reads the same-named property from the
 * result object by reflection and creates one ObjectContext per ContextValue child.
 * ProcessResultContexts then adds each new context, or, when the name is already taken,
 * MergeContext replaces the old context with one holding the new items followed by the old ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AlneDex.BatchInput.Common.Parameters;
using AlneDex.BatchInput.Common.Process;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Contexts;
using Fenlalio.CommonLibrary.Entities;
using Fenlalio.CommonLibrary.Collections;

namespace AlneDex.BatchInput.Base
{
    public class BusinessTransactionOuputBase
    {
        /// <summary>
        /// A null xmlElement yields no new contexts, so info is left unchanged.
        /// </summary>
        protected void ProcessContextBase(XElement xmlElement, object obj, BatchInputProcessInfo info, string[] elements)
        {
            List<IContext> result = new List<IContext>();

            if (xmlElement != null)
            {
                foreach (string element in elements)
                {
                    ProcessResultContextElement(xmlElement, obj, result, element);
                }
            }
            
            ProcessResultContexts(info, result);
        }

        protected void ProcessResultContextElement(XElement xmlElement, object obj, List<IContext> result, string elementName)
        {
            // Two children with the same name make SingleOrDefault throw; a missing or empty
            // element adds nothing.
            var contextElem = xmlElement.Elements().SingleOrDefault(elemName => elemName.Name.LocalName == elementName);

            if (contextElem != null && contextElem.Elements().Count() > 0)
            {
                foreach (var element in contextElem.Elements())
                {
                    if (element.Name.LocalName == "ContextValue")
                    {
                        var xAttr = element.Attribute("ContextName");
                        var ctxName = xAttr.Value;
                        // The value comes from the property named like the element, not like the
                        // context, so every ContextValue under one element gets the same value.
                        var propertyInfo = obj.GetType().GetProperty(elementName);
                        var value = propertyInfo.GetValue(obj,null);
                        var ctx = new ObjectContext(ctxName, value);

                        result.Add(ctx);
                    }
                    else
                    {
                        // Any child other than ContextValue stops the whole run with an exception.
                        throw new ArgumentException("Could not find ContextValue.");
                    }
                }
            }
        }

        protected void ProcessResultContexts(BatchInputProcessInfo info, List<IContext> result)
        {
            foreach (var ctx in result)
            {
                if (info.CurrentContexts.ContainsKey(ctx.ContextName))
                {
                    var currentCtx = info.CurrentContexts[ctx.ContextName];

                    // An existing context of the same name must be an ObjectContext, or this cast
                    // throws.
                    var currObjCtx = (ObjectContext)currentCtx;

                    MergeContext(currObjCtx, ctx, info);
                }
                else
                {
                    info.CurrentContexts.Add(ctx.ContextName, ctx);
                }
            }
        }

        /// <summary>
        /// Builds a flat list where the new context's items come first and the current items
        /// follow, for example current data [A] and new data [B, C] become [B, C, A]. Entity lists
        /// and single entities give a BaseEntity list; other data gives an object list.
        /// </summary>
        protected void MergeContext(ObjectContext currObjCtx, IContext ctx, BatchInputProcessInfo info)
        {
            IEnumerable<object> newObjects;

            if (currObjCtx.ContextData is IEnumerable<BaseEntity>)
            {
                var entities = new CustomList<BaseEntity>();
                AddNewContextToEntityList(entities, ctx);
                entities.AddRange((IEnumerable<BaseEntity>)currObjCtx.ContextData);
                newObjects = entities;
            }

            else if (currObjCtx.ContextData is IEnumerable<object>)
            {
                var entities = new CustomList<object>();
                AddNewContextToEntityList(entities, ctx);
                entities.AddRange((IEnumerable<object>)currObjCtx.ContextData);
                newObjects = entities;
            }
            else if(currObjCtx.ContextData is BaseEntity)
            {
                var entities = new CustomList<BaseEntity>();
                AddNewContextToEntityList(entities, ctx);
                entities.Add((BaseEntity)((ObjectContext)info.CurrentContexts[ctx.ContextName]).ContextData);
                newObjects = entities;
            }
            else
            {
                var entities = new CustomList<object>();
                AddNewContextToEntityList(entities, ctx);
                entities.Add(((ObjectContext)info.CurrentContexts[ctx.ContextName]).ContextData);
                newObjects = entities;
            }
            var newObjContext = new ObjectContext(ctx.ContextName, newObjects);

            // Remove followed by Add replaces the entry under the same name with the merged
            // context.
            info.CurrentContexts.Remove(ctx.ContextName);
            info.CurrentContexts.Add(ctx.ContextName, newObjContext);
        }

        /// <summary>
        /// Enumerable data of T is added item by item; anything else is cast to T as one item,
        /// which throws if the cast fails, and contexts other than ObjectContext are rejected.
        /// </summary>
        protected void AddNewContextToEntityList<T>(CustomList<T> finalList, IContext ctx)
        {
            if (ctx is ObjectContext)
            {
                var entityCtx = (ObjectContext)ctx;
                if (entityCtx.ContextData is IEnumerable<T>)
                {
                    finalList.AddRange((IEnumerable<T>)entityCtx.ContextData);
                }
                else
                {
                    finalList.Add((T)entityCtx.ContextData);
                }
            }
            else
            {
                throw new Exception("Unsupported data type");
            }
        }
    }
}
