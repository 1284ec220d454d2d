/*
 * Describes a unit of measure by a name, a unit-type string and a factor against that type's base
 * unit, which has factor 1. Instances are immutable. Equality and hashing use all three fields,
 * and CompareTo orders units of one type by name, throwing InvalidDataException when the types
 * differ.
 */
using System;
using System.IO;

namespace Beldelin.PromotionalOffice.Common
{
  [Serializable]
  public class Unit : IComparable
  {
    private readonly string _unit;
    private readonly string _unitType;
    /// <summary>
    /// Quantity converts with amount × this factor ÷ target factor, so a zero factor makes
    /// conversions into this unit divide by zero.
    /// </summary>
    private readonly decimal _factor;

    public Unit(string unit, string unitType, decimal factor)
    {
      _unit = unit;
      _unitType = unitType;
      _factor = factor;
    }

    /// <summary>
    /// UnitRepository hands out copies made here rather than its stored instances.
    /// </summary>
    public Unit(Unit item)
      : this(item._unit, item._unitType, item._factor)
    {
      
    }

    public decimal Factor
    {
      get { return _factor; }
    }

    public string UnitType
    {
      get { return _unitType; }
    }

    public string Name
    {
      get { return _unit; }
    }

    public void ThrowErrorWhenBaseTypeNotEqual(Unit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }

      // Type names compare ordinally and case-sensitively.
      if (_unitType != unit._unitType)
      {
        throw new InvalidDataException("UnitsAreNotTheSameType");
      }
    }

    public override string ToString()
    {
      return _unit;
    }

    public int CompareTo(object obj)
    {
      if (obj == null)
      {
        // null sorts before every unit; a non-Unit argument throws InvalidCastException.
        return 1;
      }

      Unit unit = (Unit) obj;
      ThrowErrorWhenBaseTypeNotEqual(unit);
      return string.CompareOrdinal(_unit, unit._unit);
    }

    public static bool operator ==(Unit a, Unit b)
    {
      if (ReferenceEquals(null, a))
      {
        return ReferenceEquals(null, b);
      }

      // Value equality: separately built units with the same name, factor and type are ==.
      return a.Equals(b);
    }

    public static bool operator !=(Unit a, Unit b)
    {
      return !(a == b);
    }

    public bool Equals(Unit other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      return Equals(other._unit, _unit) && other._factor == _factor && Equals(other._unitType, _unitType);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      if (obj.GetType() != typeof (Unit))
      {
        return false;
      }

      return Equals((Unit) obj);
    }

    public override int GetHashCode()
    {
      int hash = _unit != null ? _unit.GetHashCode() : 0;
      hash = (hash*397) ^ _factor.GetHashCode();
      hash = (hash*397) ^ (_unitType != null ? _unitType.GetHashCode() : 0);

      return hash;
    }
  }
}
