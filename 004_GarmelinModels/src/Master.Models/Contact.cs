/*
 * Models a person or organization contact with names, consent and status flags, three phones, two
 * addresses and role names. ContactExtensions build display strings from a contact and list only
 * the phones that have a number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Garmelin.Common.Extensions;
using Garmelin.Master.Models;

namespace Garmelin.Models
{
    public class Contact
    {
        /// <summary>
        /// Pre-creates the phones, addresses and role list so the extension methods and callers can
        /// read their members without null checks, and marks every new contact active.
        /// </summary>
        public Contact()
        {
            Phone1 = new Phone();
            Phone2 = new Phone();
            Phone3 = new Phone();
            Address = new SimpleAddress();
            MailingAddress = new SimpleAddress();
            Roles = new List<string>();
            Active = true;
        }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }

        public string Title { get; set; }

        public string Suffix { get; set; }

        public string Email { get; set; }

        public bool HipaaEmailConsent { get; set; }

        public string Npi { get; set; }

        public bool Active { get; set; }

        public bool InviteToServicePlan { get; set; }

        public bool HideFromBackupPlan { get; set; }

        public ContactRelationship Relationship { get; set; }

        public string Notes { get; set; }

        public Phone Phone1 { get; set; }

        public Phone Phone2 { get; set; }

        public Phone Phone3 { get; set; }

        public List<string> Roles { get; set; }

        public SimpleAddress Address { get; set; }

        public SimpleAddress MailingAddress { get; set; }

        //for providers
        public string ProfessionalService { get; set; }

        public int Sequence { get; set; }
    }

    public static class ContactExtensions
    {
        public static string FormatDisplay(this Contact contact)
        {
            return $"{contact.FirstName} {contact.LastName} ({contact.Relationship}) {contact.Address.SummaryOneLine()}";
        }

        /// <summary>
        /// An iterator, so the null check runs when enumeration starts, not at the call. It yields
        /// Phone1, Phone2 and Phone3 in that order, skipping any that is null or has an empty
        /// Number.
        /// </summary>
        public static IEnumerable<Phone> Phones(this Contact contact)
        {
            if (contact == null)
            {
                yield break;
            }

            if (!string.IsNullOrEmpty(contact.Phone1?.Number))
            {
                yield return contact.Phone1;
            }

            if (!string.IsNullOrEmpty(contact.Phone2?.Number))
            {
                yield return contact.Phone2;
            }

            if (!string.IsNullOrEmpty(contact.Phone3?.Number))
            {
                yield return contact.Phone3;
            }
        }

        public static string FullName(this Contact contact)
        {
            if (contact == null)
            {
                return "";
            }

            // Example: first 'F', no middle name and last 'L' give 'F L'; null first and last
            // names give ' ', which Trim turns into ''.
            var name = string.IsNullOrEmpty(contact.MiddleName) ? contact.FirstName + " " + contact.LastName :
                $"{contact.FirstName} {contact.MiddleName} {contact.LastName}";

            name = name.Trim();

            // Falls back to CompanyName only when the personal name is blank, and CompanyName may
            // itself be null.
            if (name == "")
            {
                name = contact.CompanyName;
            }

            return name;
        }

        public static string ProvidedServiceDisplay(this Contact contact, bool includePhone = false)
        {
            if (contact == null)
            {
                return "";
            }

            // Ignores the middle name, unlike FullName. For example, company 'Home Care' with
            // service 'Nursing' gives 'Home Care - Nursing', and a null service leaves a trailing
            // ' - '.
            var display = (contact.CompanyName.IsNotNullOrEmpty() ? contact.CompanyName : contact.FirstName + " " + contact.LastName) +
                          " - " + contact.ProfessionalService;

            if (includePhone)
            {
                // Uses Phone1 only, without the empty-number filter that Phones applies.
                display += " - " + contact.Phone1.Format(true, true);
            }

            return display;
        }
    }
}
