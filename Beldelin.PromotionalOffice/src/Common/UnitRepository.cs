/*
 * Keeps the units, keyed by name, in one lazily created static instance that is filled once
 * through the IUnitDataAccess service from DefaultApplicationContext. Each static accessor
 * triggers that load on first use and returns copies of the stored units, so callers never hold
 * the repository's own instances.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Beldelin.PromotionalOffice.Common
{
  public class UnitRepository
  {
    private readonly Dictionary<string, Unit> _unitList = new Dictionary<string, Unit>();
    private static UnitRepository unitRepository;

    #region static members

    private static readonly object lockobject = new object();

    public static Unit GetUnit(string unitString)
    {
      UnitRepository repository = GetInstance();
      if (repository._unitList.ContainsKey(unitString))
      {
        // A null name makes ContainsKey throw ArgumentNullException; an unknown name gives null.
        return new Unit(repository._unitList[unitString]);
      }

      return null;
    }

    public static List<Unit> GetUnitList()
    {
      UnitRepository repository = GetInstance();
      List<Unit> returnList = new List<Unit>();
      foreach (var item in repository._unitList)
      {
        returnList.Add(new Unit(item.Value));
      }

      return returnList;
    }

    public static List<Unit> GetUnitList(string unitType)
    {
      UnitRepository repository = GetInstance();
      List<Unit> returnList = new List<Unit>();
      foreach (var item in repository._unitList)
      {
        if (item.Value.UnitType == unitType)
        {
          returnList.Add(new Unit(item.Value));
        }
      }

      return returnList;
    }

    private static UnitRepository GetInstance()
    {
      if (unitRepository == null)
      {
        lock (lockobject)
        {
          CreateInstance();
        }
      }

      return unitRepository;
    }

    private static void CreateInstance()
    {
      UnitRepository repository = new UnitRepository();
      DefaultApplicationContext.Current.GetService<IUnitDataAccess>().LoadUnits(repository._unitList);
      // The instance is published only after LoadUnits returns, so GetInstance never returns a
      // half-filled list. If loading throws, the field stays null and the next call tries again.
      unitRepository = repository;
    }

    public static Unit GetBaseUnit(string unitType)
    {
      // Returns a copy of the first factor-1 unit in dictionary order; if there is none, it throws
      // InvalidDataException.
      var units = GetUnitList(unitType);
      foreach (var unit in units)
      {
        // all conversion are based on one unit type.
        if (unit.Factor == 1)
        {
          return new Unit(unit);
        }
      }

      throw new InvalidDataException("BaseUnitNotFound");
    }

    public static Unit GetDefaultUnit()
    {
      return GetUnit(string.Empty);
    }

    public static int GetMaxnumberOfDecimals(Unit unit)
    {
      var units = GetUnitList(unit.UnitType);

      decimal minimum = decimal.MaxValue;
      foreach (var unitOfType in units)
      {
        if (minimum > unitOfType.Factor)
        {
          minimum = unitOfType.Factor;
        }
      }

      // Divides the unit's factor by the smallest factor of its type and counts the digits minus
      // one. Example: factor 100 with smallest factor 1 gives "100", so the result is 2.
      return (unit.Factor/minimum).ToString(CultureInfo.InvariantCulture).Length - 1;
    }

    #endregion
  }
}
