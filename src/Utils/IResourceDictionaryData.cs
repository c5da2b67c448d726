namespace IXNOREN.Utils
{
    #region IResourceDictionaryData interface
    /// <summary>
    /// Defines an interface for classes that can be used to populate and refresh ResourceDictionary instances.
    /// </summary>
    public interface IResourceDictionaryData
    {
        /// <summary>
        /// Called on ResourceDictionary instances when it's time to refresh the resources it contains.
        /// </summary>
        /// <returns>True if data was refreshed, false otherwise.</returns>
        bool Refresh();
    }
    #endregion
}
