/*
 * Marks a parameter as standing for the user code and carries nothing but its name.
 */
using AlneDex.BatchInput.Common.Interfaces;

namespace AlneDex.BatchInput.Common.Parameters
{
    public class UserCodeBatchInputParameter : IBatchInputParameter
    {
        public string Name { get; set; }

        public UserCodeBatchInputParameter(string name)
        {
            Name = name;
        }
    }
}
