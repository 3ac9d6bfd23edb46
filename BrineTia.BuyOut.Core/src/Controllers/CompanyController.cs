/*
 * Reads companies, finds them from Estimating or Operations ids, and builds a mail recipient.
 * SafeRead can attach the company's addresses and contacts through the sibling controllers on the
 * same Database. GetEmailAddress reads an optional company and an optional contact, and takes the
 * contact's name and e-mail unless that e-mail is empty, when it uses the company's.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.Diagnostics;
using SendGrid.Helpers.Mail;
using System;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class CompanyController : ControllerBase<Company>
    {
        public CompanyController(Database db) : base(db) { }

        public Company Find(SourceTypeEnum sourceType, string sourceId)
        {
            switch (sourceType)
            {
                case SourceTypeEnum.Estimating: return Find(new Filter("EstimatingId", sourceId));
                case SourceTypeEnum.Operations: return Find(new Filter("OperationsId", sourceId));
            }
            return null;
        }

        public long? GetId(SourceTypeEnum sourceType, string sourceId)
        {
            // An empty source id returns null without running a query.
            if (sourceId == "") return null;
            switch (sourceType)
            {
                case SourceTypeEnum.Estimating: return GetId(new Filter("EstimatingId", sourceId));
                case SourceTypeEnum.Operations: return GetId(new Filter("OperationsId", sourceId));
            }
            return null;
        }

        public Company SafeRead(long companyId, bool includeChildren = true)
        {
            var model = base.SafeRead(companyId);
            // Children are only loaded when a row was found, and only if the caller asks for them.
            if (model != null && includeChildren)
            {
                // Addresses are ordered by AddressId and contacts by Name.
                model.Addresses = mDatabase.CompanyAddresses.Query(new Filter("CompanyId", companyId), "AddressId");
                model.Contacts = mDatabase.CompanyContacts.Query(new Filter("CompanyId", companyId), "Name");
            }
            return model;
        }

        public override Company SafeRead(object[] keys)
        {
            // Routes key-based reads through the overload above so they include children; keys[0]
            // must be a boxed long or the unboxing cast throws.
            return SafeRead((long)keys[0], true);
        }

        private Company zzReadCompany(long? companyId)
        {
            try
            {
                // A missing id yields null, so callers can pass only a company or only a contact.
                if (!companyId.HasValue) return null;
                return SafeRead(companyId.Value);
            }
            catch (Exception e)
            {
                throw e.LogException();
            }
        }

        private CompanyContact zzReadContact(long? contactId)
        {
            try
            {
                if (!contactId.HasValue) return null;
                return mDatabase.CompanyContacts.SafeRead(contactId);
            }
            catch (Exception e)
            {
                throw e.LogException();
            }
        }

        public EmailAddress GetEmailAddress(long? companyId, long? contactId)
        {
            try
            {
                Company company = zzReadCompany(companyId);
                CompanyContact contact = zzReadContact(contactId);

                string name = "";
                string email = "";

                if (contact != null)
                {
                    name = contact.Name;
                    email = contact.EmailAddress;
                }

                if (company != null)
                {
                    // A null or empty contact e-mail falls back to the company.
                    if (string.IsNullOrEmpty(email))
                    {
                        name = company.Name;
                        email = company.EmailAddress;
                    }
                }

                // The SendGrid constructor takes the address first and then the display name.
                return new EmailAddress(email, name);

            }
            catch (Exception e)
            {
                throw e.LogException();
            }
        }

    }
}
