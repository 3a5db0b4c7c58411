namespace Garmelin.Models;

/// <summary>
/// Represents summary info of a trading partner in Garmelin.
/// </summary>
public class TradingPartnerInfo
{
    /// <summary>
    /// Explicitly converts a <see cref="TradingPartner"/> into a <see cref="TradingPartnerInfo"/>.
    /// </summary>
    /// <param name="tradingPartner">The trading partner to convert</param>
    public static explicit operator TradingPartnerInfo(TradingPartner tradingPartner)
    {
        // The partner must not be null. Only id and name are copied, so SFTP settings and
        // submission configurations stay out of the info object.
        return new TradingPartnerInfo
        {
            Id = tradingPartner.Id,
            Name = tradingPartner.Name
        };
    }

    /// <summary>
    /// Gets or sets the id of the trading partner.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the trading partner.
    /// </summary>
    public string Name { get; set; }
}
