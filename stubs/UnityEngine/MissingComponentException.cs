// Engine stand-in: MissingComponentException, thrown when a needed component is missing.
using System;

namespace UnityEngine
{
	public class MissingComponentException : SystemException
	{
		public MissingComponentException() { }
		public MissingComponentException(string message) : base(message) { }
	}
}
