/*
 * Carries one contact person from an import: every source column as raw text, plus parsed forms of
 * the language, birthday and three mailing-sign fields, and a target id and type. The constructor
 * starts every text field as an empty string and every list as an empty list, so those are never
 * null on a new item.
 */
using System;
using System.Collections.Generic;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Import
{
    [Serializable]
    public class ContactPersonImportItem
    {
        public string Company { get; set; }
        public string Gender { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string Phone { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string Notice { get; set; }

        public string Language { get; set; }

        public string Salutation { get; set; }

        public string Initials { get; set; }

        public string AlternativSalutation { get; set; }

        public string AdditionalName { get; set; }

        public string Birthday { get; set; }

        public string MailingSigns { get; set; }

        public string SecondaryMailingSigns { get; set; }

        public string AdditionalMailingSigns { get; set; }

        /// <summary>
        /// Not set by the constructor, so TargetId starts at 0 and TargetType at the enum's default
        /// value.
        /// </summary>
        public long TargetId { get; set; }

        public PrimaryReferenceType TargetType { get; set; }

        public Language ParsedLanguage { get; set; }

        /// <summary>
        /// Nullable, so an item can carry no birthday at all; it starts null.
        /// </summary>
        public DateTime? ParsedBirthday { get; set; }

        /// <summary>
        /// The primary signs are held as MailingSign objects, while the secondary and additional
        /// signs are held as plain long values.
        /// </summary>
        public List<MailingSign> ParsedMailingSigns { get; set; }

        public List<long> ParsedSecondaryMailingSigns { get; set; }

        public List<long> ParsedAdditionalMailingSigns { get; set; }

        public ContactPersonImportItem()
        {
            Company = string.Empty;
            Gender = string.Empty;
            Firstname = string.Empty;
            Lastname = string.Empty;
            Phone = string.Empty;
            Mobile = string.Empty;
            Fax = string.Empty;
            Email = string.Empty;
            Notice = string.Empty;
            Language = string.Empty;
            Salutation = string.Empty;
            Initials = string.Empty;
            AlternativSalutation = string.Empty;
            AdditionalName = string.Empty;
            Birthday = string.Empty;
            MailingSigns = string.Empty;
            SecondaryMailingSigns = string.Empty;
            AdditionalMailingSigns = string.Empty;
            // The lists are created here, so code can add parsed values without a null check.
            ParsedMailingSigns = new List<MailingSign>();
            ParsedSecondaryMailingSigns = new List<long>();
            ParsedAdditionalMailingSigns = new List<long>();
        }
    }
}
