/*
 * Declares an interface for comparing painting identifiers with one another.
 */
namespace Valkyrie.VPaint
{
    public interface IVPaintIdentifier
    {
        bool IsEqualTo(IVPaintIdentifier obj);
    }
}
