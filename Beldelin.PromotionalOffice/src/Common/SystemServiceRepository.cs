/*
 * Wraps one Unity container per instance and forwards each registration and lookup to it, so
 * callers share mappings only through the same repository object. Registrations must come before
 * the lookups that depend on them. The generic Resolve calls and ResolveAll return whatever
 * Guard.IsNotNull returns for the container's result, while Resolve(Type) returns the container's
 * result directly. Most members carry DebuggerStepThrough, so the debugger steps over them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.Unity;

namespace Beldelin.PromotionalOffice.Common
{
  public class SystemServiceRepository : ISystemServiceRepository
  {
    private readonly IUnityContainer _container = new UnityContainer();

    [DebuggerStepThrough]
    public T Resolve<T>() where T : class
    {
      return Guard.IsNotNull(_container.Resolve<T>());
    }

    public object Resolve(Type serviceType)
    {
      return _container.Resolve(serviceType);
    }

    [DebuggerStepThrough]
    public T Resolve<T>(string moduleName) where T : class
    {
      // moduleName is used as the Unity registration name, so only a mapping registered under that
      // name answers.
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
    public void RegisterInstance(Type type, object instance)
    {
      _container.RegisterInstance(type, instance);
    }

    [DebuggerStepThrough]
    public void RegisterInstance(Type type, object instance, ContainerControlledLifetimeManager containerControlledLifetimeManager)
    {
      _container.RegisterInstance(type, instance, containerControlledLifetimeManager);
    }

    public void RegisterType(Type from, Type to)
    {
      _container.RegisterType(from, to);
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
      // Unity's ResolveAll returns only named registrations; a default, unnamed mapping is not
      // included.
      return Guard.IsNotNull(_container.ResolveAll(type));
    }

    public void RegisterType(Type from, Type to, string moduleName)
    {
      _container.RegisterType(from, to, moduleName);
    }

    public void RegisterType(Type from, Type to, string moduleName, LifetimeManager lifetimeManager)
    {
      // The lifetime manager decides how resolved instances are reused for this named mapping.
      _container.RegisterType(from, to, moduleName, lifetimeManager);
    }
  }
}
