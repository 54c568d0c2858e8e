// Engine stand-in: WWWForm, the fields of a url-encoded form and its headers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly Dictionary<string, string> m_Fields = new Dictionary<string, string>();

		public void AddField(string fieldName, string value) { m_Fields[fieldName] = value; }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
