/*
 * Hands logger lookups to TaggedLogger.Get, turning a type into its ToString text, so a type and
 * that same name string give the same lookup key.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BelmeZa.Logging
{
    public partial class DefaultLoggerFactoryAdapter : ILoggerFactoryAdapter
    {
        public ILog GetLogger(System.Type aType)
        {
            return TaggedLogger.Get(aType.ToString());
        }

        public ILog GetLogger(string aName)
        {
            return TaggedLogger.Get(aName);
        }
    }
}
