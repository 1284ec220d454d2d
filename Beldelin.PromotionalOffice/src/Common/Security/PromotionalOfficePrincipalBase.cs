using System;
using Csla;
using Csla.Security;

namespace Beldelin.PromotionalOffice.Common.Security
{
  /// <summary>
  /// Specific principal which contains more then the default principal for business applications
  /// </summary>
  [Serializable]
  public abstract class PromotionalOfficePrincipalBase : CslaPrincipal
  {
    protected PromotionalOfficePrincipalBase()
    {
    }

    protected PromotionalOfficePrincipalBase(PromotionalOfficeIdentityBase identity)
      : base(identity)
    {
    }

    /// <summary>
    /// Static property that should be used to access custom data
    /// </summary>
    public static IPromotionalOfficeIdentity User
    {
      get { return ApplicationContext.User.Identity as IPromotionalOfficeIdentity; }
    }
  }
}
