using System.ComponentModel.DataAnnotations.Schema;

namespace Garmelin.Models;

/// <summary>
/// Represents a trading partner.
/// </summary>
public class TradingPartner : BaseEntity
{
    /// <summary>
    /// Gets or sets the name of the trading partner.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the ftp host.
    /// </summary>
    public string SftpHost { get; set; }

    /// <summary>
    /// Gets or sets the ftp port.
    /// </summary>
    public string SftpPort { get; set; }

    /// <summary>
    /// Gets or sets the ftp username;
    /// </summary>
    public string SftpUsername { get; set; }

    /// <summary>
    /// Gets or sets the ftp password;
    /// </summary>
    public string SftpPassword { get; set; }

    /// <summary>
    /// Gets or sets the ftp outbound folder;
    /// </summary>
    public string SftpOutbound { get; set; }

    /// <summary>
    /// Gets or sets the ftp inbound folder.
    /// </summary>
    public string SftpInbound { get; set; }

    /// <summary>
    /// Gets or sets the activity status.
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets the list of submission configs.
    /// </summary>
    public List<SubmissionConfiguration> SubmissionConfigurations { get; set; }
}

/// <summary>
/// Settings for one submission configuration of a trading partner. SubmissionConfigurationInfo
/// copies only Name. It has its own SFTP host, port, username, password and outbound folder next to
/// the partner's, but no inbound folder. The port is a string, so nothing here checks that it is a
/// number. The communication number types are nullable, so an unset type differs from every enum
/// value. SubmittablePlanName is the text matched when claims are matched using plans.
/// </summary>
public class SubmissionConfiguration
{
    /// <summary>
    /// Gets or sets the name of the submission configuration.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the claim's submission type.
    /// </summary>
    public EdiSubmissionType SubmissionType { get; set; }

    /// <summary>
    /// Gets or sets the receiver name.
    /// </summary>
    public string ReceiverName { get; set; }

    /// <summary>
    /// Gets or sets the receiver identifier.
    /// </summary>
    public string ReceiverId { get; set; }

    /// <summary>
    /// Gets or sets the submitter name.
    /// </summary>
    public string SubmitterName { get; set; }

    /// <summary>
    /// Gets or sets the submitter identifier.
    /// </summary>
    public string SubmitterId { get; set; }

    /// <summary>
    /// Gets or sets the edi contact name.
    /// </summary>
    public string EdiContactName { get; set; }

    /// <summary>
    /// Gets or sets the communication number type.
    /// </summary>
    public CommunicationType? CommunicationNumberType1 { get; set; }

    /// <summary>
    /// Gets or sets the communication number.
    /// </summary>
    public string CommunicationNumber1 { get; set; }

    /// <summary>
    /// Gets or sets the communication number type.
    /// </summary>
    public CommunicationType? CommunicationNumberType2 { get; set; }

    /// <summary>
    /// Gets or sets the communication number.
    /// </summary>
    public string CommunicationNumber2 { get; set; }

    /// <summary>
    /// Gets or sets receiver's interchange sender id.
    /// </summary>
    public string InterchangeSenderId { get; set; }

    /// <summary>
    /// Gets or sets receiver's interchange receiver id.
    /// </summary>
    public string InterchangeReceiverId { get; set; }

    /// <summary>
    /// Gets or sets the payer name.
    /// </summary>
    public string PayerName { get; set; }

    /// <summary>
    /// Gets or sets the payer id.
    /// </summary>
    public string PayerId { get; set; }

    /// <summary>
    /// Gets or sets the other payer name.
    /// </summary>
    public string OtherPayerName { get; set; }

    /// <summary>
    /// Gets or sets the other payer id.
    /// </summary>
    public string OtherPayerId { get; set; }

    /// <summary>
    /// Gets or sets the 2000A claim transaction type code.
    /// </summary>
    public string TransactionTypeCode { get; set; }

    /// <summary>
    /// Gets or sets the default billing provider taxonomy.
    /// </summary>
    public string DefaultBillingProviderTaxonomy { get; set; }

    /// <summary>
    /// Gets or sets the default billing provider npi.
    /// </summary>
    public string DefaultBillingProviderNpi { get; set; }

    /// <summary>
    /// Gets or sets the default billing provider tax id.
    /// </summary>
    public string DefaultBillingProviderTaxId { get; set; }

    /// <summary>
    /// Gets or sets the default rendering provider name.
    /// </summary>
    public string DefaultRenderingProviderName { get; set; }

    /// <summary>
    /// Gets or sets the default rendering provider taxonomy.
    /// </summary>
    public string DefaultRenderingProviderTaxonomy { get; set; }

    /// <summary>
    /// Gets or sets the edi version.
    /// </summary>
    public string EdiVersion { get; set; }

    /// <summary>
    /// Gets or sets the claim filing and indicator code. MC => Medicaid.
    /// </summary>
    public string ClaimFilingIndicatorCode { get; set; }

    /// <summary>
    /// Gets or sets the payer address;
    /// </summary>
    public SimpleAddress PayerAddress { get; set; }

    /// <summary>
    /// Gets or sets the payer's secondary identifier
    /// </summary>
    public string PayerSecondaryIdentifier { get; set; }

    /// <summary>
    /// Gets or sets the string to match against when matching claims using plans.
    /// </summary>
    public string SubmittablePlanName { get; set; }

    /// <summary>
    /// Gets or sets the ftp host.
    /// </summary>
    public string SftpHost { get; set; }

    /// <summary>
    /// Gets or sets the ftp port.
    /// </summary>
    public string SftpPort { get; set; }

    /// <summary>
    /// Gets or sets the ftp username.
    /// </summary>
    public string SftpUsername { get; set; }

    /// <summary>
    /// Gets or sets the ftp password.
    /// </summary>
    public string SftpPassword { get; set; }

    /// <summary>
    /// Gets or sets the ftp outbound folder.
    /// </summary>
    public string SftpOutbound { get; set; }

    /// <summary>
    /// Gets or sets the activity status.
    /// </summary>
    public bool Active { get; set; }
}
