using System;
using System.Security.Principal;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Security;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;

namespace Beldelin.PromotionalOffice.Library.Aspects
{
	/// <summary>
	/// Authorizes the method call
	/// </summary>
	[Serializable]
	[ProvideAspectRole(StandardRoles.Security)]
	public class AuthorizedAttribute : MethodInterceptionAspect, IInstanceScopedAspect
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AuthorizedAttribute"/> class.
		/// </summary>
		/// <param name="methodName">Name of the method.</param>
		public AuthorizedAttribute(string methodName)
		{
			MethodName = methodName;
		}

		/// <summary>
		/// Gets the name of the method.
		/// </summary>
		/// <value>The name of the method.</value>
		public string MethodName { get; private set; }

		/// <summary>
		/// Method invoked instead of the method to which the aspect has been applied.
		/// </summary>
		/// <param name="args">Arguments to the method.</param>
		public override void OnInvoke(MethodInterceptionArgs args)
		{

			// Rejects unauthenticated callers before any service lookup, so the authorization
			// service is only consulted for a signed-in user.
			if (!Csla.ApplicationContext.User.Identity.IsAuthenticated)
				throw new UnauthorizedAccessException("You're not allowed to execute ");

			// The service decides whether the call goes ahead; the original method body runs only
			// if it calls Proceed on the wrapper passed here.
			var authorizationService = DefaultApplicationContext.Current.GetService<IAuthorizationService>();
			authorizationService.Authorized(MethodName, new ProceedClass(args));
		}



		#region IInstanceScopedAspect Members

		/// <summary>
		/// Method invoked to initialize a newly created aspect instance. This method's purpose is
		/// usually to initialize values of field defined in the current aspect.
		/// </summary>
		/// <param name="adviceArgs">Information on the instance of the advised object.</param>
		/// <returns>
		/// A new aspect instance, if the current instance cannot be reused for the new
		/// advised instance, otherwise the current instance.
		/// </returns>
		object IInstanceScopedAspect.CreateInstance(AdviceArgs adviceArgs)
		{
			// Each advised object gets its own copy of the aspect, so MethodName is carried over
			// per instance.
			return MemberwiseClone();
		}

		/// <summary>
		/// Method invoked after the <see cref="IInstanceScopedAspect.CreateInstance"/> method to initialize
		/// the instance created by serialization.
		/// </summary>
		void IInstanceScopedAspect.RuntimeInitializeInstance()
		{
		}

		#endregion
	}

	/// <summary>
	/// Adapts the interception arguments to IProceed so the authorization service can continue the
	/// intercepted call without depending on PostSharp types.
	/// </summary>
	internal class ProceedClass : IProceed
	{
		private readonly MethodInterceptionArgs _methodInterceptionArgs;

		internal ProceedClass(MethodInterceptionArgs methodInterceptionArgs)
		{
			_methodInterceptionArgs = methodInterceptionArgs;
		}

		public void Proceed()
		{
			_methodInterceptionArgs.Proceed();
		}
	}
}
