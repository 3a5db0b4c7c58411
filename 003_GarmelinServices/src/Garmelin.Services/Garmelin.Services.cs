/*
 * Declares two contracts for client-side app state. The first holds the signed-in user, browser
 * size, search parameters for each screen, member lists, the selected billing provider and system
 * settings. The second repeats those properties and adds change events, permission checks and
 * async operations for loading settings and for selecting, pinning or clearing members.
 */
using System.Security.Cryptography;
using System.Collections;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Json;
using System.Collections.Generic;
using System.Text.Json;
using Garmelin.Models;
using System.Security.Claims;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Blazored.SessionStorage;
using Microsoft.JSInterop;
using TG.Blazor.IndexedDB;
using Garmelin;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;

namespace Garmelin.Services
{
    /// <summary>
    /// A plain state holder with no events or methods; unlike the service interface, its Settings
    /// property can also be assigned.
    /// </summary>
    public interface IStateContainer
    {
	// Client app state
	AuthenticatedProviderUser CurrentUser { get; set; }
	    
	// Browser
        BrowserDimension BrowserDimension { get; set; }

	//// Global state data
        ClaimParameters ClaimParameters { get; set; }
	ClaimBatchParameters ClaimBatchParameters {get;set;}
	MemberParameters MemberParameters { get; set; }
	ProviderParameters ProviderParameters { get; set; }
	UserTaskParameters UserTaskParameters { get; set; }
	PaymentBatchParameters PaymentBatchParameters {get;set;}
	AssessmentParameters AssessmentParameters { get; set; }
	ServiceAuthorizationSearchParameters ServiceAuthorizationSearchParameters { get; set; }

	// Store selected member and recent member state
	Queue<SelectedMemberModel> RecentMembers { get; }
	/// <summary>
	/// These collection properties have only getters, so the collection objects can't be replaced,
	/// though their contents remain mutable.
	/// </summary>
	List<SelectedMemberModel> PinnedMembers { get; }
        SelectedMemberModel SelectedMember { get; }

	// UserTask - Selected member tab
        int SelectedMemberDetailTabIndex { get; set; }
	SelectedBillingProvider SelectedBillingProvider { get; }

	// System-wide provider settings
	SystemSettings Settings { get; set; }

    }
    public interface IStateService
    {
	// Browser
        BrowserDimension BrowserDimension { get; set; }

	//// Global state data
        ClaimParameters ClaimParameters { get; set; }
	ClaimBatchParameters ClaimBatchParameters {get;set;}
	MemberParameters MemberParameters { get; set; }
	ProviderParameters ProviderParameters { get; set; }
	UserTaskParameters UserTaskParameters { get; set; }
	PaymentBatchParameters PaymentBatchParameters {get;set;}
	AssessmentParameters AssessmentParameters { get; set; }
	ServiceAuthorizationSearchParameters ServiceAuthorizationSearchParameters { get; set; }

	// Store selected member and recent member state
	Queue<SelectedMemberModel> RecentMembers { get; }
	List<SelectedMemberModel> PinnedMembers { get; }
        SelectedMemberModel SelectedMember { get; }

	// UserTask - Selected member tab
        int SelectedMemberDetailTabIndex { get; set; }

	// Authenticated user
	AuthenticatedProviderUser CurrentUser { get; set; }

	SelectedBillingProvider SelectedBillingProvider { get; }

	// System-wide provider settings
	SystemSettings Settings { get; }


	// has update mechanism
	event Action OnChange;
	/// <summary>
	/// Synchronous and Task-returning change events sit side by side, so subscribers can use either
	/// form.
	/// </summary>
	event Func<Task> OnChangeAsync;
	bool SecurityIsLoaded();
	bool HasPermission(SecureArea area, AccessLevel accessLevel);
	/// <summary>
	/// Default interface method: a check without a level asks for Read access, unless the
	/// implementing class supplies its own version of this overload.
	/// </summary>
	bool HasPermission(SecureArea area) => HasPermission(area, AccessLevel.Read);
	bool HasReadOnly(SecureArea area);
	Task InitAsync();
	Task SelectMember(Member member);
	Task ClearSelectedMember();
	Task SelectBillingProvider(BillingProviderInfo billingProvider);
	/// <summary>
	/// Settings can be loaded from the server or from local storage, since this interface gives the
	/// Settings property no setter.
	/// </summary>
	Task LoadSettingsFromServer();
	Task LoadSettingsFromLocal();
	Task PinMember(Member member);
    }
}
