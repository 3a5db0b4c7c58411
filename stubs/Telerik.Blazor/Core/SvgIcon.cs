// Stands in for Telerik UI for Blazor (not served by NuGet): the icons the callers name, each a simple text glyph.
namespace Telerik.SvgIcons
{
    /// <summary>
    /// Each icon is a kebab-case name and a single text character, not SVG markup. The constructor
    /// is private, so callers can use only these static instances.
    /// </summary>
    public class SvgIcon
    {
        internal string Name { get; }
        internal string Glyph { get; }
        SvgIcon(string name, string glyph) { Name = name; Glyph = glyph; }

        public static SvgIcon ArrowDown { get; } = new("arrow-down", "\u2193");
        public static SvgIcon ArrowLeft { get; } = new("arrow-left", "\u2190");
        public static SvgIcon ArrowRight { get; } = new("arrow-right", "\u2192");
        public static SvgIcon ArrowRotateCcw { get; } = new("arrow-rotate-ccw", "\u21BA");
        public static SvgIcon ArrowUp { get; } = new("arrow-up", "\u2191");
        public static SvgIcon ArrowsSwap { get; } = new("arrows-swap", "\u21C4");
        public static SvgIcon Calculator { get; } = new("calculator", "\u2211");
        public static SvgIcon Cancel { get; } = new("cancel", "\u2298");
        public static SvgIcon CancelOutline { get; } = new("cancel-outline", "\u2298");
        public static SvgIcon CaretAltLeft { get; } = new("caret-alt-left", "\u25C2");
        public static SvgIcon Check { get; } = new("check", "\u2713");
        public static SvgIcon CheckOutline { get; } = new("check-outline", "\u2714");
        public static SvgIcon ChevronDown { get; } = new("chevron-down", "\u02C5");
        public static SvgIcon ChevronRight { get; } = new("chevron-right", "\u203A");
        public static SvgIcon Clock { get; } = new("clock", "\u23F2");
        public static SvgIcon Copy { get; } = new("copy", "\u2398");
        public static SvgIcon Download { get; } = new("download", "\u2913");
        public static SvgIcon Envelop { get; } = new("envelop", "\u2709");
        public static SvgIcon ExclamationCircle { get; } = new("exclamation-circle", "!");
        public static SvgIcon FileTxt { get; } = new("file-txt", "\u2630");
        public static SvgIcon FolderUp { get; } = new("folder-up", "\u2912");
        public static SvgIcon HyperlinkOpenSm { get; } = new("hyperlink-open-sm", "\u2197");
        public static SvgIcon InfoCircle { get; } = new("info-circle", "\u2139");
        public static SvgIcon PauseSm { get; } = new("pause-sm", "\u2016");
        public static SvgIcon Pencil { get; } = new("pencil", "\u270E");
        public static SvgIcon Plus { get; } = new("plus", "+");
        public static SvgIcon Print { get; } = new("print", "\u2399");
        public static SvgIcon QuestionCircle { get; } = new("question-circle", "?");
        public static SvgIcon Save { get; } = new("save", "\u2611");
        public static SvgIcon Search { get; } = new("search", "\u2315");
        public static SvgIcon Signature { get; } = new("signature", "\u270D");
        public static SvgIcon Stop { get; } = new("stop", "\u25A0");
        public static SvgIcon TrackChanges { get; } = new("track-changes", "\u0394");
        public static SvgIcon TrackChangesAccept { get; } = new("track-changes-accept", "\u2713");
        public static SvgIcon TrackChangesReject { get; } = new("track-changes-reject", "\u2717");
        public static SvgIcon Trash { get; } = new("trash", "\u2672");
        public static SvgIcon WindowRestore { get; } = new("window-restore", "\u2750");
        public static SvgIcon X { get; } = new("x", "\u00D7");
    }
}

namespace Telerik.FontIcons
{
    // The callers import this namespace but use nothing from it.
    internal static class FontIconNamespace { }
}
