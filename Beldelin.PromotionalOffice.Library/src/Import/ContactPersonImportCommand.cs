/*
 * Imports contact persons into customer contact lists. Execute wraps the items in a
 * ContactPersonImportList and runs the command on the data portal. DataPortal_Execute passes each
 * item to ImportContactPerson, which finds or creates a ContactPerson in the owning customer's
 * list and copies the import fields onto it. Each list is loaded once per target id and kept in
 * _contactPersonListCache. Every cached list is saved only after all items are processed, so
 * changes from several items for the same customer go out in one save.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Module.Translator;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Import
{
    [Serializable]
    public class ContactPersonImportCommand : CommandBase<ContactPersonImportCommand>
    {
        private ContactPersonImportList _contactPersonImportList;
        private ITranslatorModule _translator;
        private List<string> _resultMessages;
        /// <summary>
        /// Keyed by TargetId; holds one ContactPersonList per customer for the whole run.
        /// </summary>
        private Dictionary<long, ContactPersonList> _contactPersonListCache;

        private ContactPersonImportCommand(ContactPersonImportList contactPersonImportList)
        {
            _contactPersonImportList = contactPersonImportList;
        }

        protected override void DataPortal_Execute()
        {
            _translator = DefaultApplicationContext.Current.GetService<ITranslatorModule>();

            _resultMessages = new List<string>();
            _contactPersonListCache = new Dictionary<long, ContactPersonList>();

            foreach (ContactPersonImportItem contactPersonImportItem in _contactPersonImportList)
            {
                ImportContactPerson(contactPersonImportItem);
            }

            // Saving only after every item is handled lets a later item match a contact that an
            // earlier item added to the same list.
            foreach (ContactPersonList contactPersonList in _contactPersonListCache.Values)
            {
                contactPersonList.Save();
            }

            // Cleared so these objects are not serialized back with the command; _resultMessages
            // stays for Execute to return.
            _translator = null;
            _contactPersonImportList = null;
            _contactPersonListCache = null;
        }

        private void ImportContactPerson(ContactPersonImportItem contactPersonImportItem)
        {
            // The first use of a target id loads that customer's list; later items reuse it.
            if (!_contactPersonListCache.ContainsKey(contactPersonImportItem.TargetId))
            {
                _contactPersonListCache.Add(contactPersonImportItem.TargetId, ContactPersonList.GetByOwner(PrimaryReferenceType.Customer, contactPersonImportItem.TargetId));
            }

            ContactPersonList contactPersonList = _contactPersonListCache[contactPersonImportItem.TargetId];

            //vorhandene Kontakte werden zuerst auf Vor- und Nachname, ...
            ContactPerson contactPerson = null;
            // Matching order: an exact first and last name match, then the first contact with both
            // names empty, else a new contact. The name comparison is case-sensitive string
            // equality.
            foreach (ContactPerson existingContactPerson in contactPersonList)
            {
                if (existingContactPerson.FirstName == contactPersonImportItem.Firstname && existingContactPerson.LastName == contactPersonImportItem.Lastname)
                {
                    contactPerson = existingContactPerson;
                    break;
                }
            }

            //... dann auf leere Felder überprüft
            if (contactPerson == null)
            {
                foreach (ContactPerson existingContactPerson in contactPersonList)
                {
                    if (string.IsNullOrEmpty(existingContactPerson.FirstName) && string.IsNullOrEmpty(existingContactPerson.LastName))
                    {
                        contactPerson = existingContactPerson;
                        break;
                    }
                }
            }

            //... wenn nichts gefunden wird, ein neues Contact erstellt
            if (contactPerson == null)
            {
                contactPerson = contactPersonList.AddNew();
            }

            //einfache Felder
            contactPerson.FirstName = contactPersonImportItem.Firstname;
            contactPerson.LastName = contactPersonImportItem.Lastname;
            contactPerson.Language = contactPersonImportItem.ParsedLanguage;

            // Any value other than "male" in any casing, including an empty string, becomes
            // Female; Gender must not be null because ToLower is called on it.
            if (contactPersonImportItem.Gender.ToLower() == "male")
            {
                contactPerson.Gender = GenderType.Male;
            }
            else
            {
                contactPerson.Gender = GenderType.Female;
            }

            contactPerson.PhoneNumber = contactPersonImportItem.Phone;
            contactPerson.MobilePhone = contactPersonImportItem.Mobile;
            contactPerson.FaxNumber = contactPersonImportItem.Fax;
            contactPerson.EMailAddress = contactPersonImportItem.Email;

            contactPerson.Notice = contactPersonImportItem.Notice;
            contactPerson.Salutation = contactPersonImportItem.Salutation;
            contactPerson.Initials = contactPersonImportItem.Initials;
            contactPerson.AlternativeSalutation = contactPersonImportItem.AlternativSalutation;
            contactPerson.NameAffex = contactPersonImportItem.AdditionalName;
            contactPerson.BirthdayInternal = contactPersonImportItem.ParsedBirthday;

            //internal Signs
            foreach (MailingSign mailingSign in contactPersonImportItem.ParsedMailingSigns)
            {
                // A mailing sign is cloned and added only when the contact does not already hold
                // one with that MailingSignId, so importing it again does not add it a second
                // time.
                if (contactPerson.MailingSigns.GetItem(mailingSign.MailingSignId) == null)
                {
                    contactPerson.MailingSigns.Add(mailingSign.Clone());
                }
            }

            //normal Sign
            foreach (long signId in contactPersonImportItem.ParsedSecondaryMailingSigns)
            {
                contactPerson.ContactPersonAssignedSecondaryMailingSigns.AddId(signId);
            }

            //External Sign
            foreach (long signId in contactPersonImportItem.ParsedAdditionalMailingSigns)
            {
                contactPerson.ContactPersonAssignedAdditionalMailingSigns.AddId(signId);
            }
        }

        public static List<string> Execute(IEnumerable<ContactPersonImportItem> contactPersonImportList)
        {
            // The import items are wrapped into a ContactPersonImportList before the command
            // crosses the data portal.
            ContactPersonImportCommand command = DataPortal.Execute(new ContactPersonImportCommand(ContactPersonImportList.Create(contactPersonImportList)));
            return command._resultMessages;
        }
    }
}
