using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Garmelin.Models;

namespace Garmelin.Components;

/// <summary>
/// A validated component class that is used when the validation of a model is required.
/// </summary>
/// <typeparam name="T">
/// The type of the model to validate. <br/>
/// The generic type T must be a BaseEntity so it can be uploaded to the API if it checks out.
/// </typeparam>
[SuppressMessage("Usage", "GarmeLin_RemotePropertyVerificationAttribute:Argument to RemotePropertyVerification is not valid")]
public class ValidatedPage<T>: MComponent where T: BaseEntity
{
    /// <summary>
    /// Checks if the given model is valid by evaluating its properties against the ValidationAttributes defined on them.
    /// </summary>
    /// <param name="model">The model to validate.</param>
    /// <returns>True if the model is valid, false otherwise.</returns>
    protected bool IsValid(T model)
    {
        // Uses the declared type T, so properties that only a subclass of the model adds are not
        // checked. With no validation attributes, the result is true.
        return typeof(T).GetProperties().SelectMany(p => p.GetCustomAttributes(true), (p, a) => new { p, a })
            .Where(pa => pa.a is ValidationAttribute)
            .All(pa => ((ValidationAttribute)pa.a).IsValid(pa.p.GetValue(model)));
    }
    /// <summary>
    /// Gets a list of validation messages for the specified model by evaluating its properties
    /// against the ValidationAttributes defined on them.
    /// </summary>
    /// <param name="model">The model to validate.</param>
    /// <returns>A list of validation messages, or an empty list if the model is valid.</returns>
    protected List<string> GetValidationMessages(T model)
    {
        // Only ErrorMessage is used; it is null when an attribute sets no message text, so the
        // list can contain nulls.
        return typeof(T).GetProperties().SelectMany(p => p.GetCustomAttributes(true), (p, a) => new { p, a })
            .Where(pa => pa.a is ValidationAttribute)
            .Where(pa => !((ValidationAttribute)pa.a).IsValid(pa.p.GetValue(model)))
            .Select(pa => ((ValidationAttribute)pa.a).ErrorMessage!).ToList();
    }
    /// <summary>
    /// Formats the validation messages for the specified model by concatenating
    /// them with a new line.
    /// </summary>
    /// <param name="model">The model to validate.</param>
    /// <returns>A formatted string of validation messages.</returns>
    protected string FormatValidationMessages(T model)
    {
        // Empty string when every attribute passes.
        return string.Join(Environment.NewLine, GetValidationMessages(model));
    }
    }
