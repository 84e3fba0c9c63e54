/*
 * Holds named batch parameters: a generic one that carries a typed Value, and a company-code one
 * that carries only its name.
 */
using AlneDex.BatchInput.Common.Interfaces;

namespace AlneDex.BatchInput.Common.Parameters
{
    public class BatchInputParameter<T> : IBatchInputParameter
    {
        public string Name { get; set; }
        /// <summary>
        /// Keeps the default of T when no value is assigned.
        /// </summary>
        public T Value { get; set; }

        public BatchInputParameter(string name)
        {
            Name = name;
        }
    }

    public class CompanyCodeBatchInputParameter : IBatchInputParameter
    {
        public string Name { get; set; }

        public CompanyCodeBatchInputParameter(string name)
        {
            Name = name;
        }
    }
}
