/*
 * Gives the MonoBehaviour type a pool group adds as each pool.
 */
using System;

namespace BelmeZa
{
    public interface IPoolOption
    {
        Type GetImplementationType();
    }
}
