/*
 * Reads every row of the PositionState table once and keeps the list in a static field for the
 * rest of the process. Lookups by id and by translated name scan that cached list and return a
 * fresh PositionState that is not in the list when nothing matches.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Translation;
namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable()] 
    public class PositionStateList : ReadOnlyListBase<PositionStateList, PositionState>
    {

        private static PositionStateList myPositionStateList;
        #region Factory Methods

        public static PositionStateList GetList()
        {
            // The first call fetches; later calls return the same list, so table changes made
            // afterwards are not seen.
            if (myPositionStateList == null)
                myPositionStateList = Csla.DataPortal.Fetch<PositionStateList>();
            return myPositionStateList;
        }

        public static PositionState GetById(Int32 positionStateId)
        {
            // Id 0 is treated as id 1. An id with no row returns a new PositionState with id 0 and
            // an empty name.
            if (positionStateId == 0)
                positionStateId = 1;
            var list = GetList();
            foreach (var item in list)
            {
                if (item.PositionStateId == positionStateId)
                {
                    return item;
                }
            }
            return new PositionState();
        }

        public static PositionState GetByTransLatedName(string translatedName)
        {
            var list = GetList();
            foreach (var item in list)
            {
                // Each stored name is translated and compared exactly with the argument; with no
                // match the returned state carries the translated unknownError text as its name.
                if (TranslatorClass.GetLanguageString(item.Name) == translatedName)
                {
                    return item;
                }
            }
            return new PositionState
            {
                Name = TranslatorClass.GetLanguageString("unknownError")
            };
        }

        #endregion

        #region Data Access



        /// <summary>
        /// Load a <see cref="PositionStateList"/> collection with no filters from the database.
        /// </summary>
        protected void DataPortal_Fetch()
        {
           
            // IsReadOnly is lifted only while the rows are added.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT * FROM [PositionState]";

                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            Add(PositionState.GetPositionState(dr));
                        }
                    }
                }
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion
    }

}
