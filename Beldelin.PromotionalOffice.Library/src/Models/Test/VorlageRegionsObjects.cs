/*
 * Declares an internal class whose only member is an empty public constructor.
 */
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.Test
{
    class VorlageRegionsObjects
    {
        public VorlageRegionsObjects()
        {

        }
    }
   





}
