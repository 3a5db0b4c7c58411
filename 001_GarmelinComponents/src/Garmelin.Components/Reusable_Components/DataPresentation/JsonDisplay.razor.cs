/*
 * Renders a JSON string as HTML tables by building the render tree directly. The string is parsed
 * again on every render. A top-level object becomes a two-column table of property names and
 * values; array values nest a table with one row per element, and object values nest a single-row
 * table. A top-level array becomes one table: object elements come first, then primitive elements.
 * Other parsed results fall back to preformatted raw text, and nested objects inside cells are
 * flattened into HTML-encoded "name: value" lines.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Garmelin.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garmelin.Components;

public class JsonDisplay : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (JsonContent.IsNotNullOrEmpty())
        {
            // DeserializeObject without a target type yields a JObject, a JArray or a primitive
            // token, so the pattern checks below choose the layout; a bare JSON null matches
            // neither pattern and reaches the preformatted fallback.
            object data = JsonConvert.DeserializeObject(JsonContent);

            if (data is JObject jsonObject)
            {
                #region table

                // Sequence numbers identify a call site in this method, not an emitted element, so
                // loops repeat the same number for every row. When editing, keep each site's
                // number fixed and ascending in source order so the renderer's diff stays aligned.
                __builder.OpenElement(0, "table");
__builder.AddAttribute(1, "class", "display table table-striped table-bordered");
__builder.AddAttribute(2, "cellspacing", "0");
__builder.AddAttribute(3, "style", "background-color: white;");
__builder.OpenElement(4, "tbody");

                foreach (var property in jsonObject.Properties())
                {

                    __builder.OpenElement(5, "tr");

__builder.OpenElement(6, "td");
__builder.OpenElement(7, "b");
__builder.AddContent(8, property.Name);
__builder.CloseElement();
__builder.CloseElement();

__builder.AddMarkupContent(9, "\n                        ");

__builder.OpenElement(10, "td");

                    // Enumerating a JProperty yields its single value token, so this body runs
                    // once per property with item holding that property's value.
                    foreach (var item in property)
                    {
                        if (item.Type == JTokenType.Array)
                        {

                            #region table 1

                            __builder.OpenElement(11, "table");
__builder.AddAttribute(12, "class", "table table-bordered");

__builder.OpenElement(13, "thead");
__builder.OpenElement(14, "tr");

                            // Header cells come from the first array element's property names
                            // only; each later row emits its own properties in their own order,
                            // not matched to the headers by name.
                            var arrayItem = item.First;
                            if (arrayItem is not null)
                                foreach (JProperty column in arrayItem)
                                {

__builder.OpenElement(15, "th");
__builder.AddContent(16, column.Name);
__builder.CloseElement();

                                }

__builder.CloseElement();
__builder.CloseElement();

__builder.AddMarkupContent(17, "\n                                        ");

__builder.OpenElement(18, "tbody");

                            // The Array type check above guarantees this cast succeeds.
                            foreach (var row in item as JArray)
                            {
                                __builder.OpenElement(19, "tr");

                                foreach (JProperty cell in row)
                                {
                                    if (cell.HasValues)
                                        if (cell.Value.Type == JTokenType.Object)
                                        {
                                            // The nested object is flattened into one div per
                                            // property and inserted as raw markup, so names and
                                            // values are HTML-encoded here; for example {"a":1}
                                            // becomes a div holding a bold "a:" and a span " 1".
                                            var cellLines = ((JObject)cell.Value).Properties().Select(x => $"<div><b>{System.Net.WebUtility.HtmlEncode(x.Name)}:</b><span> {System.Net.WebUtility.HtmlEncode(x.Value.ToString())}</span></div>").ToList();

__builder.OpenElement(20, "td");
__builder.OpenElement(21, "div");
__builder.AddMarkupContent(22, string.Join("", cellLines));
__builder.CloseElement();
__builder.CloseElement();

                                        }
                                        else
                                        {

__builder.OpenElement(23, "td");
// AddContent writes the token's string form as encoded text, so a JSON string shows without its
// quotes.
__builder.AddContent(24, cell.Value);
__builder.CloseElement();

                                        }
                                }

__builder.CloseElement();

                            }

__builder.CloseElement();

__builder.CloseElement();

                            #endregion
                        }
                        else if (item.Type == JTokenType.Object)
                        {

                            #region table 2

                            // An object-valued property gets a header row of its property names
                            // and one data row beneath it.
                            JObject itemObject = item as JObject;
__builder.OpenElement(25, "table");
__builder.AddAttribute(26, "class", "table");
__builder.AddAttribute(27, "style", "background-color: white;");

__builder.OpenElement(28, "thead");
__builder.OpenElement(29, "tr");

                            foreach (var columnName in itemObject.Properties().Select(x => x.Name).ToList())
                            {

__builder.OpenElement(30, "th");
__builder.AddContent(31, columnName);
__builder.CloseElement();

                            }

__builder.CloseElement();
__builder.CloseElement();

__builder.AddMarkupContent(32, "\n                                        ");

__builder.OpenElement(33, "tbody");
__builder.OpenElement(34, "tr");

                            foreach (var cell in itemObject.Properties())
                            {
                                if (cell.Value.Type == JTokenType.Object)
                                {
                                    // Same flattening as in array cells, but here the colon sits
                                    // inside the span rather than after the bold name.
                                    var cellLines = ((JObject)cell.Value).Properties().Select(x => $"<div><b>{System.Net.WebUtility.HtmlEncode(x.Name)}</b> <span>: {System.Net.WebUtility.HtmlEncode(x.Value.ToString())}</span></div>").ToList();
                                    string datacolumn = string.Join("", cellLines);

__builder.OpenElement(35, "td");
__builder.OpenElement(36, "div");
__builder.AddMarkupContent(37, datacolumn);
__builder.CloseElement();
__builder.CloseElement();

                                }
                                else
                                {

__builder.OpenElement(38, "td");
__builder.AddContent(39, cell.Value);
__builder.CloseElement();

                                }
                            }

__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement();

                            #endregion
                        }
                        else
                        {
// Primitive property values are written as encoded text directly in the value cell.
__builder.AddContent(40, item);
                        }
                    }

__builder.CloseElement();
__builder.CloseElement();

                }

__builder.CloseElement();
__builder.CloseElement();
                #endregion
            }
            else if (data is JArray jsonArray)
            {

                #region list
                #region table
                // Elements are split by kind: objects become rows with columns, and plain values
                // become single-cell rows. Nested arrays at the top level match neither filter and
                // are not rendered.
                var jsonObjects = jsonArray.OfType<JObject>().ToList();
                var jsonValues = jsonArray.OfType<JValue>().ToList();
__builder.OpenElement(41, "table");
__builder.AddAttribute(42, "class", "table");
__builder.AddAttribute(43, "style", "background-color: white;");

__builder.OpenElement(44, "thead");
__builder.OpenElement(45, "tr");
                // Column names come from the first object only. For [1,2] there is no object, so a
                // single "Data" header heads two value rows; for [{"x":1},{"x":2}] the header is
                // x.
                var firstObject = jsonObjects.FirstOrDefault();
                if (firstObject is not null)
                    foreach (var columnName in firstObject.Properties().Select(x => x.Name).ToList())
                    {

__builder.OpenElement(46, "th");
__builder.AddContent(47, columnName);
__builder.CloseElement();

                    }
                else
                {
__builder.AddMarkupContent(48, "<th>Data</th>");
                }

__builder.CloseElement();
__builder.CloseElement();

__builder.AddMarkupContent(49, "\n            ");

__builder.OpenElement(50, "tbody");

                foreach (var row in jsonObjects)
                {
__builder.OpenElement(51, "tr");

                    foreach (var cell in row.Properties())
                    {
                        if (cell.Value.Type == JTokenType.Array)
                        {
// Array-valued cells inside a top-level array get fixed placeholder text instead of a nested
// table.
__builder.AddMarkupContent(52, "<td>UNSUPPORTED</td>");
                        }
                        else if (cell.Value.Type == JTokenType.Object)
                        {
                            var cellLines = ((JObject)cell.Value).Properties().Select(x => $"<div><b>{System.Net.WebUtility.HtmlEncode(x.Name)}</b> <span>: {System.Net.WebUtility.HtmlEncode(x.Value.ToString())}</span></div>").ToList();
                            string datacolumn = string.Join("", cellLines);

__builder.OpenElement(53, "td");
__builder.OpenElement(54, "div");
__builder.AddMarkupContent(55, datacolumn);
__builder.CloseElement();
__builder.CloseElement();

                        }
                        else
                        {

__builder.OpenElement(56, "td");
__builder.AddContent(57, cell.Value);
__builder.CloseElement();

                        }
                    }

__builder.CloseElement();

                }

                // Primitive rows are appended after all object rows whatever their original
                // position; for [1,{"a":2}] the row for a comes first, then the row for 1.
                foreach (var jsonValue in jsonValues)
                {

__builder.OpenElement(58, "tr");

__builder.OpenElement(59, "td");
__builder.AddContent(60, jsonValue.Value);
__builder.CloseElement();

__builder.CloseElement();

                }

__builder.CloseElement();

__builder.CloseElement();
                #endregion
                #endregion


            }
            else
            {

// Fallback for a parsed result that is neither an object nor an array: the original string is
// shown unparsed inside pre.
__builder.OpenElement(61, "pre");
__builder.AddContent(62, JsonContent);
__builder.CloseElement();

            }
        }
    }

    /// <summary>
    /// Supplied by the parent component; a new value is parsed again on the next render.
    /// </summary>
    [Parameter]
    public string JsonContent { get; set; }
}
