// Stand-in for UnityEngine's TextAsset: the contents of a text or binary file under Resources/.
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// A file's contents, read as text.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] Bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            Bytes = bytes;
        }

        /// <summary>
        /// The contents read as UTF-8, without a byte order mark.
        /// </summary>
        public string text
        {
            get
            {
                int start = Bytes.Length >= 3 && Bytes[0] == 0xEF && Bytes[1] == 0xBB && Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(Bytes, start, Bytes.Length - start);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
