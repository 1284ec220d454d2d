/*
 * Holds a decimal amount in a Unit and does arithmetic and comparisons between amounts of one unit
 * type. Most operations on two quantities first convert the right operand into the left operand's
 * unit as amount × source factor ÷ target factor, then work on the plain decimals and keep the
 * left unit. A unit-type mismatch makes the unit check throw InvalidDataException, except in ==,
 * which returns false. Every operation returns a new instance; string unit names, Parse and the
 * default and base units go through UnitRepository.
 */
using System;
using System.Globalization;

namespace Beldelin.PromotionalOffice.Common
{
  [Serializable]
  public class Quantity : IComparable
  {
    private readonly decimal _amount;
    private readonly Unit _unit;

    public decimal Amount
    {
      get { return _amount; }
    }

    public Unit Unit
    {
      get { return _unit; }
    }

    private Quantity()
    {
    }

    public Quantity(double amount, Unit unit)
    {
      _amount = Convert.ToDecimal(amount);
      _unit = unit;
    }

    public Quantity(long amount, Unit unit)
    {
      _amount = Convert.ToDecimal(amount);
      _unit = unit;
    }

    public Quantity(decimal amount, Unit unit)
    {
      _amount = amount;
      _unit = unit;
    }

    /// <summary>
    /// The result keeps this unit. Example with factor 1000 for this unit and 1 for arg's unit: 2 +
    /// 500 converts 500 to 0.5, giving 2.5.
    /// </summary>
    public Quantity Add(Quantity arg)
    {
      AssertSameUnitTypeAs(arg);
      return new Quantity(_amount + arg.ConvertUnit(_unit)._amount, _unit, true);
    }

    /// <summary>
    /// Does not check unit types, so callers assert them first. Example: 1500 in a factor-1 unit
    /// converted to a factor-1000 unit gives 1500 × 1 ÷ 1000 = 1.5. A target factor of zero throws
    /// DivideByZeroException.
    /// </summary>
    public Quantity ConvertUnit(Unit unit)
    {
      if (_unit == unit)
      {
        return new Quantity(this.Amount, unit);
      }

      return new Quantity(_amount * _unit.Factor / unit.Factor, unit);
    }

    public Quantity Subtract(Quantity arg)
    {
      // Negation keeps arg's unit, so the unit-type check in Add still sees the original type.
      return Add(arg.Negate());
    }

    private void AssertSameUnitTypeAs(Quantity arg)
    {
      _unit.ThrowErrorWhenBaseTypeNotEqual(arg._unit);
    }

    /// <summary>
    /// The bool is ignored; it only gives this private overload a signature distinct from the
    /// public (decimal, Unit) constructor.
    /// </summary>
    private Quantity(decimal amount, Unit unit, bool privacyMarker)
    {
      _amount = amount;
      _unit = unit;
    }

    public Quantity(int amount, string unitString)
    {
      // GetUnit returns null for a name it does not hold, which leaves this quantity without a
      // unit.
      _unit = UnitRepository.GetUnit(unitString);
      _amount = amount;
    }

    public Quantity(decimal amount, string unitString)
    {
      _unit = UnitRepository.GetUnit(unitString);
      _amount = amount;
    }

    /// <summary>
    /// Uses the unit stored under the empty name in UnitRepository.
    /// </summary>
    public Quantity(long amount)
      : this(amount, UnitRepository.GetDefaultUnit())
    {
    }

    private Quantity(Quantity other)
      : this(other.Amount, other.Unit)
    {
    }

    public Quantity Negate()
    {
      return new Quantity(_amount * new decimal(-1), _unit, true);
    }

    public override string ToString()
    {
      // G29 drops trailing zeros, so 2.500 prints as 2.5; Trim removes the trailing space when the
      // unit name is empty.
      return string.Format("{0} {1}", _amount.ToString("G29"), _unit.Name).Trim();
    }

    public string ToString(CultureInfo culture)
    {
      // Unlike ToString(), the amount keeps its stored scale, so 2.500 prints as 2.500 in the
      // given culture's format.
      return string.Format("{0} {1}", _amount.ToString(culture), _unit.Name).Trim();
    }

    public int CompareTo(object obj)
    {
      Quantity quantity = (Quantity) obj;
      AssertSameUnitTypeAs(quantity);
      // Converts the argument into this instance's unit before comparing, like the comparison operators.
      return _amount.CompareTo(quantity.ConvertUnit(_unit)._amount);
    }

    public static Quantity operator +(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      return a.Add(b);
    }

    public static Quantity operator -(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      return a.Subtract(b);
    }

    public static Quantity operator *(Quantity a, UnitRatio b)
    {
      a.AssertSameUnitTypeAs(b.Denominator);
      // Converts a into the denominator's unit, scales it by numerator over denominator and yields
      // the numerator's unit. Example: a = 3 in the denominator unit with ratio 10 / 2 gives 3 ×
      // 10 ÷ 2 = 15.
      return new Quantity(a.ConvertUnit(b.Denominator._unit)._amount * b.Numerator._amount / b.Denominator._amount, b.Numerator._unit, true);
    }

    public static Quantity operator *(Quantity a, Quantity b)
    {
      a.AssertSameUnitTypeAs(b);
      // The product keeps a's unit; units are not squared.
      return new Quantity(a._amount * b.ConvertUnit(a._unit)._amount, a._unit, true);
    }

