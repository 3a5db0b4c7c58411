/*
 * Makes DataAnnotations validation descend into a property's value. The value, or each non-null
 * element of a non-string collection, is checked against its own attributes, and their distinct
 * messages become one error on the property.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

/// <summary>Validates the object (or each object of a list) held by the property with its own annotations.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class ValidateComplexTypeAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value == null) return ValidationResult.Success;
        // Strings are enumerable as characters, so they are excluded and validated as one object.
        var items = value is IEnumerable list && value is not string ? list.Cast<object>() : new[] { value };
        var errors = new List<ValidationResult>();
        foreach (var item in items.Where(i => i != null))
            Validator.TryValidateObject(item, new ValidationContext(item), errors, true);
        if (errors.Count == 0) return ValidationResult.Success;
        var members = validationContext.MemberName == null ? null : new[] { validationContext.MemberName };
        return new ValidationResult(ErrorMessage ?? string.Join(" ", errors.Select(e => e.ErrorMessage).Distinct()), members);
    }
}
