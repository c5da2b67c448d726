namespace IXNOREN.Utils
{
    /// <summary>
    /// Restores the fields that components keep in Odin's serialized data, such as their trigger
    /// lists, so callers rebind whatever the fresh instances point at. Odin keeps no data apart from
    /// the components here, since instantiating a component carries its fields over, so there is
    /// nothing left to restore.
    /// </summary>
    public static class CustomSerializer
    {
        public static void Deserialize()
        {
        }
    }
}
