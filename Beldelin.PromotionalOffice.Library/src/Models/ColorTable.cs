/*
 * Holds one read-only color row: its name, C, M, Y and K values, and the id and name of the color
 * system it belongs to. Values are set only by Fetch, which the reader constructor calls, so an
 * instance reflects exactly one row of the reader passed to GetObject, which ColorTableList uses
 * while loading.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class ColorTable : ReadOnlyBase<ColorTable>
    {
        #region Business Methods

        #region Member

        #region Color

        /// <summary>
        /// The id is stored as a 32-bit integer and widened to long here.
        /// </summary>
        public long ColorId 
        {
            get { return colorId; }
        }
        int colorId;

        public string ColorName
        {
            get { return colorName; }
        }
        string colorName = string.Empty;

        public int MValue
        {
            get { return mValue; }
        }
        int mValue;

        public int CValue
        {
            get { return cValue; }
        }
        int cValue;


        public int YValue
        {
            get { return yValue; }
        }
        int yValue;

        public int KValue
        {
            get { return kValue; }
        }
        int kValue;
        #endregion

        #region Color System

        public int ColorSystemId 
        {
            get { return colorSystemId; }

        }
        int colorSystemId;

        public string ColorSystemName 
        {
            get { return colorSystemName; }
        }
        string colorSystemName = string.Empty; 

        #endregion

        #region other

        /// <summary>
        /// Joins the color and system names, for example "Red" and "RAL" give "Red (RAL)"; an empty
        /// system name gives "Red ()".
        /// </summary>
        public string ShortShowString {
            get
            {
                return colorName + " (" + colorSystemName + ")";
            }
        }

        /// <summary>
        /// Supplies the color id as the identity value the CSLA base uses for this object.
        /// </summary>
        protected override object GetIdValue()
        {
            return colorId;
        }
        
        #endregion

        #endregion

        #endregion

        #region Initialize-Data

        #region Factory-Methods

        /// <summary>
        /// Leaves every value at its default: zero numbers and empty strings.
        /// </summary>
        internal ColorTable()
        {}

        internal static ColorTable GetObject(SafeDataReader dr)
        {
            return new ColorTable(dr);
        }

        internal ColorTable(SafeDataReader dr)
        {
            Fetch(dr);
        }
        #endregion

        #region Data Access


        /// <summary>
        /// Copies the current row of the reader, so the caller must have called Read first;
        /// SafeDataReader yields empty strings and zeros for database nulls.
        /// </summary>
        internal void Fetch(SafeDataReader dr)
        {
            colorId = dr.GetInt32("ColorId");
            colorName = dr.GetString("ColorName");
            cValue = dr.GetInt32("C_Value");
            mValue = dr.GetInt32("M_Value");
            yValue = dr.GetInt32("Y_Value");
            kValue = dr.GetInt32("K_Value");
            colorSystemId =dr.GetInt32("ColorSystemId");
            colorSystemName= dr.GetString("ColorSystemName");
        }

        #endregion

        #endregion
    }
}
