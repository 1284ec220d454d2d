/*
 * Pairs a numerator quantity with a denominator quantity, as used by Quantity's multiplication by
 * a ratio to turn an amount into the numerator's unit.
 */
using System;

namespace Beldelin.PromotionalOffice.Common
{
  [Serializable]
  public class UnitRatio
  {
    private readonly Quantity _denominator;
    private readonly Quantity _numerator;

    public UnitRatio(Quantity numerator, Quantity denominator)
    {
      _denominator = denominator;
      _numerator = numerator;
    }

    public Quantity Denominator
    {
      get { return _denominator; }
    }

    public Quantity Numerator
    {
      get { return _numerator; }
    }

    public override string ToString()
    {
      return string.Format("{0} / {1}", _numerator, _denominator);
    }

    public UnitRatio Negate()
    {
      // Swaps the two sides, giving the inverse ratio; signs are untouched.
      return new UnitRatio(_denominator, _numerator);
    }
  }
}
