/*
 * Contract for filling a caller-owned dictionary with units keyed by name.
 */
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Common
{
  public interface IUnitDataAccess
  {
    void LoadUnits(Dictionary<string, Unit> unitList);
  }
}
