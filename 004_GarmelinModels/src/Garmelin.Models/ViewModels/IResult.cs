/*
 * Result contract pairing a Success flag with an Id, a Message and an ErrorType.
 */
namespace Garmelin.Models.ViewModels;

public interface IResult
{
    bool Success { get; set; }
    string Id { get; set; }
    string Message { get; set; }
    ErrorType ErrorType { get; set; }
}
