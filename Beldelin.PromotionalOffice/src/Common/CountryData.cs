/*
 * Holds a country's name, two-letter code and numeric code, all set once by the constructor. A
 * null name or two-letter code is rejected, while the numeric code is taken unchecked.
 */
namespace Beldelin.PromotionalOffice.Common
{
    public class CountryData
    {
        public string Name { get; private set; }
        public string TwoLetterCode { get; private set; }
        public int NumericCode { get; private set; }

        public CountryData(string fullName, string twoLetterCode, int numericCode)
        {
            Guard.IsNotNull(fullName, "fullName");
            Guard.IsNotNull(twoLetterCode, "twoLetterCode");

            Name = fullName;
            TwoLetterCode = twoLetterCode;
            NumericCode = numericCode;
        }
    }

}
