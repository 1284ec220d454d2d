using System;
using System.Data;
using System.IO;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library
{
  /// <summary>
  /// Mapping zwischen <see cref="Quantity"/>-Objekt und SQL-Queries und umgekehrt
  /// </summary>
  public static class QuantitySqlConverter
  {
    #region public SQL Command Befüllung

    /// <summary>
    /// Fühlt die Parameter einer verfügbaren Devart Command mit den Werten einer <see cref="Quantity"/> Instance.
    /// (Amount wird als "BaseAmount" gespeichert)
    /// </summary>
    /// <param name="command"></param>
    /// <param name="prefix"></param>
    /// <param name="quantity"></param>
    public static void FillCommand(this SqlCommand command, string prefix, Quantity quantity)
    {
      // The parameters are named prefix + "Amount" and prefix + "Unit"; the SQL must use the same
      // names. Precision 19, scale 6 matches the Amount column.
      var amountParam = command.Parameters.Add(prefix + "Amount", SqlType.Decimal);
      amountParam.Precision = 19;
      amountParam.Scale = 6;
      if (quantity == null)
      {
        amountParam.Value = DBNull.Value;
        command.Parameters.Add(prefix + "Unit", SqlType.VarChar, 20).Value = DBNull.Value;
      }
      else
      {
        // The amount is stored in the base unit, and the unit name is stored with it.
        // CreateQuantityFromDataReader reverses this by reading the amount in the base unit and
        // converting it back to the named unit.
        amountParam.Value = quantity.BaseAmount();
        command.Parameters.Add(prefix + "Unit", SqlType.VarChar, 20).Value = quantity.Unit.Name;
      }
    }

    /// <summary>
    /// Fühlt die Parameter einer verfügbaren Devart Command mit den Werten eines 
    /// <see cref="UnitRatio"/> Instances.
    /// (Numerator und Denominator werden als "Amount" (Basiseinheit) und "Unit" gespeichert)
    /// </summary>
    /// <param name="command"></param>
    /// <param name="prefix"></param>
    /// <param name="ratioToPosition"></param>
    public static void FillCommand(SqlCommand command, string prefix, UnitRatio ratioToPosition)
    {
      // A null ratio still adds all four parameters, set to DBNull, so the statement's parameter
      // list is the same whatever the value.
      if (ratioToPosition == null)
      {
        FillCommand(command, prefix + "Numerator", (Quantity)null);
        FillCommand(command, prefix + "Denominator", (Quantity)null);
      }
      else
      {
        FillCommand(command, prefix + "Numerator", ratioToPosition.Numerator);
        FillCommand(command, prefix + "Denominator", ratioToPosition.Denominator);
      }
    }
    #endregion

    #region public Datareader auslesen

    /// <summary>
    /// Lliest eine <see cref="Quantity"/>-Instance aus der Datenbank aus. Der gültige Wert-Bereich 
    /// ist abhängig vom Datenbank-Schema (Amount: 19,6; Unit: 20 Chars). Als Wert werden die Felder Amount und Unit
    /// verwendet.
    /// </summary>
    /// <param name="dataReader"></param>
    /// <param name="prefix"></param>
    /// <exception cref="System.IO.InvalidDataException">
    /// </exception>
    public static Quantity CreateQuantityFromDataReader(this IDataReader dataReader, string prefix)
    {
      return CreateQuantityFromDataReader(dataReader, dataReader.GetOrdinal(prefix + "Amount"), dataReader.GetOrdinal(prefix + "Unit"));
    }

    /// <summary>
    /// Lliest eine <see cref="Quantity"/>-Instance aus der Datenbank aus. Der gültige Wert-Bereich 
    /// ist abhängig vom Datenbank-Schema (Amount: 19,6; Unit: 20 Chars).
    /// </summary>
    /// <param name="dataReader"></param>
    /// <param name="amountOrdinal"></param>
    /// <param name="unitOrdinal"></param>
    /// <exception cref="System.IO.InvalidDataException">
    /// </exception>
    public static Quantity CreateQuantityFromDataReader(IDataReader dataReader, int amountOrdinal, int unitOrdinal)
    {
      // Only the amount column is checked for null. If the amount is non-null but the unit is
      // null, GetString fails.
      if (dataReader.IsDBNull(amountOrdinal))
        return null;

      var amount = dataReader.GetDecimal(amountOrdinal);
      var unitString = dataReader.GetString(unitOrdinal);

      var unit = UnitRepository.GetUnit(unitString);

      // An unknown unit name stops the read instead of guessing a unit.
      if (unit == null)
        throw new InvalidDataException(string.Format("UnitNotFound{0}", unitString));

      var baseUnit = UnitRepository.GetBaseUnit(unit.UnitType);

      var quantity = new Quantity(amount, baseUnit);

      // The amount read from the database is in the base unit of the unit's type and is converted
      // back to the stored unit here.
      return quantity.ConvertUnit(unit);
    }

    /// <summary>
    /// Lliest eine <see cref="UnitRatio"/>-Instance aus der Datenbank aus. Der gültige Wert-Bereich 
    /// ist abhängig vom Datenbank-Schema (Amount: 19,10; Unit: 20 Chars).
    /// </summary>
    /// <param name="dataReader"></param>
    /// <param name="prefix"></param>
    public static UnitRatio CreateRatioFromDataReader(IDataReader dataReader, string prefix)
    {
      var numerator = CreateQuantityFromDataReader(dataReader, prefix + "Numerator");
      var denominator = CreateQuantityFromDataReader(dataReader, prefix + "Denominator");
      // If either side is null, the whole ratio is treated as absent.
      if (numerator == null || denominator == null)
        return null;
      return new UnitRatio(numerator, denominator);
    }

    /// <summary>
    /// Lliest eine <see cref="UnitRatio"/>-Instance aus der Datenbank aus. Der gültige Wert-Bereich 
    /// ist abhängig vom Datenbank-Schema (Amount: 19,10; Unit: 20 Chars).
    /// </summary>
    /// <param name="dataReader"></param>
    /// <param name="amountOrdinalNumerator"></param>
    /// <param name="unitOrdinalNumerator"></param>
    /// <param name="amountOrdinalDenominator"></param>
    /// <param name="unitOrdinalDenominator"></param>
    public static UnitRatio CreateRatioFromDataReader(IDataReader dataReader, int amountOrdinalNumerator, int unitOrdinalNumerator, int amountOrdinalDenominator, int unitOrdinalDenominator)
    {
      var numerator = CreateQuantityFromDataReader(dataReader, amountOrdinalNumerator, unitOrdinalNumerator);
      var denominator = CreateQuantityFromDataReader(dataReader, amountOrdinalDenominator, unitOrdinalDenominator);
      if (numerator == null || denominator == null)
        return null;
      return new UnitRatio(numerator, denominator);
    }

    #endregion
  }
}
