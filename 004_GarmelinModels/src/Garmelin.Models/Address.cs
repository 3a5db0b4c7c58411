/*
 * Holds a postal address in two forms: Address, a validated model with a type, coordinates and an
 * effective date, and SimpleAddress, a plain set of address fields. Explicit casts convert between
 * the two and return null for a null source. Converting an Address to a SimpleAddress keeps Lat
 * and Lng but drops Type, Country and the effective-date fields. Converting back copies neither
 * the coordinates nor Country, so a round trip loses them.
 */
using Garmelin.Common.Extensions;
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class Address : IHasEffectiveDate
    {
        public enum AddressType
        {
            Home = 1,
            Mailing = 2
        }

        /// <summary>
        /// Nullable so that a missing type reads as null and fails the Required check, instead of
        /// defaulting to enum value 0, which names no member.
        /// </summary>
        [Required]
        public AddressType? Type { get; set; }
        [Required]
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        [Required]
        public string City { get; set; }
        [Required]
        public string State { get; set; }
        [Required]
        public string Zip { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        public string Lat { get; set; }
        public string Lng { get; set; }
        public DateTime EffectiveDate { get; set; }
        public EffectiveDateStatusType EffectiveDateStatus { get; set; }

        /// <summary>
        /// Fields are joined by single spaces, and a null field renders as empty text, so a missing
        /// Address2 leaves two spaces in a row.
        /// </summary>
        public string SummaryDisplay =>
            $"{this.Address1} {this.Address2} {this.City} {this.State} {this.Zip.FormatAsZip()}";

        public static explicit operator Address(SimpleAddress simpleAddress) =>
            simpleAddress == null ? null : new Address
            {
                Address1 = simpleAddress.Address1,
                Address2 = simpleAddress.Address2,
                City = simpleAddress.City,
                State = simpleAddress.State,
                Zip = simpleAddress.Zip,
                County = simpleAddress.County
            };
    }

    public class SimpleAddress
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string County { get; set; }
        public string Lat { get; set; }
        public string Lng { get; set; }

        public static explicit operator SimpleAddress(Address address) =>
            address == null ? null : new SimpleAddress
            {
                Address1 = address.Address1,
                Address2 = address.Address2,
                City = address.City,
                State = address.State,
                Zip = address.Zip,
                County = address.County,
                Lat = address.Lat,
                Lng = address.Lng
            };
    }
}
