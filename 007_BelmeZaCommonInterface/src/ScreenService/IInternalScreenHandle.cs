/*
 * Has no access modifier, so it is internal to its assembly; it loads a screen from IRData sync or
 * async.
 */
using BelmeZa.CommonInterface.RData;

namespace BelmeZa.CommonInterface.ScreenService
{
    interface IInternalScreenHandle
    {
        void LoadSync(IRData aData);
        void LoadAsync(IRData aData);
    }
}
