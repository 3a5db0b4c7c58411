/*
 * Defines a common outcome shape and three carriers: one without data that also records an update
 * time, one holding a reference-type payload, and one holding a payload of any type, value types
 * included. Every constructor defaults to success with ErrorType.Unknown, so a failure must pass
 * success: false explicitly.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public interface IResult
    {
        public bool Success { get; set; }
        public string? Id { get; set; }
        public string? Message { get; set; }
        public ErrorType ErrorType { get; set; }
    }

    public class Result: IResult
    {
        /// <summary>
        /// UpdatedUtc exists only on this non-generic type and is not part of IResult.
        /// </summary>
        public Result(
            string? id = null, 
            string? message = null,
            bool success = true, 
            ErrorType errorType = ErrorType.Unknown,
            DateTime? updatedUtc = null)
        {
            this.Success = success;
            this.Id = id;
            this.Message = message;
            this.ErrorType = errorType;
            this.UpdatedUtc = updatedUtc;
        }
        public bool Success { get; set; }
        public string? Id { get; set; }
        public DateTime? UpdatedUtc { get; set; }
        public string? Message { get; set; }
        public ErrorType ErrorType { get; set; }
    }

    /// <summary>
    /// The class constraint makes T? a nullable reference, so Data defaults to null.
    /// </summary>
    public class Result<T>: IResult
        where T: class
    {
        public Result(
            string? id = null, 
            string? message = null,
            T? data = null,
            bool success = true,
            ErrorType errorType = ErrorType.Unknown)
        {
            this.Success = success;
            this.Id = id;
            this.Message = message;
            this.Data = data;
            this.ErrorType = errorType;
        }

        public bool Success { get; set; }
        public string? Id { get; set; }
        public string? Message { get; set; }
        public T? Data { get; set; }
        public ErrorType ErrorType { get; set; }
    }

    /// <summary>
    /// Without a constraint, T? on a value type is just T, so default data for int is 0 and a
    /// missing payload cannot be told apart from a zero.
    /// </summary>
    public class ResultValue<T> : IResult
    {
        public ResultValue(
            string? id = null, 
            string? message = null,
            T? data = default,
            bool success = true,
            ErrorType errorType = ErrorType.Unknown)
        {
            this.Success = success;
            this.Id = id;
            this.Message = message;
            this.Data = data;
            this.ErrorType = errorType;
        }

        public bool Success { get; set; }
        public string? Id { get; set; }
        public string? Message { get; set; }
        public T? Data { get; set; }
        public ErrorType ErrorType { get; set; }
    }
}
