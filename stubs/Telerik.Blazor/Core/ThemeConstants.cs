// Stands in for Telerik UI for Blazor (not served by NuGet).
namespace Telerik.Blazor
{
    public static class ThemeConstants
    {
        public static class Grid { public static class Size { public const string Small = "sm"; } }
        public static class Loader { public static class Size { public const string Large = "lg"; } }
    }
}
