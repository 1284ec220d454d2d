/*
 * Declares a dependency-injection registry built on Unity types. It resolves a service by type, by
 * type plus registration name, or as all registrations of a type. It registers type mappings or
 * ready instances, optionally under a name and with a lifetime manager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;

namespace Beldelin.PromotionalOffice.Common
{
  public interface ISystemServiceRepository
  {
    T Resolve<T>() where T : class;
    object Resolve(Type serviceType);
    T Resolve<T>(string moduleName) where T : class;
    /// <summary>
    /// A ContainerControlledLifetimeManager makes the container return one shared instance for this
    /// mapping.
    /// </summary>
    void RegisterType<T, T1>(ContainerControlledLifetimeManager containerControlledLifetimeManager) where T : class where T1 : T;
    void RegisterInstance(Type type, object instance);
    void RegisterInstance(Type type, object instance, ContainerControlledLifetimeManager containerControlledLifetimeManager);
    void RegisterType(Type from, Type to);
    void RegisterType<T, T1>() where T : class where T1 : T;
    void RegisterInstance(object instance, ContainerControlledLifetimeManager lifetimeManager);
    void RegisterType<T, T1>(string name) where T : class where T1 : T;
    void RegisterType<T, T1>(string name, ContainerControlledLifetimeManager lifetimeManager) where T : class where T1 : T;
    IEnumerable<object> ResolveAll(Type type);
    void RegisterType(Type from, Type to, string moduleName);
    void RegisterType(Type from, Type to, string moduleName, LifetimeManager lifetimeManager);
  }
}
