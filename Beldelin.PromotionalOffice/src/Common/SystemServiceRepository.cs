using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.Unity;

namespace Beldelin.PromotionalOffice.Common
{
  /// <summary>
  /// Each instance owns a separate Unity container, so registrations are not shared between
  /// repositories.
  /// </summary>
  public class SystemServiceRepository : ISystemServiceRepository
  {
    private readonly IUnityContainer _container = new UnityContainer();

    [DebuggerStepThrough]
    public T Resolve<T>() where T : class
    {
      // Guard.IsNotNull is applied to whatever the container returns.
      return Guard.IsNotNull(_container.Resolve<T>());
    }

    public object Resolve(Type serviceType)
    {
      // Unlike the generic overloads, this one passes the container result straight through
      // without Guard.
      return _container.Resolve(serviceType);
    }

    [DebuggerStepThrough]
    public T Resolve<T>(string moduleName) where T : class
    {
      return Guard.IsNotNull(_container.Resolve<T>(moduleName));
    }

    [DebuggerStepThrough]
    public void RegisterType<T, T1>(ContainerControlledLifetimeManager containerControlledLifetimeManager)
      where T : class
      where T1 : T
    {
      _container.RegisterType<T, T1>(containerControlledLifetimeManager);
    }

    [DebuggerStepThrough]
    public void RegisterInstance(Type p0, object instance)
    {
      _container.RegisterInstance(p0, instance);
    }

    [DebuggerStepThrough]
    public void RegisterInstance(Type p0, object instance, ContainerControlledLifetimeManager containerControlledLifetimeManager)
    {
      _container.RegisterInstance(p0, instance, containerControlledLifetimeManager);
    }

    /// <summary>
    /// The first argument is passed to Unity as the type being registered from, and the second as
    /// the type mapped to.
    /// </summary>
    public void RegisterType(Type to, Type from)
    {
      _container.RegisterType(to, from);
    }

    [DebuggerStepThrough]
    public void RegisterType<T, T1>()
      where T : class
      where T1 : T
    {
      _container.RegisterType<T, T1>();
    }

    [DebuggerStepThrough]
    public void RegisterInstance(object instance, ContainerControlledLifetimeManager lifetimeManager)
    {
      _container.RegisterInstance(instance, lifetimeManager);
    }

    [DebuggerStepThrough]
    public void RegisterType<T, T1>(string name)
      where T : class
      where T1 : T
    {
      _container.RegisterType<T, T1>(name);
    }

    [DebuggerStepThrough]
    public void RegisterType<T, T1>(string name, ContainerControlledLifetimeManager lifetimeManager)
      where T : class
      where T1 : T
    {
      _container.RegisterType<T, T1>(name, lifetimeManager);
    }

    [DebuggerStepThrough]
    public IEnumerable<object> ResolveAll(Type type)
    {
      var resolveAll = _container.ResolveAll(type);
      return Guard.IsNotNull(resolveAll);
    }

    public void RegisterType(Type to, Type from, string moduleName)
    {
      _container.RegisterType(to, from, moduleName);
    }

    public void RegisterType(Type to, Type from, string moduleName, LifetimeManager lifetimeManager)
    {
      _container.RegisterType(to, from, moduleName, lifetimeManager);
    }
  }
}
