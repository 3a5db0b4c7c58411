/*
 * Renders its ChildContent unchanged and starts the state service's InitAsync once a signed-in
 * user exists and security data is not yet loaded. The check runs first in OnInitializedAsync and
 * again whenever AuthenticationStateProvider reports a change. The hasRunInit flag keeps these two
 * paths from calling InitAsync more than once per component instance. Dispose removes the event
 * subscription made during initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Garmelin.Services;
using System.Security.Claims;

namespace Garmelin.Components
{
    public class InitialDataLoader : ComponentBase, IDisposable
    {
        [Inject] private AuthenticationStateProvider _authenticationStateProvider {get; set;}
        [Inject] private IStateService StateService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }

        /// <summary>
        /// Set before InitAsync is awaited, so an authentication change that arrives while
        /// InitAsync is still running sees true and does not start a second call.
        /// </summary>
        public bool hasRunInit;
        [Parameter] public RenderFragment ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddContent(0, ChildContent);
        }
        
        protected override async Task OnInitializedAsync()
        {
            Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnInitializedAsync -> {_navigationManager.Uri}");
            // Subscribing before the first await means an authentication change that happens while
            // the current state is being fetched is still handled.
            _authenticationStateProvider.AuthenticationStateChanged += OnAuthenticationStateChanged;
            var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
            var user = authState.User;

            Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnInitializedAsync -> IsUserAuthenticated: {user.Identity.IsAuthenticated}");
            Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnInitializedAsync -> IsStateInitialized: {StateService.SecurityIsLoaded()}");

            // OnInitializedAsync runs once per instance, so this path needs no hasRunInit check;
            // it only sets the flag for the event handler.
            if (user.Identity.IsAuthenticated && !StateService.SecurityIsLoaded())
                { 
                    hasRunInit = true;
				    Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnInitializedAsync -> StateService.InitAsync");                   
                    await StateService.InitAsync();
                }
        }

        /// <summary>
        /// Removes the handler so the provider no longer holds a reference to this component or
        /// calls into it after disposal.
        /// </summary>
        void IDisposable.Dispose()
        {
            _authenticationStateProvider.AuthenticationStateChanged -= OnAuthenticationStateChanged;
        }
        
        /// <summary>
        /// Declared async void because the event's delegate returns void; the provider does not
        /// await it, so the handler can finish after the event call has returned.
        /// </summary>
        private async void OnAuthenticationStateChanged(Task<AuthenticationState> task)
        {
            Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnAuthenticationStateChanged -> {_navigationManager.Uri}");
            var authState = await task;
            var user = authState.User;
            Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnAuthenticationStateChanged -> IsUserAuthenticated: {user.Identity.IsAuthenticated}");
            Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnAuthenticationStateChanged -> IsStateInitialized: {StateService.SecurityIsLoaded()}");

            if (user.Identity.IsAuthenticated && !StateService.SecurityIsLoaded())
                { 
                    // Skips InitAsync when initialization or an earlier change event has already
                    // started it.
                    if (!hasRunInit)
                    {
                        hasRunInit = true;
                        Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} CascadingAppStateProvider -> OnInitializedAsync -> InitUser");
                        await StateService.InitAsync();
                    }
                    else
                    {
                        Console.WriteLine($"{System.DateTime.Now.ToString("hh:mm:ss:fff")} InitialDataLoader -> OnInitializedAsync -> Init has already been triggered!");
                    }
                }
        }
    }
}
