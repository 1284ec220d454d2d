/*
 * Event data for a change of a boolean validity state, carrying the value before and after the
 * change. Both values are fixed at construction and exposed read-only.
 */
using System;
using System.Windows.Forms;
using Csla.Rules;
using DevExpress.XtraLayout;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.Library.VisualElements.LayoutControl
{
    public class ValidStateEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="oldState"></param>
        /// <param name="newState"></param>
        public ValidStateEventArgs(bool oldState, bool newState)
        {
            this.oldState = oldState;
            this.newState = newState;
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private bool newState;
        private bool oldState;

        /// <summary>
        /// The Old State
        /// </summary>
        public bool OldState
        {
            get
            {
                return oldState;
            }
        }

        /// <summary>
        /// The New State
        /// </summary>
        public bool NewState
        {
            get
            {
                return newState;
            }
        }
    }
}
