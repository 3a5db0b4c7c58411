/*
 * Checks the query strings that parameter classes and dictionaries produce for API calls. Each
 * object is turned into text with ToString or ToQueryString. Parse then reads that text back with
 * HttpUtility.ParseQueryString, so encoding, repeated keys and defaults are checked as a server
 * would decode them.
 */
using System.Collections.Specialized;
using System.Web;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Xunit;

namespace Garmelin.Tests.Models;

// The query strings the *Parameters classes and parameter dictionaries become: they are the API's URLs.
public class QueryStringTests
{
    /// <summary>
    /// ParseQueryString decodes the text, so the assertions compare plain values instead of
    /// percent-encoded ones.
    /// </summary>
    private static NameValueCollection Parse(object parameters) => HttpUtility.ParseQueryString(parameters.ToString());

    /// <summary>
    /// Every class here implements IPagedQueryParameters, and each is given page 3 with 25 per
    /// page.
    /// </summary>
    public static TheoryData<IPagedQueryParameters> Paged => new()
    {
        new MessageParameters { Take = 25, CurrentPage = 3 },
        new ProviderInvoiceParameters { Take = 25, CurrentPage = 3 },
        new ProviderParameters { Take = 25, CurrentPage = 3 },
        new ClaimParameters { Take = 25, CurrentPage = 3 },
        new BillingProviderPaymentParameters { Take = 25, CurrentPage = 3 },
    };

    [Theory, MemberData(nameof(Paged))]
    public void Paged_parameters_send_page_size_and_page(IPagedQueryParameters parameters)
    {
        var query = Parse(parameters);

        Assert.Equal(("25", "3"), (query["Take"], query["CurrentPage"]));
        // Skip is (CurrentPage - 1) × Take, here (3 - 1) × 25 = 50.
        Assert.Equal(50, parameters.Skip);
    }

    [Fact]
    public void Lists_repeat_their_key_once_per_value()
    {
        // A list becomes one key=value pair per item, so GetValues returns the items in their
        // original order.
        var messages = Parse(new MessageParameters { BillingProviderIds = new() { "bp-1", "bp-2" } });
        // Enum values are sent by name, not by number.
        var claims = Parse(new ClaimParameters { ClaimStatuses = new() { ClaimStatus.Paid, ClaimStatus.Voided } });

        Assert.Equal(new[] { "bp-1", "bp-2" }, messages.GetValues("BillingProviderIds"));
        Assert.Equal(new[] { "Paid", "Voided" }, claims.GetValues("ClaimStatuses"));
    }

    [Fact]
    public void Search_text_survives_the_url()
    {
        // Left unencoded, the ampersand would split the value and the hash would cut off the rest
        // of the query. Each class has to escape them so the text comes back whole.
        const string text = "Smith & Sons #2";

        Assert.Equal(text, Parse(new ProviderParameters { SearchString = text })["SearchString"]);
        Assert.Equal(text, Parse(new DocumentParameters { SearchString = text })["SearchString"]);
        Assert.Equal(text, Parse(new MessageParameters { SearchString = text })["SearchString"]);
        Assert.Equal(text, Parse(new ClaimBatchParameters { SearchString = text })["SearchString"]);
        Assert.Equal(text, Parse(new DiagnosisCodeParameters { SearchString = text })["SearchString"]);
    }

    [Fact]
    public void Filters_and_order_the_parameters_hold_are_sent()
    {
        Assert.Equal("Active", Parse(new MemberParameters { EnrollmentCareStatus = "Active" })["EnrollmentCareStatus"]);
        Assert.Equal("benefitplan-1", Parse(new MonthlyBalanceSearchParameters { BenefitPlanId = "benefitplan-1" })["BenefitPlanId"]);
        Assert.Equal("Name,asc", Parse(new ClaimBatchParameters { OrderBy = "Name,asc" })["OrderBy"]);
    }

    [Fact]
    public void Claims_are_ordered_newest_first_until_cleared_and_after()
    {
        var parameters = new ClaimParameters { OrderBy = "MemberName,asc" };
        Assert.Equal("MemberName,asc", Parse(parameters)["OrderBy"]);

        // Clear puts OrderBy back to the claims default instead of emptying it.
        parameters.Clear();

        Assert.Equal("FromDate,desc", Parse(parameters)["OrderBy"]);
        // A fresh ClaimParameters starts with that same default.
        Assert.Equal("FromDate,desc", new ClaimParameters().OrderBy);
    }

    [Fact]
    public void Property_query_strings_leave_out_empty_values()
    {
        var parameters = new BillingProviderPaymentParameters { BillingProviderId = "billingproviders/7", Take = 10 };

        // The expected text fixes the key order and encodes / as %2F. It omits unset properties
        // while still writing CurrentPage 1 and Skip 0.
        Assert.Equal("BillingProviderId=billingproviders%2F7&Take=10&CurrentPage=1&Skip=0", parameters.ToString());
    }

    [Fact]
    public void Dictionaries_become_encoded_pairs_without_nulls()
    {
        // The null skip entry is dropped, and the remaining pairs keep their insertion order.
        var parameters = new Dictionary<string, object> { { "memberId", "members/1" }, { "name", "O'Neil & Co" }, { "skip", null }, { "take", 5 } };

        // Values are form-encoded: / as %2F, ' as %27, & as %26 and spaces as +.
        Assert.Equal("memberId=members%2F1&name=O%27Neil+%26+Co&take=5", parameters.ToQueryString());
        // The string-valued dictionary overload encodes the same way.
        Assert.Equal("id=a%2Fb", new Dictionary<string, string> { { "id", "a/b" } }.ToQueryString());
    }
}
