/*
 * Errors found outside the data annotations go into a ValidationMessageStore on the cascading
 * EditContext, so the form's validation messages show them. A new validation request clears them
 * all, and an edit to a field clears only that field's errors.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Garmelin.Components;

/// <summary>Shows errors found by the form's own checks (TaskEditDialog): field name → messages, in the EditForm's validation.</summary>
public class CustomValidator : ComponentBase
{
    private ValidationMessageStore messageStore;

    [CascadingParameter] private EditContext CurrentEditContext { get; set; }

    protected override void OnInitialized()
    {
        // The component must sit inside an EditForm so that the EditContext cascades in before the
        // store is built.
        messageStore = new ValidationMessageStore(CurrentEditContext);
        CurrentEditContext.OnValidationRequested += (s, e) => messageStore.Clear();
        CurrentEditContext.OnFieldChanged += (s, e) => messageStore.Clear(e.FieldIdentifier);
    }

    public void DisplayErrors(Dictionary<string, List<string>> errors)
    {
        foreach (var error in errors)
            messageStore.Add(CurrentEditContext.Field(error.Key), error.Value);
        // Without this notification the form's message components would not render the newly added
        // errors.
        CurrentEditContext.NotifyValidationStateChanged();
    }

    public void ClearErrors()
    {
        messageStore.Clear();
        CurrentEditContext.NotifyValidationStateChanged();
    }
}
