/*
 * Routable page shown when a signed-in user has no matching user record. On initialization it
 * reads support contact details from the Support configuration section and the user's
 * preferred_username claim. It then composes one message, which the render method places inside a
 * card.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;

namespace Garmelin.Components;

[Route("/app-user-notauthorized")]
public class AppUserNotAuthorized : ComponentBase
{
    [Inject] IConfiguration Configuration { get; set; }
    [Inject] AuthenticationStateProvider AuthenticationStateProvider { get; set; }

    string userEmail;
    string supportName;
    string supportEmail;
    string supportPhone;

    string message;

    override protected async Task OnInitializedAsync()
    {
        supportName = Configuration["Support:SupportName"];
        supportEmail = Configuration["Support:SupportEmail"];
        supportPhone = Configuration["Support:SupportPhone"];
        // If the user is not authenticated, userEmail stays null and the message has an empty gap
        // where the address would be; missing configuration keys likewise interpolate as empty
        // text.
        var t = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        var u = t.User;
        if (u.Identity.IsAuthenticated)
        {
            userEmail = u.FindFirst(c => c.Type == "preferred_username")?.Value;
        }
        message = $"No active user record found for {userEmail}. Please contact {supportName} {supportEmail} {supportPhone}";
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "card");
        __builder.AddMarkupContent(2, "<div class=\"card-header\"><span>User not Authorized</span></div>\n    ");
        __builder.OpenElement(3, "div");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "card-body");
        __builder.OpenElement(6, "span");
        // message is null until OnInitializedAsync finishes, so any render during its await shows
        // an empty span.
        __builder.AddContent(7, message);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
