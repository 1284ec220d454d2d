/*
 * A CSLA child binding list whose items are IndentStateCalculatorBettermentItem objects.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Data;
using System.ComponentModel.DataAnnotations;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    [Serializable]
    public class IndentStateCalculatorBettermentList : BusinessBindingListBase<IndentStateCalculatorBettermentList, IndentStateCalculatorBettermentItem>
    {
        #region " Factory Methods "

        /// <summary>
        /// Private, so instances come only from CreateNew, which creates the list as a child object
        /// through the data portal.
        /// </summary>
        private IndentStateCalculatorBettermentList()
		{ /* Require use of factory methods */ }

        public static IndentStateCalculatorBettermentList CreateNew()
        {
            return DataPortal.CreateChild<IndentStateCalculatorBettermentList>();
        }
        #endregion
    }
}
