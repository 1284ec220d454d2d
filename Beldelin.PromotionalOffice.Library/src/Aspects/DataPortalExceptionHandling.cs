namespace Beldelin.PromotionalOffice.Library.Aspects
{
	using System;
	using System.Reflection;

	using Csla;

	using PostSharp.Aspects;
	using PostSharp.Aspects.Dependencies;

	[Serializable]
	[ProvideAspectRole(StandardRoles.ExceptionHandling)]
	public class DataPortalExceptionHandling : OnExceptionAspect, IInstanceScopedAspect
	{
		/// <summary>
		/// Only DataPortalException is handled; every other exception passes through untouched.
		/// </summary>
		public override Type GetExceptionType(MethodBase targetMethod)
		{
			return typeof(DataPortalException);
		}

		/// <summary>
		/// Method invoked when a code block throws an exception.
		/// </summary>
		/// <param name="args">Event arguments specifying which method
		/// threw an exception, etc. The property <see cref="MethodExecutionArgs.FlowBehavior"/> of the event argument can be
		/// use to control the aspect's top-level code block. Other properties can be used to retrieve
		/// or manipulate exception, or automatically retry the method's execution.</param>
		public sealed override void OnException(MethodExecutionArgs args)
		{
			// The cast cannot yield null here because GetExceptionType limits this handler to
			// DataPortalException.
			var exc = args.Exception as DataPortalException;
			// Rethrows the business exception from the server instead of the portal wrapper, so
			// callers see the real cause.
			args.Exception = exc.BusinessException;
			args.FlowBehavior = FlowBehavior.ThrowException;
		}

		object IInstanceScopedAspect.CreateInstance(AdviceArgs adviceArgs)
		{
			return MemberwiseClone();
		}

		void IInstanceScopedAspect.RuntimeInitializeInstance()
		{
		}
	}



}
