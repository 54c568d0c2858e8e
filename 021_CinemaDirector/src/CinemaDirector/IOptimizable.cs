/*
 * Declares an interface pairing an optimize action with a settable flag.
 */
namespace CinemaDirector
{
    interface IOptimizable
    {
        bool CanOptimize { get; set; }
        void Optimize();
    }
}
