/*
 * Holds one position state row as a child object: its id, name and a colour string split into red,
 * green and blue components. Instances are built by GetPositionState, which marks them as child,
 * loads the fields and marks them old.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Translation;
namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable()]
    public class PositionState : DisposableBusinessBase<PositionState> 
    {
        #region Business Properties

        private Int32 positionStateId;
        private string name = string.Empty;
        private string color = string.Empty;
        private Int32 red;
        private Int32 green;
        private Int32 blue;

        public Int32 PositionStateId
        {
            get { return positionStateId; }
        }
        public Int32 Red
        {
            get { return red; }
        }
        public Int32 Green
        {
            get { return green; }
        }
        public Int32 Blue
        {
            get { return blue; }
        }
        /// <summary>
        /// The only settable property; the fallback states built by PositionStateList use it to
        /// carry a name.
        /// </summary>
        public String Name
        {
            get { return name;}
            set { name = value; }
        }
        #endregion

        #region Factory Methods

        internal static PositionState GetPositionState(SafeDataReader dr)
        {
            PositionState positionState = new PositionState();
            positionState.MarkAsChild();
            positionState.Fetch(dr);
            return positionState;
        }

        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);

            MarkOld();
        }

        private void FetchObject(SafeDataReader dr)
        {
            positionStateId = dr.GetInt32(PositionStateColumns.PositionStateId.ToString());
            name = dr.GetString(PositionStateColumns.NAME.ToString());
            color = dr.GetString("Color");
            // Color is read as hex digit pairs in red-green-blue order, so FF8000 gives 255, 128
            // and 0; a string shorter than six characters makes Substring throw, and non-hex
            // digits make the conversion throw.
            red = Convert.ToInt32(color.Substring(0, 2), 16);
            green = Convert.ToInt32(color.Substring(2, 2), 16);
            blue = Convert.ToInt32(color.Substring(4, 2), 16);
        }
        #endregion

    }

}
