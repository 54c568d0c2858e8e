/*
 * Static helpers that report the machine's DNS host name and the current Windows account name.
 */
using System.Net;
using System.Security;
using System.Security.Principal;
using UnityEngine;

namespace ObreVik.Net
{
    public class NetworkingUtils
    {
        public static string GetHostName()
        {
            return Dns.GetHostName();
        }
        public static string GetUserName()
        {
            try
            {
                // A SecurityException is logged and swallowed, and both that case and a null
                // identity return an empty string.
                WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
                if (windowsIdentity != null)
                    return windowsIdentity.Name;
            }
            catch (SecurityException)
            {
                Debug.Log("Security exception while trying to get current windows identity. Error Ignored. Empty user name.");
            }
            return string.Empty;
        }
    }
}
