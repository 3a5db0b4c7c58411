/*
 * Holds a browser height and width as whole numbers.
 */
namespace Garmelin.Services;

public class BrowserDimension
{
    public int Height { get; set; }
    public int Width { get; set; }
}
