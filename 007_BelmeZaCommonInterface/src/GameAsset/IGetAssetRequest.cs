/*
 * Request whose result is a Unity Object.
 */
using UnityEngine;

namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IGetAssetRequest : IRequest
    {
        Object Asset { get; }
    }
}
