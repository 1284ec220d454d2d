// Plain stand-in for the COM runtime of Windows written for this project (Mono has none): the
// ProgID registry, the running object table and the release of COM objects, for the callers of
// the stand-in hosts. The stand-in Word and Outlook are registered and enter the table when they
// start; a module a host loads registers its ProgID.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public static class ComRuntime
    {
        private static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Word.Application", typeof(Interop.Word.Application) },
            { "Outlook.Application", typeof(Interop.Outlook.Application) }
        };

        private static readonly Dictionary<string, object> running = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public static Type GetTypeFromProgID(string progID)
        {
            return GetTypeFromProgID(progID, false);
        }

        /// <summary>
        /// The class registered under the ProgID; null (or COMException) when there is none.
        /// </summary>
        public static Type GetTypeFromProgID(string progID, bool throwOnError)
        {
            Type type;
            if (!classes.TryGetValue(progID, out type) && throwOnError)
            {
                throw new COMException("Invalid class string");
            }
            return type;
        }

        /// <summary>
        /// The running instance registered under the ProgID, the one started last.
        /// </summary>
        public static object GetActiveObject(string progID)
        {
            object instance;
            if (!running.TryGetValue(progID, out instance))
            {
                throw new COMException("Operation unavailable");
            }
            return instance;
        }

        /// <summary>
        /// The stand-in's objects hold no COM references: nothing is left to release.
        /// </summary>
        public static int ReleaseComObject(object o)
        {
            return 0;
        }

        /// <summary>
        /// Stand-in host side: an installed module's class.
        /// </summary>
        public static void RegisterClass(string progID, Type type)
        {
            classes[progID] = type;
        }

        internal static void RegisterActiveObject(string progID, object instance)
        {
            running[progID] = instance;
        }
    }
}
