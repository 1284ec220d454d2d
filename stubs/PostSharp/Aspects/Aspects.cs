// Plain stand-in for PostSharp written for this project: the aspect types the parts derive from.
// PostSharp weaves aspects into the code at compile time; no weaver runs here, so these only let
// the aspect classes compile and are never invoked by the build.
using System;
using System.Reflection;

namespace PostSharp.Aspects
{
    public class AdviceArgs
    {
    }

    public interface IInstanceScopedAspect
    {
        object CreateInstance(AdviceArgs adviceArgs);

        void RuntimeInitializeInstance();
    }

    public abstract class MethodInterceptionArgs : AdviceArgs
    {
        /// <summary>
        /// Runs the intercepted method.
        /// </summary>
        public abstract void Proceed();
    }

    public abstract class MethodInterceptionAspect : Attribute
    {
        public virtual void OnInvoke(MethodInterceptionArgs args)
        {
            args.Proceed();
        }
    }

    public enum FlowBehavior
    {
        Default,
        ThrowException
    }

    public class MethodExecutionArgs : AdviceArgs
    {
        public Exception Exception { get; set; }

        public FlowBehavior FlowBehavior { get; set; }
    }

    public abstract class OnExceptionAspect : Attribute
    {
        /// <summary>
        /// The type of exception handled; null handles every exception.
        /// </summary>
        public virtual Type GetExceptionType(MethodBase targetMethod)
        {
            return null;
        }

        public virtual void OnException(MethodExecutionArgs args)
        {
        }
    }
}

namespace PostSharp.Aspects.Dependencies
{
    public static class StandardRoles
    {
        public const string Security = "Security";
        public const string ExceptionHandling = "ExceptionHandling";
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideAspectRoleAttribute : Attribute
    {
        public ProvideAspectRoleAttribute(string role)
        {
            Role = role;
        }

        public string Role { get; private set; }
    }
}
