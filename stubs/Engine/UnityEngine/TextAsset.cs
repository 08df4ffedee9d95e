// Stands in for UnityEngine.TextAsset: a named block of bytes from an asset bundle.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        internal TextAsset(string name, byte[] data) { this.name = name; bytes = data; }
    }
}
