/*
 * A contract for handing out ILog loggers by type or by name.
 */
using System;

namespace BelmeZa.Logging
{
    public interface ILoggerFactoryAdapter
    {
        ILog GetLogger(Type aType);
        ILog GetLogger(string aName);
    }
}
