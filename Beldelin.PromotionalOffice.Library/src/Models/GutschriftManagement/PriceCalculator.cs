/*
 * Computes credit note totals and decides for each position whether sales tax applies.
 * CalculatePrice walks every position, first pricing its betterment items and then the position
 * itself, which adds those betterment prices. The position prices are summed into the net total,
 * the tax values of the credit note are added to give the gross total, and the uncleared amount is
 * set for new or cancelling notes. UpdateSaleTaxIsActiv sets each position's tax flag from its
 * tax-free mark or from HadToCalculateSaleTax, which compares delivery and storage countries and
 * the customer's tax number.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.Lists;

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    public static class PriceCalculator
    {
        /// <summary>
        /// Calculate the whole price and price sale tax
        /// </summary>
        public static void CalculatePrice(CreditNote creditNote)
        {
            // With no positions it returns at once, leaving the previous totals and uncleared
            // amount untouched rather than zeroing them.
            if (creditNote.CreditNotePositions.Count == 0)
                return;

            decimal sumPrice = 0;
            foreach (var creditNotePosition in creditNote.CreditNotePositions)
            {
                // Betterments must be priced before their position, because the position's price
                // adds up their SellingPrice values.
                foreach (var creditNoteBettermentItem in creditNotePosition.CreditNoteBetterments)
                    CalculatePrice(creditNoteBettermentItem);
                
                CalculatePrice(creditNotePosition);
                // Sums unrounded position prices; the net total is rounded once after the loop, to
                // 2 places with midpoints away from zero.
                sumPrice += creditNotePosition.SellingPrice;
            }

            // price without tax
            creditNote.SellingPriceWithoutTax = Math.Round(sumPrice, 2, MidpointRounding.AwayFromZero);

            // take the sale tax list
            var saleTaxvalueList = creditNote.GetSaleSaleTaxValueList();

            decimal totalSaleTax = 0;

            // Gesamt MwSt berechnen
            foreach (SaleTaxValue saleTaxValue in saleTaxvalueList)
            {
                totalSaleTax += saleTaxValue.Value;
            }
            // Tax is rounded once after summing all entries, not per entry: 1.004 + 1.004 gives
            // 2.008, then 2.01.
            totalSaleTax = Math.Round(totalSaleTax, 2, MidpointRounding.AwayFromZero);
            
            // Endpreis = Netto + Ges. MwSt
            creditNote.SellingPriceWithTax = creditNote.SellingPriceWithoutTax + totalSaleTax;

            // A cancelling note gets no open amount, and the return skips the IsNew branch.
            if (creditNote.IsStorno)
            {
                creditNote.UnclearedAmount = 0;
                return;
            }
            // Only a new note takes the gross total as its open amount; a stored note keeps its
            // uncleared amount even when the totals change.
            if (creditNote.IsNew)
                creditNote.UnclearedAmount = creditNote.SellingPriceWithTax;
        }

        /// <summary>
        /// A betterment's price is the position total plus the setup cost, minus either a
        /// percentage or a fixed amount.
        /// </summary>
        private static void CalculatePrice(CreditNoteBettermentItem creditNoteBettermentItem)
        {
            var sumPrice = creditNoteBettermentItem.SellingPricePositionTotal + creditNoteBettermentItem.SetupCostVK;

            // True means the discount value is a percent: 200 plus 20 setup is 220, and 10 percent
            // gives 220 - 22 = 198. False subtracts 10 instead, giving 210.
            if (creditNoteBettermentItem.SellingPriceDiscountType)
                sumPrice -= (sumPrice*creditNoteBettermentItem.SellingPriceDiscountValue/100);
            else
                sumPrice -= creditNoteBettermentItem.SellingPriceDiscountValue;

            creditNoteBettermentItem.SellingPrice = sumPrice;
        }

        private static void CalculatePrice(CreditNotePositionItem creditNotePosition)
        {
            // The discount applies to the position's own total only, and betterment prices are
            // added afterwards undiscounted: 100 with 5 percent gives 95, plus a betterment of 198
            // gives 293.
            var sumPrice = creditNotePosition.SellingPricePositionTotal;

            if (creditNotePosition.SellingPriceDiscountType)
                sumPrice -= (sumPrice*creditNotePosition.SellingPriceDiscountValue/100);
            else
                sumPrice -= creditNotePosition.SellingPriceDiscountValue;

            foreach (var creditNoteBettermentItem in creditNotePosition.CreditNoteBetterments)
                sumPrice += creditNoteBettermentItem.SellingPrice;

            creditNotePosition.SellingPrice = sumPrice;
        }

        /// <summary>
        /// update sale tax is activ property
        /// </summary>
        /// <param name="creditNote"></param>
        /// <param name="storageLocationCountryId"></param>
        public static void UpdateSaleTaxIsActiv(CreditNote creditNote, int storageLocationCountryId)
        {
            foreach (var creditNotePosition in creditNote.CreditNotePositions)
            {
                // A tax-free position is never taxed, whatever the countries.
                if (creditNotePosition.SaleTaxFree)
                {
                    creditNotePosition.SaleTaxIsActive = false;
                }
                else
                {
                    // Uses the customer's tax number from the credit note's post address and each
                    // position's own delivery country, so positions of one note can differ.
                    creditNotePosition.SaleTaxIsActive = HadToCalculateSaleTax(
                        creditNote.Address.PostAddress.SalesTax,
                        creditNotePosition.DeliveryCountryId,
                        storageLocationCountryId);
                }
            }
        }

        /// <summary>
        /// Check if sale tax has to be calculated
        /// </summary>
        /// <param name="invoiceSalesTaxNumber">sale tax number from customer</param>
        /// <param name="toCountryId">delivery country id</param>
        /// <param name="fromCountryId">storage location country</param>
        public static bool HadToCalculateSaleTax(string invoiceSalesTaxNumber, int toCountryId, int fromCountryId)
        {
            // same country
            if (toCountryId == fromCountryId)
                return true;

            // is in EU-Area
            if (CountryList.CalculateMwst(toCountryId, fromCountryId))
            {
                // first check if there is a sale tax number from the customer
                if (string.IsNullOrEmpty(invoiceSalesTaxNumber))
                    return true;

                // take the country code of the from country
                var code = CountryCodeList.GetList(CountryCodeList.CountryCodeListTypeEnum.IsoCode31662).GetCode(fromCountryId);

                // compare the sale tax number with the code
                if (invoiceSalesTaxNumber.ToLower().StartsWith(code.ToLower()))
                {
                    // Within a country pair accepted by CountryList.CalculateMwst, tax is charged
                    // when the tax number is missing or when its prefix matches the storage
                    // country's code, compared in lower case.
                    return true;
                }
            }
            // Reached for different countries outside that check, or when a tax number has another
            // country's prefix: no tax.
            return false;
        }
    }
}
