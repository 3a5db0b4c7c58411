// Stands in for Telerik UI for Blazor (not served by NuGet): the shared enums the callers name
// (a first member that no caller names is the default the components need).
namespace Telerik.Blazor
{
    public enum ButtonGroupSelectionMode { Single }
    public enum ButtonType { Button, Submit }
    public enum CalendarView { Month, Year }
    public enum LoaderPosition { Start }
    public enum LoaderType { InfiniteSpinner }
    public enum PanelBarExpandMode { Single, Multiple }
    public enum StringFilterOperator { Contains }
    public enum TabPosition { Top, Left }
    public enum TooltipPosition { Top, Left }
    public enum TooltipShowEvent { Hover }
    public enum UploadOperationType { Upload }
}
