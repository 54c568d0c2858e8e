// Engine stand-in: TextAsset, a text or binary file loaded by Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return new System.IO.StreamReader(new System.IO.MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd(); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}
}
