/*
 * Holds the set of end user actions a user may perform, keyed by action Guid; IsAuthorized is a
 * plain membership test, and Add throws on a Guid already present.
 */
using System;
using Csla.Security;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class AuthorizedEndUserActions
    {
        Dictionary<Guid, string> actions = new Dictionary<Guid, string>();

        public void Add(Guid endUserActionId, string endUserActionName)
        {
            actions.Add(endUserActionId, endUserActionName);
        }

        public bool IsAuthorized(Guid endUserActionId)
        {
            return actions.ContainsKey(endUserActionId);
        }
    }
}
