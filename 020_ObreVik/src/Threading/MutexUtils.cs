/*
 * Closes the given mutex, and a null mutex throws NullReferenceException.
 */
using System.Threading;

namespace ObreVik.Threading
{
	public class MutexUtils
	{
		public static void CloseMutex(Mutex aMutex)
		{
			aMutex.Close();
		}


	}
}
