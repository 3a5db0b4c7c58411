namespace Garmelin.Models;

/// <summary>
/// Represents a submission configuration item.
/// </summary>
public class SubmissionConfigurationInfo
{
    /// <summary>
    /// Initializes a new instance of <see cref="SubmissionConfigurationInfo"/>.
    /// </summary>
    public SubmissionConfigurationInfo()
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="SubmissionConfigurationInfo"/>.
    /// </summary>
    public SubmissionConfigurationInfo(TradingPartner tradingPartner, SubmissionConfiguration submissionConfiguration)
    {
        // Neither argument is null-checked, so both must be supplied. Only the configuration's
        // name and the partner's id and name are copied.
        Name = submissionConfiguration.Name;
        TradingPartnerId = tradingPartner.Id;
        TradingPartnerName = tradingPartner.Name;
    }

    /// <summary>
    /// Gets or sets the name of the submission configuration.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the id of the trading partner.
    /// </summary>
    public string TradingPartnerId { get; set; }

    /// <summary>
    /// Gets or sets the name of the trading partner.
    /// </summary>
    public string TradingPartnerName { get; set; }
}