    public static Quantity operator *(Quantity a, decimal b)
    {
      return new Quantity(a._amount * b, a._unit, true);
    }

    public static Quantity operator *(decimal a, Quantity b)
    {
      return new Quantity(a * b._amount, b._unit, true);
    }

    public static decimal operator /(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      a.AssertSameUnitTypeAs(b);
      // Returns a plain ratio, and a zero divisor throws DivideByZeroException. Example: 1.5 in a
      // factor-1000 unit over 500 in a factor-1 unit converts 500 to 0.5 and gives 3.
      return a._amount / b.ConvertUnit(a._unit)._amount;
    }

    public static bool operator <=(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      a.AssertSameUnitTypeAs(b);
      return a._amount <= b.ConvertUnit(a._unit)._amount;
    }

    public static bool operator >=(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      a.AssertSameUnitTypeAs(b);
      return a._amount >= b.ConvertUnit(a._unit)._amount;
    }

    public static bool operator ==(Quantity a, Quantity b)
    {
      if (ReferenceEquals(null, a))
      {
        return ReferenceEquals(null, b);
      }

      if (ReferenceEquals(null, b))
      {
        return false;
      }

      // Different unit types compare unequal here, whereas the relational operators throw.
      // Equality is by converted value, so 1 in a factor-1000 unit == 1000 in a factor-1 unit,
      // although Equals, which needs the same amount and the same unit, returns false for that
      // pair.
      if (a.Unit.UnitType != b.Unit.UnitType)
      {
        return false;
      }

      return a._amount == b.ConvertUnit(a._unit)._amount;
    }

    public static bool operator !=(Quantity a, Quantity b)
    {
      return !(a == b);
    }

    public static bool operator <(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      a.AssertSameUnitTypeAs(b);
      return a._amount < b.ConvertUnit(a._unit)._amount;
    }

    public static bool operator >(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      a.AssertSameUnitTypeAs(b);
      return a._amount > b.ConvertUnit(a._unit)._amount;
    }

    public static Quantity operator %(Quantity a, Quantity b)
    {
      a.AssertSameUnitTypeAs(b);
      return new Quantity(a._amount % b.ConvertUnit(a._unit)._amount, a._unit, true);
    }

    public decimal BaseAmount()
    {
      // The base unit is the unit of the same type whose factor is 1.
      Unit baseUnit = UnitRepository.GetBaseUnit(_unit.UnitType);
      return ConvertUnit(baseUnit).Amount;
    }

    public static Quantity Min(Quantity a, Quantity b)
    {
      if (a == null)
      {
        throw new ArgumentNullException("a");
      }

      if (b == null)
      {
        throw new ArgumentNullException("b");
      }

      a.AssertSameUnitTypeAs(b);
      // Compares in a's unit but returns the chosen operand in its own unit; on a tie, a is
      // returned.
      Decimal smaller = Math.Min(a._amount, b.ConvertUnit(a._unit)._amount);
      if (smaller == a._amount)
      {
        return new Quantity(a._amount, a._unit, true);
      }

      return new Quantity(b._amount, b._unit, true);
    }

    public Quantity Copy()
    {
      return CreateNewWithAmount(Amount);
    }

    public Quantity CreateZero()
    {
      return CreateNewWithAmount(0);
    }

    public Quantity CreateNewWithAmount(decimal amount)
    {
      return new Quantity(amount, Unit);
    }

    public bool Equals(Quantity other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      return other._amount == _amount && Equals(other._unit, _unit);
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

      if (obj.GetType() != typeof (Quantity))
      {
        return false;
      }

      return Equals((Quantity) obj);
    }

    public override int GetHashCode()
    {
      // Multiplication binds before XOR. The hash uses the same fields as Equals, so equal
      // quantities hash alike.
      return _amount.GetHashCode() * 397 ^ (_unit != null ? _unit.GetHashCode() : 0);
    }

    /// <summary>
    /// Treats null as no value. Both null gives null, one null gives a copy of the other, and
    /// otherwise the result is the sum in target's unit.
    /// </summary>
    public static Quantity SaveSum(Quantity target, Quantity source)
    {
      if (source == null)
      {
        if (target == null)
        {
          return null;
        }

        return new Quantity(target);
      }

      if (target == null)
      {
        return new Quantity(source);
      }

      return target + source;
    }

    public static Quantity SaveSub(Quantity target, Quantity source)
    {
      if (source == null)
      {
        if (target == null)
        {
          return null;
        }

        return new Quantity(target);
      }

      if (target == null)
      {
        // With no target, the result is the source negated in the source's unit.
        return source.Negate();
      }

      return target - source;
    }

    public static Quantity Parse(string text)
    {
      // Splits at the first space only, so a unit name may itself contain spaces.
      var parts = text.Split(new[] {' '}, 2);

      if (parts.Length == 1)
      {
        // Text without a space must be an integer and gets the default unit; "1.5" on its own
        // throws FormatException.
        return new Quantity(Convert.ToInt64(text));
      }

      // Uses the current culture's number format. Example: "2.5 box" gives amount 2.5 and looks up
      // the unit name "box".
      var amount = Convert.ToDecimal(parts[0]);
      Unit unit = UnitRepository.GetUnit(parts[1]);
      return new Quantity(amount, unit);
    }
  }
}
