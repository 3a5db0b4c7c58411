namespace Garmelin.Services;

// Keeps the app's notifications for the layout to show; OnChange tells it a message came.
public class NotificationService
{
    public List<NotificationMessage> Messages { get; } = new();
    public event Action OnChange;

    public void Success(string text) => Show(text, "success");
    public void Error(string text) => Show(text, "error");

    public void Show(string text, string themeColor)
    {
        Messages.Add(new NotificationMessage(text, themeColor));
        OnChange?.Invoke();
    }
}

public record NotificationMessage(string Text, string ThemeColor);
