namespace Garmelin.Models.Search;

/// <summary>The direction word of an OrderBy parameter ("Field,desc").</summary>
public enum SortDirection { asc, desc }
