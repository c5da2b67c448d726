using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// FactoryId identifies the concrete type for the factory that builds copies.
    /// </summary>
    public interface IFactoryBuildable
    {
        /// <summary>
        /// Needs to be able to create a copy of the derived class.
        /// </summary>
        public object FactoryId { get; }
    }
}
