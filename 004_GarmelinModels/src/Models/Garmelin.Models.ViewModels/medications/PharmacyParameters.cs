/*
 * Paging and sorting inputs for a pharmacy lookup, plus the row model that lookup returns. The
 * parameters object turns a page number and page size into a row offset through Skip, and turns
 * its values back into a query string through ToString. The pharmacy model builds its autosuggest
 * label from its own name, address and phone, each time the label is read.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models.Parameters;
using System.Text;

namespace Garmelin.Models.ViewModels
{
    public class PharmacyParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public int CurrentPage { get; set; } = 1;
        public string SearchString { get; set; }
        public bool ActiveOnly { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; }
        /// <summary>
        /// Rows to skip before the requested page, e.g. CurrentPage 3 with Take 20 gives (3-1)*20 =
        /// 40; CurrentPage defaults to 1 so a fresh object starts at offset 0.
        /// </summary>
        public int Skip { get { return (CurrentPage - 1) * Take; } }

        public override string ToString()
        {
            // Carries Take, CurrentPage, OrderBy and SearchString; Skip is left out because it is
            // rebuilt from the two paging values.
            return $"Take={Take}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&SearchString={SearchString}";
        }
    }

    public class MedicationPharmacyModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public SimpleAddress Address { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// Produces e.g. "Name (Address1, City) [phone]"; the address segment is guarded by
        /// Address1 being non-null and the phone segment by Phone being non-empty, and a null Name
        /// starts the StringBuilder empty.
        /// </summary>
        public string NameStreetCityPhone
        {
            get
            {
                // this is for autosuggest
                return new StringBuilder(Name)
                    .AppendIf(Address?.Address1 != null, $" ({Address?.Address1}, {Address?.City})")
                    .AppendIf(Phone.IsNotNullOrEmpty(), " [" + Phone.FormatAsPhone() + "]")
                    .ToString();
            }
        }
    }
}
