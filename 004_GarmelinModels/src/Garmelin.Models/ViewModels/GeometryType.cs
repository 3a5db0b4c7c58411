/*
 * Geometry kinds with a single member, Point, at the default value 0.
 */
namespace Garmelin.Models.ViewModels;

public enum GeometryType
{
    Point = 0,
}
