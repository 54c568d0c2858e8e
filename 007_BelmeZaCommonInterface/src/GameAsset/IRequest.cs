/*
 * Yieldable request with a completion flag and any exception raised.
 */
using System.Collections;

namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IRequest : IEnumerator
    {
        bool Completed { get; }
        System.Exception Exception { get; }
    }
}
