/*
 * Holds client-side state that can be rebuilt offline: system settings, search parameters and the
 * selected member and billing provider. InitAsync asks ApiService whether the server is reachable.
 * If it is, InitAsync fetches settings, assessment forms, active pharmacies and prescribers and
 * caches them in the client database. If not, it reads the settings cached under the key "unique".
 * Selections live in session storage: async methods write them and the synchronous properties read
 * them back. InitAsync, SelectMember, ClearSelectedMember and SelectBillingProvider raise OnChange
 * and OnChangeAsync afterwards so that subscribers can refresh.
 */
using System.Net.Http.Json;
using System.Web;
using Blazored.SessionStorage;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using TG.Blazor.IndexedDB;

namespace Garmelin.Services;

public class OfflineStateService : IStateService
{
    private readonly HttpClient httpClient;
    private readonly ISessionStorageService sessionStorage;
    private readonly ISyncSessionStorageService syncSessionStorage;
    private readonly ClientDbService clientDbService;
    private readonly ApiService apiService;
    /// <summary>
    /// Null until populated; SecurityIsLoaded and HasReadOnly treat a null set the same as an empty
    /// one.
    /// </summary>
    private HashSet<SecureAreaAccess> _currentSecureAreaAccessSet;

    public OfflineStateService(HttpClient httpClient,
                               ISessionStorageService sessionStorage,
                               ISyncSessionStorageService syncSessionStorage, 
                               ClientDbService clientDbService, ApiService apiService)
    {
        this.httpClient = httpClient;
        this.sessionStorage = sessionStorage;
        this.syncSessionStorage = syncSessionStorage;
        this.clientDbService = clientDbService;
        this.apiService = apiService;
    }

    public event Action OnChange;
    public event Func<Task> OnChangeAsync;

    /// <summary>
    /// Null until InitAsync or one of the load methods has run.
    /// </summary>
    public SystemSettings Settings { get; private set; }
    public BrowserDimension BrowserDimension { get; set; } = new ()
    {
        Height = 800,
        Width = 1000
    };
    
    public MemberParameters MemberParameters { get; set; } = new()
    {
        Active = true
    };
    public ProviderParameters ProviderParameters { get; set; } = new();
    /// <summary>
    /// Read from session storage on every access; when nothing is stored, a new empty model is
    /// returned instead of null.
    /// </summary>
    public SelectedMemberModel SelectedMember =>
                                    syncSessionStorage.GetItem<SelectedMemberModel>("SelectedMember") ??
                                    new SelectedMemberModel();
    /// <summary>
    /// Deserializes the JSON array that SelectMember stores as a list, so the queue keeps that
    /// list's order.
    /// </summary>
    public Queue<SelectedMemberModel> RecentMembers => 
        syncSessionStorage.GetItem<Queue<SelectedMemberModel>>("RecentMembers") ?? new Queue<SelectedMemberModel>();
    public List<SelectedMemberModel> PinnedMembers =>
        syncSessionStorage.GetItem<List<SelectedMemberModel>>("PinnedMembers") ?? new List<SelectedMemberModel>();
    public SelectedBillingProvider SelectedBillingProvider =>
        syncSessionStorage.GetItem<SelectedBillingProvider>("SelectedBillingProvider") ?? new SelectedBillingProvider();
    public AuthenticatedProviderUser CurrentUser { get; set; }
    
    public AssessmentParameters AssessmentParameters { get; set; }
    public ClaimParameters ClaimParameters { get; set; } = new();
    public ClaimBatchParameters ClaimBatchParameters { get; set; } = new();
    public UserTaskParameters UserTaskParameters { get; set; } = new();
    public PaymentBatchParameters PaymentBatchParameters { get; set; } = new();
    public ServiceAuthorizationSearchParameters ServiceAuthorizationSearchParameters { get; set; } = new();

    public int SelectedMemberDetailTabIndex { get; set; } = 0;
    
    
    /// <summary>
    /// Loads system settings from either the server or local DB, depending on whether the client is online.
    /// </summary>
    public async Task InitAsync()
    {
        // The result picks the settings source, so offline clients depend on an earlier online run
        // having cached them.
        var isConnected = await apiService.CheckConnection();

        if (isConnected) await LoadSettingsFromServer();
        else await LoadSettingsFromLocal();
        
        NotifyStateChanged();
    }

