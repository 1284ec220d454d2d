/*
 * Describes a customer search: a search string, a choice of only-active, only-not-active or all
 * customers, an optional restriction, advanced options, and a list of customer ids that can limit
 * the search. The constructor is private, so instances come from static factories. Each factory
 * starts from the same three filters and then sets a restriction type, display text and value for
 * one use. Restriction values are kept as strings, so dates and numbers are formatted here.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;
using Beldelin.PromotionalOffice.Library.SearchModels.Supplier;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
  [Serializable()]
public class CustomerSearchArgument : SearchBaseArgument
{
  /// <summary>
  /// Extra customer criteria. Only ContactPersonName gets a default, and the ids and other strings
  /// start as null.
  /// </summary>
  [Serializable()]
    public class CustomerAdvancedSearchOption
    {
    public CustomerAdvancedSearchOption()
    {
      this.ContactPersonName = string.Empty;
    }

    public string ContactPersonName { get; set; }

    public long? BranchId { get; set; }

    public long? AgentId { get; set; }

    public string SignIdList { get; set; }

    public SignSearchType SignIdListType { get; set; }
   
    public string SecondarySignIdList { get; set; }

    public SignSearchType SecondarySignIdListType { get; set; }
    
    public int? CountryId { get; set; }

    public string AddressSearchString { get; set; }
  }
  public bool ShowAllRows { get; set; }

  /// <summary>
  /// Both are created once and have no setter, so callers change their contents instead of
  /// replacing them.
  /// </summary>
  private readonly CustomerAdvancedSearchOption _advancedSearchOption = new CustomerAdvancedSearchOption();
  private readonly List<long> _customerIdLimitation = new List<long>(); 

  /// <summary>
  /// Private, so instances come only from the static factories, which set up the filter list.
  /// </summary>
  private CustomerSearchArgument()
  {
  }

  public CustomerAdvancedSearchOption AdvancedSearchOption
  {
    get { return _advancedSearchOption; }
  }

  public List<long> CustomerIdLimitation
  {
    get { return _customerIdLimitation; }
  }

  public static CustomerSearchArgument CreateNonRestricted()
  {
    return CreateNonRestricted(string.Empty);
  }

  /// <summary>
  /// Adds the filters in the order only-active, only-not-active, all, and selects only-active;
  /// CreateNonRestrictedDefaultAll relies on index 2 being all.
  /// </summary>
  public static CustomerSearchArgument CreateNonRestricted(string searchString)
  {
    var searchArgument = new CustomerSearchArgument();
    searchArgument.SearchString = searchString;
    searchArgument.FilterList.Add(new FilterOptionItem("CustomerFilterOption_OnlyActive"));
    searchArgument.FilterList.Add(new FilterOptionItem("CustomerFilterOption_OnlyNotActive"));
    searchArgument.FilterList.Add(new FilterOptionItem("CustomerFilterOption_All"));
    searchArgument.SelectedFilter = searchArgument.FilterList[0];
    return searchArgument;
  }

  public static CustomerSearchArgument CreateNonRestrictedDefaultAll(string searchString)
  {
    var searchArgument = CreateNonRestricted(searchString);
    searchArgument.SelectedFilter = searchArgument.FilterList[2];
    return searchArgument;
  }

  public static CustomerSearchArgument CreateForUseInTenderOrIndent()
  {
    return CreateForUseInTenderOrIndent(string.Empty);
  }

  /// <summary>
  /// Builds the same three filters with only-active selected, then sets a restriction whose type
  /// and display key are one shared string.
  /// </summary>
  public static CustomerSearchArgument CreateForUseInTenderOrIndent(string searchString)
  {
    var searchArgument = new CustomerSearchArgument();
    searchArgument.SearchString = searchString;
    searchArgument.FilterList.Add(new FilterOptionItem("CustomerFilterOption_OnlyActive"));
    searchArgument.FilterList.Add(new FilterOptionItem("CustomerFilterOption_OnlyNotActive"));
    searchArgument.FilterList.Add(new FilterOptionItem("CustomerFilterOption_All"));
    searchArgument.SelectedFilter = searchArgument.FilterList[0];
    searchArgument.Restriction.RestrictionType = "CustomerSearchForTenderOrIndent";
    searchArgument.Restriction.ShowTextTranslated = "CustomerSearchForTenderOrIndent";
    return searchArgument;
  }

  public static CustomerSearchArgument CreateChangeDateRestricted(DateTime startDate)
  {
    var searchArgument = CreateNonRestricted(string.Empty);
    searchArgument.Restriction.RestrictionType = "CustomerSearchWithChangeDateRestricted";
    searchArgument.Restriction.ShowTextTranslated = "CustomerSearchWithChangeDateRestricted";
    // The invariant culture makes the text independent of user settings: month/day/year followed
    // by the time.
    searchArgument.Restriction.RestrictionValue = startDate.ToString(CultureInfo.InvariantCulture);
    return searchArgument;
  }

  public static CustomerSearchArgument CreateDebitorNumberFiltered(long debitorNumber)
  {
    return CreateDebitorNumberFiltered(new[] { debitorNumber });
  }

  /// <summary>
  /// Joins the numbers with ", " into one string used as both display text and restriction value.
  /// For example, 1001 and 1002 give "1001, 1002", and an empty sequence gives an empty string.
  /// </summary>
  public static CustomerSearchArgument CreateDebitorNumberFiltered(IEnumerable<long> debitorNumbers)
  {
    var searchArgument = CreateNonRestricted(string.Empty);
    searchArgument.Restriction.RestrictionType = "CustomerSearchWithDebitorNumber";
    searchArgument.Restriction.ShowTextTranslated = "CustomerSearchWithDebitorNumber";
    var sb = new StringBuilder();
    foreach(var debitorNumber in debitorNumbers)
    {
      // An empty builder marks the first number, which gets no separator.
      if(sb.Length != 0)
      {
        sb.AppendFormat(", {0}", debitorNumber);  	
      }
      else
      {
        sb.Append(debitorNumber);
      }
    }
    searchArgument.Restriction.ShowTextNonTranslated = sb.ToString();
    searchArgument.Restriction.RestrictionValue = sb.ToString();
    return searchArgument;
  }

  /// <summary>
  /// Appends without clearing or checking for duplicates, so passing the same rows twice adds each
  /// id twice; ClearCustomerIdList empties the list.
  /// </summary>
  public void SetCustomerIdList(IEnumerable<CustomerSearchResultItem> selectedRows)
  {
      foreach (CustomerSearchResultItem resultItem in selectedRows)
      {
          CustomerIdLimitation.Add(resultItem.CustomerId);
      }
  }

  public void ClearCustomerIdList()
  {
      CustomerIdLimitation.Clear();
  }

    public static CustomerSearchArgument CreateCustomerIdRestricted(long customerId)
    {
        // Unlike the debitor factory, this sets no non-translated display text, and the id is
        // formatted with the current culture.
        var searchArgument = CreateNonRestricted(string.Empty);
        searchArgument.Restriction.RestrictionType = "CustomerIdRestricted";
        searchArgument.Restriction.ShowTextTranslated = "CustomerIdRestricted";
        searchArgument.Restriction.RestrictionValue = customerId.ToString();
        return searchArgument;
    }
}
}
