using System;

namespace Beldelin.PromotionalOffice.Common.RightsManagement
{
  /// <summary>
  /// Provides a compact data structure for user rights information and operations to work with these
  /// </summary>
  [Serializable]
  public class CompanyRights
  {
    private readonly long rights;

    public CompanyRights(long rights)
    {
      this.rights = rights;
    }

    public bool CanUse(CompanyRight right)
    {
      // Every bit set in the flag must be present in rights, so a flag combining several bits
      // needs all of them.
      var r = (CompanyRight)(rights & (long)right);
      if (r == right)
      {
        return true;
      }
      return false;
    }
  }
}
