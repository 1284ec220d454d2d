/*
 * Fills a dictionary supplied by the caller with a fixed set of units keyed by symbol. Each unit
 * has a quantity name and a factor relative to the piece, metre or kilogram.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    public class UnitDataAccessDatabase : IUnitDataAccess
    {
        #region Public Helpers


        public void LoadUnits(Dictionary<String, Unit> unitList)
        {
            // The empty key stands for a plain count with factor 1. Dictionary.Add throws on an
            // existing key, so calling this twice on the same dictionary fails.
            unitList.Add(String.Empty, new Unit(String.Empty, "piece", 1M));

            unitList.Add("μm", new Unit("μm", "length", 0.000001M));
            unitList.Add("mm", new Unit("mm", "length", 0.001M));
            unitList.Add("cm", new Unit("cm", "length", 0.01M));
            unitList.Add("dm", new Unit("dm", "length", 0.1M));
            unitList.Add("m", new Unit("m", "length", 1M));
            unitList.Add("km", new Unit("km", "length", 1000M));

            // Weight factors are relative to kg, so 500 g is 500 × 0.001 = 0.5 kg.
            unitList.Add("mg", new Unit("mg", "weight", 0.000001M));
            unitList.Add("g", new Unit("g", "weight", 0.001M));
            unitList.Add("kg", new Unit("kg", "weight", 1M));
            unitList.Add("t", new Unit("t", "weight", 1000M));
        }

        #endregion
    }
}
