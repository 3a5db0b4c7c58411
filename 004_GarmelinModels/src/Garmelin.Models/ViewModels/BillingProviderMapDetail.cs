/*
 * Groups a billing provider's identity, web links, email and up to two typed phone numbers with
 * one service location and the providers there.
 */
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels;

/// <summary>
/// Billing Provider view model for use in the map interface in provider portal
/// </summary>
public class BillingProviderMapDetail
{
    public string Id { get; set; }
    public string BillingProviderName { get; set; }
    public string LocationName { get; set; }
    public string Npi { get; set; }
    public bool Active { get; set; }

    public string WebsiteUrl { get; set; }
    public string AppointmentUrl { get; set; }
    
    public string Email { get; set; }
    public string Phone1 { get; set; }
    /// <summary>
    /// Each phone number has its own type field, so set the two together.
    /// </summary>
    public PhoneType Phone1Type { get; set; }
    public string Phone2 { get; set; }
    public PhoneType Phone2Type { get; set; }

    public ServiceLocation ServiceLocation { get; set; }
    public List<ProviderMapDetail> Providers { get; set; }
}
