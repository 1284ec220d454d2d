/*
 * Carries the inputs for a sales tax ID check: the own tax ID, the customer's tax ID, name and
 * address parts, a print request value and a country id. All eight values are fixed by the
 * constructor and only read back through get-only properties, so an instance never changes after
 * creation.
 */
namespace Beldelin.PromotionalOffice.TaxModule.Contract
{
    public class GetSalesTaxParam
    {
        private readonly string _ownTaxId;
        private readonly string _customerTaxId;
        private readonly string _customerName;
        private readonly string _customerCity;
        private readonly string _customerZipCode;
        private readonly string _customerStreet;
        /// <summary>
        /// Kept as a string rather than a flag and handed on unchanged.
        /// </summary>
        private readonly string _printRequest;
        private readonly int _countryId;
        /// <summary>
        /// No value is checked, trimmed or defaulted; nulls and empty strings are stored exactly as
        /// passed.
        /// </summary>
        public GetSalesTaxParam(string ownTaxId, string customerTaxId, string customerName, string customerCity,
            string customerZipCode, string customerStreet, string printRequest, int countryId)
        {
            _ownTaxId = ownTaxId;
            _customerTaxId = customerTaxId;
            _customerName = customerName;
            _customerCity = customerCity;
            _customerZipCode = customerZipCode;
            _customerStreet = customerStreet;
            _printRequest = printRequest;
            _countryId = countryId;
        }

        public int CountryId
        {
            get { return _countryId; }
        }

        public string OwnTaxId
        {
            get { return _ownTaxId; }
        }

        public string CustomerTaxId
        {
            get { return _customerTaxId; }
        }

        public string CustomerName
        {
            get { return _customerName; }
        }

        public string CustomerCity
        {
            get { return _customerCity; }
        }

        public string CustomerZipCode
        {
            get { return _customerZipCode; }
        }

        public string CustomerStreet
        {
            get { return _customerStreet; }
        }

        public string PrintRequest
        {
            get { return _printRequest; }
        }
    }
}
