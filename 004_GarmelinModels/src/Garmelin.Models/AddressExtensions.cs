/*
 * Extension helpers that test whether a SimpleAddress is filled in, format an Address or
 * SimpleAddress as one or two display lines, and pick the address of a given type in force at a
 * date. Every formatter returns an empty string for a null address.
 */
using Garmelin.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Models
{
    public static class AddressExtensions
    {
        /// <summary>
        /// Only Address1, City, State and Zip are required. With require9DigitZip the zip must be
        /// exactly nine characters long, so "123456789" passes while "12345" and "12345-6789" do
        /// not.
        /// </summary>
        public static bool IsComplete(this SimpleAddress address, bool require9DigitZip = false)
        {
            if (address == null) return false;

            return
                address.Address1.IsNotNullOrEmpty() &&
                address.City.IsNotNullOrEmpty() &&
                address.State.IsNotNullOrEmpty() &&
                address.Zip.IsNotNullOrEmpty() &&
                (!require9DigitZip || (address.Zip.Length == 9));
        }

        public static string SummaryOneLine(this SimpleAddress address)
        {
            if (address == null) { return ""; }

            // When both City and State are empty the short form is used, which leaves out the
            // comma and the zip.
            var showCityStateZip = address.State.IsNotNullOrEmpty() || address.City.IsNotNullOrEmpty();

            return !showCityStateZip ?
                $"{address.Address1} {address.Address2} {address.City}" :
                $"{address.Address1} {address.Address2} {address.City}, {address.State} {address.Zip.FormatAsZip()}";
        }

        public static string SummaryLineOne(this SimpleAddress address) =>
            address == null ? "" : address.Address1 + " " + address.Address2;

        public static string SummaryLineTwo(this SimpleAddress address) =>
            address == null ? "" : $"{address.City}, {address.State} {address.Zip.FormatAsZip()}";

        public static string SummaryOneLine(this Address address) =>
            address == null ? "" : $"{address.Address1} {address.Address2} {address.City}, {address.State} {address.Zip.FormatAsZip()}";

        public static string SummaryLineOne(this Address address) =>
            address == null ? "" : address.Address1 + " " + address.Address2;

        public static string SummaryLineTwo(this Address address) =>
            address == null ? "" : $"{address.City}, {address.State} {address.Zip.FormatAsZip()}";

        /// <summary>
        /// Filters by type, keeps addresses effective on or before asOf (inclusive), then takes the
        /// latest EffectiveDate. A lifted comparison against a null asOf would be false, which is
        /// why the date filter is tied to asOf.HasValue. The sort is stable, so among equal dates
        /// the first in input order wins, and no match gives null.
        /// </summary>
        public static Address GetCurrent(this IEnumerable<Address> addresses, Address.AddressType type, DateTime? asOf = null) =>
            addresses
                .Where(a => a.Type == type)
                .WhereIf(asOf.HasValue, a => a.EffectiveDate <= asOf)
                .OrderByDescending(a => a.EffectiveDate)
                .FirstOrDefault();
    }
}
