namespace IXNOREN.Database
{
    /// <summary>
    /// A version of SyncedVar that stores a generic value
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SyncedVar<T> : SyncedVarBase
    {
        /// <summary>
        /// The value to store in this SyncedVar
        /// </summary>
        public T Value
        {
            // Throws if the stored value cannot be cast to T.
            get => (T)InternalValue;
            set
            {
                InternalValue = value;
                // The value is stored before the alert so the collection sees the new value. A var
                // with no collection keeps the value but notifies no one.
                Collection?.AlertChange(this);
            }
        }

        /// <summary>
        /// Constructor for a SyncedVar
        /// </summary>
        /// <param name="id">The ID of this SyncedVar</param>
        /// <param name="value">The value to initialize with</param>
        public SyncedVar(string id, T value = default) : base(id, value) { }

        /// <summary>
        /// Constructor for a SyncedVar without a string ID
        /// </summary>
        /// <param name="value">The value to initialize with</param>
        public SyncedVar(T value = default) : base(null, value) { }
    }
}
