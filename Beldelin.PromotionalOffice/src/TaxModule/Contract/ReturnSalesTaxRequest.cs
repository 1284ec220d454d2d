/*
 * Turns the XML reply of a tax ID check into a return code, a translated message, an error flag
 * and per-field address match states. The main constructor parses the reply with GetXml, fills the
 * fields through GetValue, which calls GetReturnCodeText for the message, and then sets the error
 * flag. The second constructor skips parsing and leaves the outcome to SetSimpleData.
 */
using System;
using System.Text;
using System.Xml;
using Beldelin.PromotionalOffice.Module.Translator;
namespace Beldelin.PromotionalOffice.TaxModule.Contract{
    public class ReturnSalesTaxRequest{
        private bool _error;
        private string _returnCode = string.Empty;
        private string _returnText = string.Empty;
        private string _stateCustomerName = string.Empty;
        private string _stateCustomerCity = string.Empty;
        private string _stateCustomerZipCode = string.Empty;
        private string _stateCustomerStreet = string.Empty;
        private string _stateValidFrom = string.Empty;
        private string _stateValidTo = string.Empty;
        private ITranslatorModule _translator;
        private bool _simpleResult;
        public ReturnSalesTaxRequest(string returnFromXmlprc, ITranslatorModule translator)
        {
            _translator = translator;
            // An empty reply sets code "999" and the error flag and returns before any parsing,
            // leaving the text empty; a null reply throws here.
            if (returnFromXmlprc.Length == 0)
            {
                _returnCode = "999";
                _returnText = "";
                _stateCustomerName = "";
                _stateCustomerCity = "";
                _stateCustomerZipCode = "";
                _stateCustomerStreet = "";
                _error = true;
                return; //EXIT
            }

            // LoadXml throws on text that is not well-formed XML, so such a reply makes the
            // constructor throw.
            var xmlDocument = GetXml(returnFromXmlprc);
            GetValue(xmlDocument.DocumentElement);
            // The single | evaluates all five comparisons; the reply counts as valid only when the
            // code is "200" and the name, street, zip and city states are each "A", so a missing
            // state node, still empty, also sets the error flag.
            if (_returnCode != "200" | _stateCustomerName != "A" |
                _stateCustomerStreet != "A" | _stateCustomerZipCode != "A" | _stateCustomerCity != "A")
            {
                // Code "200" with a state other than "A" means the ID passed but the address did
                // not, so the translated address detail text is put in front of the message.
                if (_returnCode == "200")
                {
                    var sb = new StringBuilder();
                    sb.Append(_translator.GetLanguageString("TaxIDCheckAdressDetail"));
                    sb.Append(_returnText);
                    _returnText = sb.ToString();
                }
                _error = true;
            }
            else
            {
                _error = false;
            }
        }

        /// <summary>
        /// Code and texts stay empty and Error stays false until SetSimpleData is called.
        /// </summary>
        public ReturnSalesTaxRequest(ITranslatorModule translator)
        {
            _translator = translator;
            _simpleResult = true;
        }

        public bool SimpleResult
        {
            get{ return _simpleResult; }
        }

        /// <summary>
        /// Only direct children of the root are checked, matched by text prefix, and a later node
        /// with the same prefix overwrites an earlier one. The three appended spaces keep Substring
        /// from throwing on a bare prefix: "Erg_PLZ" trims to "", while "Erg_PLZA" gives "A".
        /// </summary>
        void GetValue(XmlElement documentElement)
        {
            foreach (XmlNode childNode in documentElement.ChildNodes)
            {
                if (childNode.InnerText.StartsWith("Erg_PLZ"))
                {
                    _stateCustomerZipCode = (childNode.InnerText + "   ").Substring(7).Trim();
                }
                if (childNode.InnerText.StartsWith("Erg_Str"))
                {
                    _stateCustomerStreet = (childNode.InnerText + "   ").Substring(7).Trim();
                }
                if (childNode.InnerText.StartsWith("Erg_Ort"))
                {
                    _stateCustomerCity = (childNode.InnerText + "   ").Substring(7).Trim();
                }
                if (childNode.InnerText.StartsWith("Erg_Name"))
                {
                    _stateCustomerName = (childNode.InnerText + "   ").Substring(8).Trim();
                }
                if (childNode.InnerText.StartsWith("Gueltig_ab"))
                {
                    _stateValidFrom = (childNode.InnerText + "   ").Substring(10).Trim();
                }
                if (childNode.InnerText.StartsWith("Gueltig_bis"))
                {
                    _stateValidTo = (childNode.InnerText + "   ").Substring(11).Trim();
                }
                if (childNode.InnerText.StartsWith("ErrorCode"))
                {
                    // The message is built as soon as this node is read, so for codes 203 and 204
                    // the validity dates appear only if their nodes came earlier.
                    _returnCode = childNode.InnerText.Substring(9);
                    _returnText = GetReturnCodeText(_returnCode);
                }
            }
        }

        /// <summary>
        /// Most listed codes map to "TaxIDCheckResponse" plus the code, e.g. "201" to
        /// "TaxIDCheckResponse201"; 203 and 204 use format tags filled with the validity dates, and
        /// any other code gets the unknown text.
        /// </summary>
        string GetReturnCodeText(string code)
        {
            string returnValue;
            switch (code)
            {
                case "200":
                    returnValue = _translator.GetLanguageString(String.Concat("TaxIDCheckResponse", code));
                    break;
                case "201":
                case "202":
                case "205":
                case "206":
                case "207":
                case "208":
                case "209":
                case "210":
                case "211":
                case "212":
                case "213":
                case "214":
                case "215":
                case "216":
                case "217":
                case "218":
                case "219":
                case "220":
                case "999":
                    returnValue = _translator.GetLanguageString(String.Concat("TaxIDCheckResponse", code));
                    break;
                case "203":
                    returnValue = _translator.GetLanguageStringFormat("TaxIDCheckResponse203_0_", _stateValidFrom);
                    break;
                case "204":
                    returnValue = _translator.GetLanguageStringFormat("TaxIDCheckResponse204_0__1_", _stateValidFrom, _stateValidTo);
                    break;
                default:
                    returnValue = _translator.GetLanguageString("TaxIDCheckResponseUnknown");
                    break;
            }
            return returnValue;
        }

        static XmlDocument GetXml(string returnFromXmlprc)
        {
            var xmlDocument = new XmlDocument();
            // With no resolver, external DTDs or entities referenced in the reply are not fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(returnFromXmlprc);
            return xmlDocument;
        }

        #region Properties
        public string ReturnCode { get { return _returnCode; } }
        public string ReturnText { get { return _returnText; } }
        public bool Error { get { return _error; } }
        public string StateCustomerName { get { return _stateCustomerName; } }
        /// <summary>
        /// "A" if result is ok for city.
        /// </summary>
        public string StateCustomerCity { get { return _stateCustomerCity; } }
        /// <summary>
        /// "A" if result is ok for zip.
        /// </summary>
        public string StateCustomerZipCode { get { return _stateCustomerZipCode; } }
        /// <summary>
        /// "A" if result is ok for street.
        /// </summary>
        public string StateCustomerStreet { get { return _stateCustomerStreet; } }
        #endregion

        /// <summary>
        /// Only the error flag and text change; the message is translated as a tag, and ReturnCode
        /// keeps its value.
        /// </summary>
        public void SetSimpleData(bool error, string untranslatedMessage)
        {
            _error = error;
            _returnText = _translator.GetLanguageString(untranslatedMessage);
        }
    }
}
