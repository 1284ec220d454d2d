/*
 * Event arguments with one settable string result; the association dialog raises its save event
 * with a fresh, unset instance.
 */
using System;

namespace Beldelin.Library.VisualElements
{
    public class AssociationArguments : EventArgs
    {
        private string idResult;

        public string IdResult
        {
            get { return idResult; }
            set { idResult = value; }
        }
    }
}
