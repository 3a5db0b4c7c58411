namespace Garmelin.Common;

// Thrown to send the browser to Url (e.g. "logout"); the error boundary does the redirect.
public class RedirectException : Exception
{
    public string Url { get; }

    public RedirectException(string url) : base($"Redirect to {url}") => Url = url;
}
