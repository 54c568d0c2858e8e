// Stand-in for the BestHTTP library: a request with its state and response (the game makes none itself; aborting or
// disposing one ends it).
using System;

namespace BestHTTP
{
	public enum HTTPRequestStates { Initial, Finished, Aborted }

	public class HTTPRequest : IDisposable
	{
		public HTTPRequestStates State { get; private set; }
		public HTTPResponse Response { get; private set; }

		public void Abort()
		{
			if (State < HTTPRequestStates.Finished)
				State = HTTPRequestStates.Aborted;
		}

		public void Clear() { }

		public void Dispose()
		{
			Response = null;
		}
	}

	public class HTTPResponse
	{
		public byte[] Data { get; private set; }
		public string DataAsText { get; private set; }
	}
}
