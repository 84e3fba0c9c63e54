using Fenlalio.CommonLibrary.Entities;

namespace AlneDex.BatchInput.Common.Entities
{
    /// <summary>
    /// An aggregated entity met during an Extended export, with the path it was reached by; Exported
    /// is set once it has been written.
    /// </summary>
    public class BaseEntityToSerialize
    {
        public BaseEntity Entity { get; set; }
        public string Path { get; set; }
        public bool Exported { get; set; }
    }
}
