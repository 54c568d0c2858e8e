/*
 * A contract for objects that can be destroyed on demand.
 */
namespace BelmeZa
{
    public interface IDestroyable
    {
        void Destroy();
    }
}
