namespace Garmelin.Master.Common.Interfaces;

/// <summary>A batch of records sent together to a trading partner.</summary>
public interface ISubmissionBatch { }
