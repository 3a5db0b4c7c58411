/*
 * Defines three validation attributes: required while another property holds a value, not equal to
 * the type's default, and a collection with at least one item. Each uses its own message when
 * ErrorMessage is unset.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.DataAnnotations;

/// <summary>The property is required while another property of the object holds the given value (null matches null or empty).</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class RequiredIfAttribute : ValidationAttribute
{
    public RequiredIfAttribute(string otherProperty, object otherValue)
    {
        OtherProperty = otherProperty;
        OtherValue = otherValue;
    }

    public string OtherProperty { get; }
    public object OtherValue { get; }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // If OtherProperty names no public property, other is null, which matches only when
        // OtherValue is null.
        var other = validationContext.ObjectType.GetProperty(OtherProperty)?.GetValue(validationContext.ObjectInstance);
        // Fails only when the condition matches and the value is null or whitespace text.
        if (!Matches(other) || !IsEmpty(value)) return ValidationResult.Success;
        // Naming the member attaches the error to that field, so field-level messages show it.
        var members = validationContext.MemberName == null ? null : new[] { validationContext.MemberName };
        return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), members);
    }

    private bool Matches(object other) => OtherValue == null
        ? IsEmpty(other)
        : Equals(other, OtherValue) || string.Equals(other?.ToString(), OtherValue.ToString(), StringComparison.OrdinalIgnoreCase);

    private static bool IsEmpty(object value) => value == null || value is string s && string.IsNullOrWhiteSpace(s);

    public override string FormatErrorMessage(string name) =>
        ErrorMessage ?? $"The {name} field is required.";
}

/// <summary>The value must differ from its type's default (e.g. a date or Guid that was never set).</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class RequireNonDefaultAttribute : ValidationAttribute
{
    public override bool IsValid(object value) =>
        value != null && (!value.GetType().IsValueType || !value.Equals(Activator.CreateInstance(value.GetType())));

    public override string FormatErrorMessage(string name) => ErrorMessage ?? $"The {name} field is required.";
}

/// <summary>A list that must hold at least one item.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class CannotBeEmptyAttribute : ValidationAttribute
{
    /// <summary>
    /// Any non-collection or null fails. A string counts as a collection, so any non-empty string
    /// passes.
    /// </summary>
    public override bool IsValid(object value) => value is IEnumerable list && list.GetEnumerator().MoveNext();

    public override string FormatErrorMessage(string name) => ErrorMessage ?? $"{name} cannot be empty.";
}
