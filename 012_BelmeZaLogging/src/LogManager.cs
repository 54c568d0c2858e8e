/*
 * Keeps one process-wide logger factory adapter and creates the default one on first read. Every
 * GetLogger overload goes to whichever adapter is current at the time of the call, so assigning a
 * new adapter affects later lookups only, not loggers already returned.
 */
using System;

namespace BelmeZa.Logging
{
    public static class LogManager
    {
        private static ILoggerFactoryAdapter s_Adapter;

        public static ILoggerFactoryAdapter Adapter
        {
            get
            {
                if(s_Adapter == null)
                {
                    {
                        if (s_Adapter == null)
                        {
                            s_Adapter = new DefaultLoggerFactoryAdapter();
                        }
                    }
                }
                return s_Adapter;
            }
            set 
            {
                if (value == null)
                {
                    // Null is rejected, so after an assignment the getter keeps returning that
                    // adapter until the next assignment.
                    throw new ArgumentNullException("Adapter");
                }
                s_Adapter = value;
            }
        }
        
        public static ILog GetLogger<T>()
        {
            return Adapter.GetLogger(typeof(T));
        }

        public static ILog GetLogger(Type type)
        {
            return Adapter.GetLogger(type);
        }

        public static ILog GetLogger(string name)
        {
            return Adapter.GetLogger(name);
        }
    }
}
