// Engine stand-in: WWWForm, a url-encoded form giving its headers (its fields are not sent, so not kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		public void AddField(string fieldName, string value) { }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
