using System.Runtime.CompilerServices;
using UnityEngine;

namespace BelmeZa.Logging
{
    public partial class DefaultLoggerFactoryAdapter : ILoggerFactoryAdapter
    {
    }
}
