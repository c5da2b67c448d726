// Stand-in for Addressables' InvalidKeyException: no asset of the asked type under a key.
using System;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// The exception a load fails with when its key finds no asset of the asked type.
    /// </summary>
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type)
            : base($"No asset found for Key={key}, Type={type}")
        {
        }
    }
}
