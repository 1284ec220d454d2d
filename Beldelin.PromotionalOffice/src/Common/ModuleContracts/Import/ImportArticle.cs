/*
 * Data carriers for imported articles and suppliers. Each class takes its values through a
 * constructor, keeps them in readonly fields and exposes them only through getters. ImportArticle
 * groups several kinds of data under one article, company and country: per-language
 * ImportArticleText entries, retail and buying ImportPrice lists, and ImportProductGroup entries.
 * ImportArticleInfoItem is a flat single-row view with one name, one description, one price and a
 * stock count. ImportSupplier carries company, postal, delivery and contact-person data. Every
 * class here is marked Serializable, and all but ImportProductGroup also offer a parameterless
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Common.ModuleContracts.Import
{
	/// <summary>
	/// Flat view of one article with its company, a single decimal price and an integer stock
	/// amount. Unlike ImportArticle, it holds no language-specific texts or price lists.
	/// </summary>
	[Serializable]
    public class ImportArticleInfoItem
    {
        private readonly string _articleDescription;
        private readonly string _articleId;
        private readonly string _articleName;
        private readonly string _articleNumber;
        private readonly string _companyId;
        private readonly string _companyName;
        private readonly decimal _price;
        private readonly int _amountOnStock;

        /// <summary>
        /// Leaves every string field null and Price and AmountOnStock at zero. ImportArticle and
        /// ImportSupplier behave differently: their string fields start as string.Empty.
        /// </summary>
        public ImportArticleInfoItem()
        {
        }

		/// <summary>
		/// Stores each argument as given with no checks. Null strings, a negative price or a
		/// negative stock amount pass through unchanged to the getters.
		/// </summary>
		public ImportArticleInfoItem(string articleId,
                                     string articleNumber,
                                     string articleName,
                                     string articleDescription,
                                     string companyId,
                                     string companyName,
                                     decimal price,
                                     int amountOnStock)
        {
            _articleDescription = articleDescription;
            _articleId = articleId;
            _articleName = articleName;
            _articleNumber = articleNumber;
            _companyId = companyId;
            _companyName = companyName;
            _price = price;
            _amountOnStock = amountOnStock;
        }

		public string ArticleId
        {
            get
            {
                return _articleId;
            }
        }

		public string ArticleNumber
        {
            get
            {
                return _articleNumber;
            }
        }

		public string ArticleName
        {
            get
            {
                return _articleName;
            }
        }

		public string ArticleDescription
        {
            get
            {
                return _articleDescription;
            }
        }

		public string CompanyId
        {
            get
            {
                return _companyId;
            }
        }

		public string CompanyName
        {
            get
            {
                return _companyName;
            }
        }

		public decimal Price
        {
            get
            {
                return _price;
            }
        }

		public int AmountOnStock
        {
            get
            {
                return _amountOnStock;
            }
        }
    }

	/// <summary>
	/// Article record that keeps texts, retail prices, buying prices and product groups as separate
	/// lists alongside the article, company and country keys.
	/// </summary>
	[Serializable]
    public class ImportArticle
    {
        /// <summary>
        /// Field initializers run before any constructor body. The parameterless constructor
        /// therefore keeps these strings as string.Empty, while the full constructor replaces them
        /// with whatever it is given, null included.
        /// </summary>
        private readonly string _articleId    = string.Empty;
        private readonly string _articleNumber= string.Empty;
        private readonly string _companyId    = string.Empty;
        /// <summary>
        /// No initializer here, so the parameterless constructor leaves the country at the enum's
        /// zero value.
        /// </summary>
        private readonly Country _country;
        /// <summary>
        /// The lists are created at declaration, so they are never null. The parameterless
        /// constructor yields an article with four empty collections.
        /// </summary>
        private readonly List<ImportArticleText> _articleTexts = new List<ImportArticleText>();
        private readonly List<ImportPrice> _retailPrices = new List<ImportPrice>();
        private readonly List<ImportPrice> _buyingPrices = new List<ImportPrice>();
        private readonly List<ImportProductGroup> _productGroups = new List<ImportProductGroup>();

        public ImportArticle()
        {
        }

		/// <summary>
		/// Copies the items of each sequence into the article's own lists with AddRange. Later
		/// changes to the caller's sequences are not seen, but the item objects themselves are
		/// shared. A null sequence makes List.AddRange throw ArgumentNullException.
		/// </summary>
		public ImportArticle(string articleId, 
                             string articleNumber,
                             string companyId,
                             Country country,
                             IEnumerable<ImportArticleText> articleTexts, 
                             IEnumerable<ImportPrice> retailPrices,
                             IEnumerable<ImportPrice> buyingPrices,
                             IEnumerable<ImportProductGroup> productGroups)
        {
            _articleId = articleId;
            _articleNumber = articleNumber;
            _companyId = companyId;
            _country = country;
            _productGroups.AddRange(productGroups);
            _articleTexts.AddRange(articleTexts);
            _retailPrices.AddRange(retailPrices);
            _buyingPrices.AddRange(buyingPrices);
        }

		public string ArticleId
        {
            get
            {
                return _articleId;
            }
        }

		public string ArticleNumber
        {
            get
            {
                return _articleNumber;
            }
        }

		public string CompanyId
        {
            get
            {
                return _companyId;
            }
        }

		public Country Country
        {
            get
            {
                return _country;
            }
        }

		/// <summary>
		/// Returns the backing list itself typed as IEnumerable rather than a snapshot. The same
		/// applies to RetailPrices, BuyingPrices and ProductGroups.
		/// </summary>
		public IEnumerable<ImportArticleText> ArticleTexts
        {
            get
            {
                return _articleTexts;
            }
        }

		public IEnumerable<ImportPrice> RetailPrices
        {
            get
            {
                return _retailPrices;
            }
        }

		public IEnumerable<ImportPrice> BuyingPrices
        {
            get
            {
                return _buyingPrices;
            }
        }

		public IEnumerable<ImportProductGroup> ProductGroups
        {
            get
            {
                return _productGroups;
            }
        }
    }

	/// <summary>
	/// One article name and description in a single Language. The parameterless constructor leaves
	/// both strings null and the language at the enum's zero value.
	/// </summary>
	[Serializable]
    public class ImportArticleText
    {
        private readonly string _articleDescription;
        private readonly string _articleName;
        private readonly Language _language;

        public ImportArticleText()
        {
        }

		public ImportArticleText(string articleDescription, string articleName, Language language)
        {
            _articleDescription = articleDescription;
            _articleName = articleName;
            _language = language;
        }

		public Language Language
        {
            get
            {
                return _language;
            }
        }

		public string ArticleName
        {
            get
            {
                return _articleName;
            }
        }

		public string ArticleDescription
        {
            get
            {
                return _articleDescription;
            }
        }
    }

	/// <summary>
	/// Pairs an integer Amount with a decimal Price. The parameterless constructor sets both to
	/// zero, and the other constructor stores its arguments without checks.
	/// </summary>
	[Serializable]
    public class ImportPrice
    {
        private readonly int _amount;
        private readonly decimal _price;

        public ImportPrice()
        {
        }

		public ImportPrice(int amount, decimal price)
        {
            _amount = amount;
            _price = price;
        }

		public int Amount
        {
            get
            {
                return _amount;
            }
        }

		public decimal Price
        {
            get
            {
                return _price;
            }
        }
    }

	/// <summary>
	/// Product group with a name, a Guid and per-language names. It has no parameterless
	/// constructor, so all three values must be supplied.
	/// </summary>
	[Serializable]
    public class ImportProductGroup
    {
        private readonly string _productGroup;
        private readonly Guid _productGroupGuid;
        /// <summary>
        /// Holds the caller's dictionary reference, and TranslatedGroups returns that same
        /// instance. Entries added or removed on either side are therefore seen by both; readonly
        /// only stops the field from being reassigned. A null argument is stored as null.
        /// </summary>
        private readonly Dictionary<Language, string> _translatedGroups;

		public ImportProductGroup(string productGroup, Guid productGroupGuid, Dictionary<Language, string> translatedGroups)
        {
            _productGroup = productGroup;
            _productGroupGuid = productGroupGuid;
            _translatedGroups = translatedGroups;
        }

		public string ProductGroup
        {
            get
            {
                return _productGroup;
            }
        }

		public Guid ProductGroupGuid
        {
            get
            {
                return _productGroupGuid;
            }
        }

		public Dictionary<Language, string> TranslatedGroups
        {
            get
            {
                return _translatedGroups;
            }
        }
    }

	/// <summary>
	/// Supplier record with company, postal-address, delivery-address and contact-person data,
	/// built either in full or from just a company key.
	/// </summary>
	[Serializable]
    public class ImportSupplier
    {
        /// <summary>
        /// Has no initializer, so it is 0 unless the full constructor sets it.
        /// </summary>
        private readonly int _contactPersonSalutationId;
        private readonly string _companyId            = string.Empty;
        private readonly string _companyName          = string.Empty;
        private readonly string _companyNameAffex     = string.Empty;
        private readonly string _contactPersonEmail   = string.Empty;
        private readonly string _contactPersonFirstName = string.Empty;
        /// <summary>
        /// This default, like Country.Netherland on the two country fields, survives only when the
        /// full constructor is not used.
        /// </summary>
        private readonly Language _contactPersonLanguageId = Language.English;
        private readonly string _contactPersonLastName  = string.Empty;
        private readonly string _deliverCity            = string.Empty;
        private readonly Country _deliverCountryId = Country.Netherland;
        private readonly string _deliverPostCode   = string.Empty;
        private readonly string _deliverStreet     = string.Empty;
        private readonly string _faxNumber           = string.Empty;
        private readonly string _homepage            = string.Empty;
        private readonly string _phoneNumber         = string.Empty;
        private readonly string _postCity            = string.Empty;
        private readonly string _postCode            = string.Empty;
        private readonly Country _postCountryId = Country.Netherland;
        private readonly string _postStreet          = string.Empty;

        /// <summary>
        /// Assigns every field, overriding all of the initializers above, including with null
        /// strings if those are passed.
        /// </summary>
        public ImportSupplier(string companyId,
                              string companyName,
                              string companyNameAffex,
                              string phoneNumber,
                              string faxNumber,
                              string postStreet,
                              string postCode,
                              string postCity,
                              Country postCountryId,
                              string homepage,
                              string contactPersonFirstName,
                              string contactPersonLastName,
                              int contactPersonSalutationId,
                              Language contactPersonLanguageId,
                              string contactPersonEmail,
                              string deliverStreet,
                              string deliverPostCode,
                              string deliverCity,
                              Country deliverCountryId)
        {
            _companyId = companyId;
            _companyName = companyName;
            _companyNameAffex = companyNameAffex;
            _phoneNumber = phoneNumber;
            _faxNumber = faxNumber;
            _postStreet = postStreet;
            _postCode = postCode;
            _postCity = postCity;
            _postCountryId = postCountryId;
            _homepage = homepage;
            _contactPersonFirstName = contactPersonFirstName;
            _contactPersonLastName = contactPersonLastName;
            _contactPersonSalutationId = contactPersonSalutationId;
            _contactPersonLanguageId = contactPersonLanguageId;
            _contactPersonEmail = contactPersonEmail;
            _deliverStreet = deliverStreet;
            _deliverPostCode = deliverPostCode;
            _deliverCity = deliverCity;
            _deliverCountryId = deliverCountryId;
        }

        public ImportSupplier()
        {
        }

        /// <summary>
        /// Sets only the company id. For example, new ImportSupplier("K1") gives CompanyId "K1",
        /// empty strings elsewhere, ContactPersonLanguageId English, both country ids Netherland
        /// and salutation id 0.
        /// </summary>
        public ImportSupplier(string supplierKey)
        {
            _companyId = supplierKey;
        }

        public string CompanyId
        {
            get
            {
                return _companyId;
            }
        }

		public string CompanyName
        {
            get
            {
                return _companyName;
            }
        }

		public string CompanyNameAffex
        {
            get
            {
                return _companyNameAffex;
            }
        }

		public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
        }

		public string FaxNumber
        {
            get
            {
                return _faxNumber;
            }
        }

		public string PostStreet
        {
            get
            {
                return _postStreet;
            }
        }

		public string PostCode
        {
            get
            {
                return _postCode;
            }
        }

		public string PostCity
        {
            get
            {
                return _postCity;
            }
        }

		public Country PostCountryId
        {
            get
            {
                return _postCountryId;
            }
        }

		public string Homepage
        {
            get
            {
                return _homepage;
            }
        }

		public string ContactPersonFirstName
        {
            get
            {
                return _contactPersonFirstName;
            }
        }

		public string ContactPersonLastName
        {
            get
            {
                return _contactPersonLastName;
            }
        }

		public int ContactPersonSalutationId
        {
            get
            {
                return _contactPersonSalutationId;
            }
        }

		public Language ContactPersonLanguageId
        {
            get
            {
                return _contactPersonLanguageId;
            }
        }

		public string ContactPersonEmail
        {
            get
            {
                return _contactPersonEmail;
            }
        }

		public string DeliverStreet
        {
            get
            {
                return _deliverStreet;
            }
        }

		public string DeliverPostCode
        {
            get
            {
                return _deliverPostCode;
            }
        }

		public string DeliverCity
        {
            get
            {
                return _deliverCity;
            }
        }

		public Country DeliverCountryId
        {
            get
            {
                return _deliverCountryId;
            }
        }
    }
}
