/*
 * The three states a coroutine can be in: running, paused or finished.
 */
namespace BelmeZa
{
   public enum CoroutineExState
   {
      Running,
      Paused,
      Finished,
   }
}
