// Stands in for Telerik UI for Blazor (not served by NuGet): what TelerikUpload hands its event handlers.
namespace Telerik.Blazor.Components
{
    /// <summary>
    /// Only Name here; the library's UploadFileInfo also carries the file's id, size and extension.
    /// </summary>
    public class UploadFileInfo
    {
        public string Name { get; internal set; }
    }

    public class UploadHttpRequest
    {
        public string ResponseText { get; internal set; }
    }

    public class UploadSelectEventArgs
    {
        public List<UploadFileInfo> Files { get; internal set; }
    }

    public class UploadEventArgs
    {
        public bool IsCancelled { get; set; }
        public Dictionary<string, object> RequestData { get; } = new();
        public Dictionary<string, object> RequestHeaders { get; } = new();
    }

    public class UploadSuccessEventArgs
    {
        public UploadOperationType Operation { get; internal set; }
    }

    public class UploadErrorEventArgs
    {
        public UploadHttpRequest Request { get; internal set; }
    }

    public class UploadClearEventArgs { }
}
