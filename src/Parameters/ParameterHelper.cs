/*
 * Builds a parameter object from its XML definition and can fill its value from a dictionary of
 * supplied values keyed by the parameter name. The first child of the definition picks the kind:
 * user code, company code, or a Type element whose own first child names the value type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using AlneDex.BatchInput.Common.Interfaces;

namespace AlneDex.BatchInput.Common.Parameters
{
    public static class ParameterHelper
    {
        public static IBatchInputParameter GetParameter(Dictionary<string, object> parameters, XElement parameterElement)
        {
            IBatchInputParameter parameter = null;

            string name = parameterElement.Attribute("Name").Value;
            // First throws InvalidOperationException when the definition has no child element.
            XElement specialParameterElement = parameterElement.Elements().First();

            // When the first child has any other name, no case matches and the method returns
            // null.
            switch (specialParameterElement.Name.LocalName)
            {
                case "UserCodeParameter":
                    parameter = new UserCodeBatchInputParameter(name);
                    break;
                case "CompanyCodeParameter":
                    parameter = new CompanyCodeBatchInputParameter(name);
                    break;
                case "Type":
                    // Only the first child of Type is read; for example, a Type element containing
                    // Int gives a BatchInputParameter<int>.
                    XElement subParam = specialParameterElement.Elements().First();

                    switch (subParam.Name.LocalName)
                    {
                        // NIEId and Long both yield a long parameter, just as Float and Single
                        // both yield a float parameter.
                        case "NIEId":
                            parameter = new BatchInputParameter<long>(name);
                            // With a null dictionary, the parameter keeps the default of its type.
                            // Otherwise the name must be a key, or the indexer throws
                            // KeyNotFoundException. A string is parsed, and any other object is
                            // unboxed, which needs the exact boxed type: a boxed int given for a
                            // long throws InvalidCastException.
                            if (parameters != null)
                                ((BatchInputParameter<long>)parameter).Value = parameters[name] is String ? Int64.Parse((String)parameters[name]) : (Int64)parameters[name];
                            break;
                        case "String":
                            parameter = new BatchInputParameter<string>(name);
                            // A string needs no parsing, and a value that is not a string throws
                            // InvalidCastException.
                            if (parameters != null)
                                ((BatchInputParameter<string>)parameter).Value = (string)parameters[name];
                            break;
                        case "Bool":
                            parameter = new BatchInputParameter<bool>(name);
                            if (parameters != null)
                                ((BatchInputParameter<bool>)parameter).Value = parameters[name] is String ? Boolean.Parse((String)parameters[name]) : (bool)parameters[name];
                            break;
                        case "Short":
                            parameter = new BatchInputParameter<short>(name);
                            if (parameters != null)
                                ((BatchInputParameter<short>)parameter).Value = parameters[name] is String ? Int16.Parse((String)parameters[name]) : (short)parameters[name];
                            break;
                        case "Int":
                            parameter = new BatchInputParameter<int>(name);
                            if (parameters != null)
                                ((BatchInputParameter<int>)parameter).Value = parameters[name] is String ? Int32.Parse((String)parameters[name]) : (int)parameters[name];
                            break;
                        case "Long":
                            parameter = new BatchInputParameter<long>(name);
                            if (parameters != null)
                                ((BatchInputParameter<long>)parameter).Value = parameters[name] is String ? Int64.Parse((String)parameters[name]) : (Int64)parameters[name];
                            break;
                        case "Float":
                            parameter = new BatchInputParameter<float>(name);
                            if (parameters != null)
                                ((BatchInputParameter<float>)parameter).Value = parameters[name] is String ? Single.Parse((String)parameters[name]) : (float)parameters[name];
                            break;
                        case "DateTime":
                            parameter = new BatchInputParameter<DateTime>(name);
                            if (parameters != null)
                                ((BatchInputParameter<DateTime>)parameter).Value = parameters[name] is String ? DateTime.Parse((String)parameters[name]) : (DateTime)parameters[name];
                            break;
                        case "Decimal":
                            parameter = new BatchInputParameter<decimal>(name);
                            if (parameters != null)
                                ((BatchInputParameter<decimal>)parameter).Value = parameters[name] is String ? Decimal.Parse((String)parameters[name]) : (decimal)parameters[name];
                            break;
                        case "Double":
                            parameter = new BatchInputParameter<double>(name);
                            if (parameters != null)
                                ((BatchInputParameter<double>)parameter).Value = parameters[name] is String ? Double.Parse((String)parameters[name]) : (double)parameters[name];
                            break;
                        case "Single":
                            parameter = new BatchInputParameter<float>(name);
                            if (parameters != null)
                                ((BatchInputParameter<float>)parameter).Value = parameters[name] is String ? Single.Parse((String)parameters[name]) : (float)parameters[name];
                            break;
                        case "Guid":
                            parameter = new BatchInputParameter<Guid>(name);
                            if (parameters != null)
                                ((BatchInputParameter<Guid>)parameter).Value = parameters[name] is String ? Guid.Parse((String)parameters[name]) : (Guid)parameters[name];
                            break;
                        // Any other type name under Type is rejected, with that name in the
                        // message.
                        default:
                            throw new ArgumentException(string.Format("Unsupported parameter type: {0}.", subParam.Name.LocalName));
                    }
                    break;
            }

            return parameter;
        }
    }
}
