// Replacement for CSLA written for this project: principal and identity bases whose identity
// values are managed properties.
using System;
using System.Security.Principal;
using Csla.Core;

namespace Csla.Security
{
    /// <summary>Read-only identity: name, authentication state and roles.</summary>
    [Serializable]
    public abstract class CslaIdentity : ReadOnlyBase<CslaIdentity>, IIdentity
    {
        public static readonly PropertyInfo<string> AuthenticationTypeProperty = RegisterProperty<string>(c => c.AuthenticationType);
        public static readonly PropertyInfo<bool> IsAuthenticatedProperty = RegisterProperty<bool>(c => c.IsAuthenticated);
        public static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(c => c.Name);
        public static readonly PropertyInfo<MobileList<string>> RolesProperty = RegisterProperty<MobileList<string>>(c => c.Roles);

        public string AuthenticationType
        {
            get => GetProperty(AuthenticationTypeProperty);
            protected set => LoadProperty(AuthenticationTypeProperty, value);
        }

        public bool IsAuthenticated
        {
            get => GetProperty(IsAuthenticatedProperty);
            protected set => LoadProperty(IsAuthenticatedProperty, value);
        }

        public string Name
        {
            get => GetProperty(NameProperty);
            protected set => LoadProperty(NameProperty, value);
        }

        protected MobileList<string> Roles
        {
            get => GetProperty(RolesProperty);
            set => LoadProperty(RolesProperty, value);
        }

        public bool IsInRole(string role) => Roles != null && Roles.Contains(role);
    }

    [Serializable]
    public sealed class UnauthenticatedIdentity : CslaIdentity
    {
        public UnauthenticatedIdentity()
        {
            AuthenticationType = string.Empty;
            Roles = new MobileList<string>();
        }
    }

    /// <summary>Principal over an identity; roles come from a CslaIdentity.</summary>
    [Serializable]
    public class CslaPrincipal : IPrincipal
    {
        private readonly IIdentity _identity;

        protected CslaPrincipal() : this(new UnauthenticatedIdentity()) { }

        protected CslaPrincipal(IIdentity identity)
        {
            _identity = identity;
        }

        public IIdentity Identity => _identity;

        public virtual bool IsInRole(string role) => (_identity as CslaIdentity)?.IsInRole(role) ?? false;
    }

    [Serializable]
    public class UnauthenticatedPrincipal : CslaPrincipal
    {
        public UnauthenticatedPrincipal() : base(new UnauthenticatedIdentity()) { }
    }
}
