/*
 * Declares a single-method interface for types that can be baked.
 */
namespace CinemaDirector.Helpers
{
    interface IBakeable
    {
        void Bake();
    }
}