    /// <summary>
    /// Load settings from the local database
    /// </summary>
    public async Task LoadSettingsFromLocal()
    {
        // Uses the same fixed key that LoadSettingsFromServer writes with, so it reads back the
        // last cached settings.
        Settings = await clientDbService.Get<SystemSettings>("unique");
    }
    /// <summary>
    /// Load settings from the server and save them to local storage
    /// </summary>
    public async Task LoadSettingsFromServer()
    {
        // Get forms where assessmentsOnly = true
        var forms = await apiService.GetListAsync<Form>(new ()
        {
            { "assessmentsOnly", "true" }
        });

        // The relative path is resolved against the HttpClient's base address.
        var settings = await httpClient.GetFromJsonAsync<SystemSettings>("System/GetSettings");
        var pharmacies = await apiService.GetListAsync<Pharmacy>(null, "active");
        var prescribers = await apiService.GetListAsync<Prescriber>(null, "active");
        
        // Set before anything is cached, so the in-memory settings are current even if a later
        // write throws.
        Settings = settings;
        
        // The fixed key "unique" keeps the settings as one record that each online load replaces.
        await clientDbService.AddUpdate(settings, overwrite: true, lockOption: false,key: "unique");

        // Each item is written with its own awaited call, in sequence; forms, then pharmacies,
        // then prescribers.
        foreach (var form in forms)
        {
            await clientDbService.AddUpdate(form, overwrite: true, lockOption: false);
        }
        
        foreach (var item in pharmacies)
        {
            await clientDbService.AddUpdate(item, overwrite: true, lockOption: false);
        }
        
        foreach (var item in prescribers)
        {
            await clientDbService.AddUpdate(item, overwrite: true, lockOption: false);
        }
    }


    public async Task SelectMember(Member member)
    {
        // Get the list of RecentMembers
        var recents = await sessionStorage.GetItemAsync<List<SelectedMemberModel>>("RecentMembers");

        // A null result means no recents have been stored yet in this session.
        var recentMembers = recents ?? new List<SelectedMemberModel>();
        var selectedMember = new SelectedMemberModel(member);
        
        await sessionStorage.SetItemAsync("SelectedMember", selectedMember);
        // Appended with no duplicate check, so selecting the same member twice stores two entries.
        recentMembers.Add(selectedMember);
        await sessionStorage.SetItemAsync("RecentMembers", recentMembers);
        
        NotifyStateChanged();
    }
    
    public async Task ClearSelectedMember()
    {
        // Stores an empty model rather than removing the key, which matches the SelectedMember
        // fallback.
        await sessionStorage.SetItemAsync("SelectedMember", new SelectedMemberModel());
        NotifyStateChanged();
    }

    public async Task SelectBillingProvider(BillingProviderInfo billingProvider)
    {
        await sessionStorage.SetItemAsync("SelectedBillingProvider", new SelectedBillingProvider(billingProvider));
        NotifyStateChanged();
    }
    
    
    private void NotifyStateChanged()
    {
        // The null-conditional invoke means having no subscribers is not an error.
        OnChange?.Invoke();
        OnChangeAsync?.Invoke();
    }
    
    private const bool bypassSecurity = true;
    public bool SecurityIsLoaded()
    {
        // False when the set is null or empty.
        return _currentSecureAreaAccessSet?.Count > 0;
    }
    public bool HasPermission(SecureArea area, AccessLevel accessLevel)
    {
        return true;
    }
    
    public bool HasReadOnly(SecureArea area)
    {
        // When security has not been loaded, this reports false, meaning not read-only.
        if (_currentSecureAreaAccessSet?.Count > 0)
        {
            // True when no entry for the area has a level above Read, which includes an area with
            // no entries. For example, a single entry for the area at Read gives true, and any
            // entry above Read gives false.
            return !_currentSecureAreaAccessSet
                        .Where(a => a.SecureArea == area)
                        .Any(a => a.AccessLevel > AccessLevel.Read);
        }
        return false;
    }

    public async Task PinMember(Member member)
    {
    }

}
