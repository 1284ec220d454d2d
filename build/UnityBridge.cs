// Bridge written for this project: the parts name Unity 2's namespaces (Microsoft.Practices.Unity,
// Microsoft.Practices.ObjectBuilder2); the served Unity 5 keeps the same types under Unity and
// Unity.Lifetime. Included by the parts that use Unity (see their csproj).
global using Unity;
global using Unity.Lifetime;

namespace Microsoft.Practices.Unity
{
    using System;

    internal static class UnityBridgeExtensions
    {
        /// <summary>
        /// Unity 5 takes a type lifetime manager here; the managers the callers hand in are such.
        /// </summary>
        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, string name, LifetimeManager lifetimeManager)
        {
            return container.RegisterType(from, to, name, (ITypeLifetimeManager)lifetimeManager);
        }
    }
}

namespace Microsoft.Practices.ObjectBuilder2
{
    using System.Collections.Generic;

    internal static class EnumerableExtensions
    {
        /// <summary>
        /// Joins the items' text with the separator, as the callers build IN lists.
        /// </summary>
        public static string JoinStrings<T>(this IEnumerable<T> sequence, string separator)
        {
            return string.Join(separator, sequence);
        }
    }
}
