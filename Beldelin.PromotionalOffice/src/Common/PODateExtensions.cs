using Csla.Data;

namespace Beldelin.PromotionalOffice.Common
{
    /// <summary>
    /// Extensions on a Csla edition of SafeDataReader, to make it work with PO types.
    /// </summary>
    public static class PODateExtensions {

        /// <summary/>
        public static PODate GetPODate(this SafeDataReader reader, int i)
        {
            // A database NULL yields a default PODate instead of throwing.
            if (reader.IsDBNull(i))
                return new PODate();
            else
                return new PODate(reader.GetDateTime(i));
        }

        /// <summary/>
        public static PODate GetPODate(this SafeDataReader reader, string name)
        {
            // An unknown column name fails in GetOrdinal before any value is read.
            return reader.GetPODate(reader.GetOrdinal(name));
        }
    }
}
