/*
 * Declares an empty class that is marked as supported only on the browser platform.
 */
using System.Runtime.Versioning;
using Microsoft.JSInterop;

namespace Garmelin.Components;

[SupportedOSPlatform("browser")]
public class JavaScriptInterop
{
}
