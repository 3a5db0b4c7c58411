/*
 * Drives a dialog that creates or edits a note for a member. On initialization it either builds a
 * new note for DefaultMember or loads an existing one by id, decides whether the user may edit it,
 * and loads the member's tasks, open care plan items, service authorizations and any encounter
 * submission. Sign, void and plain save all pass through Validate and then SaveNote, which puts
 * the note to the API, adding "amend" after AmendNote, and then invokes the saved callback or
 * shows an alert. A services window builds a pick list from authorizations and coordinated
 * services not yet on the note, and SaveService appends the chosen one to Note.UtilizedServices.
 * The fields serviceAuthorizations and coordinatedServices are shared between these paths and
 * reused once filled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Garmelin.Models;
using Garmelin.Services;
using Telerik.SvgIcons;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Garmelin.Models.ViewModels;
using Garmelin.Models.Parameters;

namespace Garmelin.Components
{
    public partial class NoteEditDialog : MComponent
    {
        /// <summary>
        /// The exact value "new" creates a blank note; any other value is used as the id passed to
        /// ApiService.GetAsync.
        /// </summary>
        [Parameter] public string NoteId { get; set; }
        /// <summary>
        /// Only used for a new note; when it has an Id, member data is loaded during
        /// initialization.
        /// </summary>
        [Parameter] public MemberInfo DefaultMember { get; set; }

        // Callbacks
        [Parameter] public EventCallback OnNoteSavedCallback { get; set; }
        [Parameter] public EventCallback OnNoteCancelledCallback { get; set; }

        // Options
        [Parameter] public bool HideUserTaskPopup { get; set; }

        /// <summary>
        /// Used for the sign and void confirmations and for the save-failure alert.
        /// </summary>
        [CascadingParameter] public DialogFactory Dialogs { get; set; }
        /// <summary>
        /// Supplies the time zone, the id compared against the note creator and task assignees, and
        /// the signer or voider stamped on the note.
        /// </summary>
        [CascadingParameter] public AppUser CurrentAppUser { get; set; }

        [Inject] private ValidationService ValidationService { get; set; }
        [Inject] private IApiService ApiService { get; set; }

        /// <summary>
        /// Set once in OnInitializedAsync; every handler changes this object in place, and SaveNote
        /// sends it as a whole.
        /// </summary>
        private Note Note { get; set; }

        private EditForm noteForm;

        private TimeZoneInfo currentUserTimeZone;
        /// <summary>
        /// Holds only the member's current tasks assigned to CurrentAppUser; stays null when the
        /// note has no member id.
        /// </summary>
        private IEnumerable<UserTaskInfo> memberUserTasks;

        private List<Models.Extensions.EnumModel<EncounterExclusionReason>> encounterExclusionReasons;

        /// <summary>
        /// Filled only for a loaded note whose submission id has the expected prefix; AmendNote
        /// clears it.
        /// </summary>
        private EncounterSubmissionModel EncounterSubmissionModel { get; set; }

        private List<CarePlanItem> memberCarePlanItems;

        /// <summary>
        /// Picks the label from the note type's nullable Service flag: true gives "Service Date",
        /// false gives "Note Date", and a null flag or missing type gives "Date".
        /// </summary>
        private string DateTypeLabel
        {
            get
            {
                string result;

                if (Note?.NoteTypeFull?.Service != null)
                {
                    if (Note.NoteTypeFull.Service == true)
                    {
                        result = "Service Date";
                    }
                    else
                    {
                        result = "Note Date";
                    }
                }
                else
                {
                    result = "Date";
                }

                return result;
            }
        }

        /// <summary>
        /// Evaluates to 1 only for a service note type whose minutes are not optional; every other
        /// case, including no note type, gives 0.
        /// </summary>
        private int MinServiceMinutes
        {
            get
            {
                if (Note?.NoteTypeFull?.Service == true && Note?.NoteTypeFull?.ServiceMinutesOptional == false)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        private bool readOnly;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // An empty or null user time zone falls back to the local time zone; a non-empty id
            // that the system does not know makes FindSystemTimeZoneById throw.
            currentUserTimeZone = !string.IsNullOrEmpty(CurrentAppUser.TimeZone) ? TimeZoneInfo.FindSystemTimeZoneById(CurrentAppUser.TimeZone) : TimeZoneInfo.Local;
            readOnly = StateService.HasReadOnly(SecureArea.Notes);

            encounterExclusionReasons = Models.Extensions.GetEnumModels<EncounterExclusionReason>();

            // Case-sensitive comparison, so only the lowercase literal starts a new note.
            if (NoteId == "new")
            {
                // A new note starts dated today, at an office or clinic, with an empty task list.
                Note = new Note 
                { 
                    MemberInfo = DefaultMember, 
                    NoteDate = DateTime.Today,
                    UserTasks = new(),
                    PlaceOfService = PlaceOfService.OfficeOrClinic
                };

                if (Note.MemberInfo?.Id != null)
                {
                    await LoadMemberData();
                }
            }
            else
            {
                Note = await ApiService.GetAsync<Note>(NoteId);

                // A note becomes read-only when someone else created it and the user lacks
                // override access on notes; a voided note is read-only in every case.
                if (Note.Creator.Id != CurrentAppUser.Id && !StateService.HasPermission(SecureArea.Notes, AccessLevel.Override))
                {
                    readOnly = true;
                }

                if (Note.VoidDate.HasValue)
                {
                    readOnly = true;
                }

                // Guarantees a non-null task list for later edits, since a loaded note may come
                // back without one.
                Note.UserTasks ??= [];

                if (Note.MemberInfo?.Id != null)
                {
                    await LoadMemberData();
                }

                // The submission is fetched only when the id carries this prefix; any other or
                // null id leaves the model null.
                if (Note.EncounterSubmissionId != null && Note.EncounterSubmissionId.StartsWith("EncounterSubmission"))
                {
                    EncounterSubmissionModel = await ApiService.GetAsync<EncounterSubmission, EncounterSubmissionModel>(Note.EncounterSubmissionId, "model");
                }
                else
                {
                    EncounterSubmissionModel = null;
                }
            }
        }

        #region Provided Services
        private bool servicesWindowVisible;
        private List<ServiceAuthorizationSearchModel> serviceAuthorizations;
        private List<CoordinatedServiceModel> coordinatedServices;
        private string selectedService;
        /// <summary>
        /// Both lookups find the entry in services whose Value matches selectedService, and they
        /// yield null when nothing is selected or nothing matches.
        /// </summary>
        private UnitDefinition? selectedUnitDefinition => services.Where(s => s.Value == selectedService).Select(s => s.UnitDefinition).FirstOrDefault();

        private string selectedType => services.Where(s => s.Value == selectedService).Select(s => s.Type).FirstOrDefault();

        /// <summary>
        /// These are the services window inputs; CloseServicesWindow resets all three together with
        /// the selection.
        /// </summary>
        private decimal units;
        private decimal costPerUnit;
        private string priorAuthorizationNumber;

        //Provided Services
        private class ProvidedService
        {
            public string Text { get; set; }
            /// <summary>
            /// Holds the authorization id for authorized services and the display text for
            /// coordinated ones; SaveService and SetCostPerUnit use it to find the source record.
            /// </summary>
            public string Value { get; set; }
            public string Type { get; set; }
            public UnitDefinition? UnitDefinition { get; set; }
            public decimal? CostPerUnit { get; set; }
        }

        List<ProvidedService> services = [];

        private async Task OpenServicesWindow()
        {
            // Each source is fetched only while still null, so later openings reuse lists that may
            // already have been filled by LoadMemberData or UpdateForm.
            if (serviceAuthorizations == null) 
            {
                serviceAuthorizations = await GetServiceAuthorizations();
            }

            if (coordinatedServices == null)
            {
                coordinatedServices = await GetCoordinatedServices();
            }

            // Drops services already on the note, matching authorizations by
            // ServiceAuthorizationId and coordinated services by display text. For example, a
            // utilized service linked to authorization "A" hides "A". Authorized entries come
            // first, and only they carry a cost per unit.
            services = serviceAuthorizations.Where(s => !Note.UtilizedServices.Any(u => u.ServiceAuthorizationId == s.Id))
                .Select(s => new ProvidedService { 
                    Type = "Authorized Service", Text = s.CodeRangeProviderDisplay, Value = s.Id, CostPerUnit = s.CostPerUnit, UnitDefinition = s.UnitDefinition 
                })
                .Concat(coordinatedServices.Where(s => !Note.UtilizedServices.Any(u => u.CodeDisplay == s.Display))
                    .Select(s => new ProvidedService { 
                        Type = "Coordinated Service", Text = s.Display, Value = s.Display, UnitDefinition = s.UnitDefinition
                    })
                ).ToList();

            servicesWindowVisible = true;
        }

        private async Task<List<ServiceAuthorizationSearchModel>> GetServiceAuthorizations()
        {
            // Returns an empty list when the note has no member, and otherwise at most 50
            // authorizations, the Take of the search.
            if (Note?.MemberInfo != null)
            {
                var pagedResult = await ApiService.SearchPagedAsync<ServiceAuthorization, ServiceAuthorizationSearchModel>(new AuthorizationSearchParameters { MemberId = Note.MemberInfo?.Id, Take = 50 });
                if (pagedResult?.Data != null)
                {
                    return pagedResult.Data.ToList();
                }
            }
            return [];
        }

        private async Task<List<CoordinatedServiceModel>> GetCoordinatedServices()
        {
            // Reads the member's active enrollments, then the coordinated services of each
            // enrollment's benefit plan. Duplicates are removed by Display, keeping the first one
            // seen: two plans that both offer "X" yield one "X", taken from the earlier
            // enrollment.
            var activeEnrollments = await ApiService.GetListAsync<Member, Enrollment>(Note.MemberInfo?.Id, null, "activeenrollments");

            List<CoordinatedServiceModel> coordinatedServices = [];

            foreach (var activeEnrollment in activeEnrollments)
            {
                var serviceCodesResponse = await ApiService.GetListAsync<BenefitPlan, CoordinatedServiceModel>(activeEnrollment.BenefitPlan.Id, null, "coordinatedservices");
                if (serviceCodesResponse != null)
                {
                    foreach (var coordinatedServiceCode in serviceCodesResponse)
                    {
                        if (!coordinatedServices.Any(s => s.Display == coordinatedServiceCode.Display))
                        {
                            coordinatedServices.Add(coordinatedServiceCode);
                        }
                    }
                }
            }

            return coordinatedServices;
        }

        /// <summary>
        /// Clearing the inputs here means the next opening starts blank, both after cancel and
        /// after SaveService.
        /// </summary>
        private void CloseServicesWindow()
        {
            servicesWindowVisible = false;

            selectedService = null;
            costPerUnit = 0;
            units = 0;
            priorAuthorizationNumber = null;
        }

        private void SaveService()
        {
            // Any selection that is not an authorized service is treated as coordinated. Only the
            // authorized path links back through ServiceAuthorizationId, and only the coordinated
            // path records the prior authorization number; both take cost and units from the
            // window inputs.
            if (selectedType == "Authorized Service")
            {
                var service = serviceAuthorizations.Find(a => a.Id == selectedService);

                Note.UtilizedServices.Add(new UtilizedService
                {
                    Code = service.CodeRange.ProcedureCodeStart,
                    CodeDescription = service.CodeRange.Description,
                    CodeDisplay = service.CodeRange.Display,
                    CostPerUnit = costPerUnit,
                    Modifier = service.CodeRange.Modifier,
                    ServiceAuthorizationId = service.Id,
                    UnitDefinition = service.UnitDefinition.Value,
                    Units = units
                });
            }
            else
            {
                var service = coordinatedServices.Find(s => s.Display == selectedService);

                Note.UtilizedServices.Add(new UtilizedService
                {
                    Code = service.ProcedureCodeStart,
                    CodeDescription = service.Description,
                    CodeDisplay = service.Display,
                    CostPerUnit = costPerUnit,
                    Modifier = service.Modifier,
                    PriorAuthorizationNumber = priorAuthorizationNumber,
                    UnitDefinition = service.UnitDefinition,
                    Units = units
                });
            }

            CloseServicesWindow();
        }
        #endregion

        #region Standard Events
        private async Task Cancel()
        {
            Console.WriteLine("Cancel START");
            await OnNoteCancelledCallback.InvokeAsync();
            Console.WriteLine("Cancel END");
        }

        /// <summary>
        /// Stops silently when validation fails. On a successful put the parent is notified through
        /// the callback; on failure the API message is shown and the dialog stays open.
        /// </summary>
        private async Task SaveNote()
        {
            if (!Validate()) return;

            Console.WriteLine("SAVE PUT START");
            var result = await ApiService.PutAsync(Note, amendingNote ? "amend" : null);
            Console.WriteLine("SAVE PUT END");
            if (result.Success)
            {
                Console.WriteLine("NoteSaved Invoke START");
                await OnNoteSavedCallback.InvokeAsync();
                Console.WriteLine("NoteSaved Invoke END");
            }
            else
            {
                await Dialogs.AlertAsync("Save failed: " + result.Message);
            }
        }

        /// <summary>
        /// Validation runs before the confirmation, so the user is asked only about a valid note.
        /// The signed date is stored in UTC. Any exception, including one from SaveNote, is written
        /// to the console and not rethrown.
        /// </summary>
        private async Task SignNote()
        {
            try
            {
                if (!Validate()) return;

                if (!await Dialogs.ConfirmAsync("Are you sure you want to sign this note?", "Sign Note")) return;

                Note.SignedDate = DateTime.UtcNow;
                Note.Signer = new AppUserInfo(CurrentAppUser);

                await SaveNote();
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR Signing Note: " + e.Message);
            }
        }

        /// <summary>
        /// Mirrors SignNote: it validates, confirms, stamps a UTC void date and the voider, and
        /// then saves through SaveNote.
        /// </summary>
        private async Task VoidNote()
        {
            if (!Validate()) return;

            if (!await Dialogs.ConfirmAsync("Are you sure you want to void this note?", "Void Note")) return;

            Note.VoidDate = DateTime.UtcNow;
            Note.Voider = new AppUserInfo(CurrentAppUser);

            await SaveNote();
        }

        /// <summary>
        /// Set by AmendNote and not reset anywhere in the component, so every later save from this
        /// dialog goes out as an amendment.
        /// </summary>
        private bool amendingNote = false;
        /// <summary>
        /// Removes the signature and the encounter submission link from the in-memory note so it
        /// can be edited again; nothing is persisted until SaveNote runs.
        /// </summary>
        private void AmendNote()
        {
            Note.SignedDate = null;
            Note.Signer = null;
            Note.EncounterExclusionReason = null;
            Note.EncounterSubmissionId = null;
            EncounterSubmissionModel = null;
            amendingNote = true;
        }

        /// <summary>
        /// Minutes are zeroed for a non-service note type before checking. A form without an
        /// EditContext counts as invalid, and a note with a custom form must also produce no
        /// ValidationService errors.
        /// </summary>
        private bool Validate()
        {
            if (Note.NoteTypeFull != null)
            {
                if (Note.NoteTypeFull?.Service == false)
                {
                    Note.Minutes = 0;
                }
            }

            bool valid = noteForm.EditContext?.Validate() ?? false;

            if (Note.Form != null)
            {
                valid = valid && !ValidationService.Validate(Note.Form).Any();
            }

            return valid;
        }

        private async Task UpdateForm(object noteTypeId)
        {
            // The selected value is cast to string and looked up in the settings list. The note's
            // form is loaded when that type has one and set to null otherwise.
            var noteType = StateService.Settings.NoteTypeList.Find(n => n.Id == (string)noteTypeId);
            Note.Form = noteType.Form != null ? await ApiService.GetAsync<Models.Form>(noteType.Form.Id) : null;

            // These checks read Note.NoteTypeFull rather than the type found above. Unlike
            // OpenServicesWindow, this always refetches authorizations and copies a summary of
            // them onto the note.
            if (Note.NoteTypeFull.IncludeCurrentAuths)
            {
                serviceAuthorizations = await GetServiceAuthorizations();

                Note.CurrentAuthorizedServices = serviceAuthorizations.Select(sa => new ServiceAuthorizationNoteModel 
                {
                    CodeRangeDisplay = sa.CodeRange.Display,
                    ProviderName = sa.ProviderName,
                    FrequencyDisplay = sa.FrequencyDisplay,
                    Id = sa.Id
                })
                .ToList();
            }

            if (Note.NoteTypeFull.ServiceMinutesOptional)
            {
                Note.Minutes = 0;
            }
        }
        #endregion Standard Events

        #region Times
        /// <summary>
        /// Toggling off clears both times. Toggling on sets only the start to the local time now,
        /// so minutes stay unchanged until an end time is chosen.
        /// </summary>
        private void ToggleTimeRange()
        {
            if (Note.StartTime != null)
            {
                Note.StartTime = null;
                Note.EndTime = null;
            }
            else
            {
                Note.StartTime = DateTime.Now;
            }
        }

        private void ChangeStartTime(DateTime? dateTime)
        {
            Note.StartTime = dateTime;
            CalculateMinutes();
        }

        private void ChangeEndTime(DateTime? dateTime)
        {
            Note.EndTime = dateTime;
            CalculateMinutes();
        }

        private void CalculateMinutes()
        {
            //We need both times before we calculate the minutes
            if (Note.StartTime == null || Note.EndTime == null)
                return;

            // An inverted range gives 0. Otherwise the minutes are truncated: 9:00 to 10:30 gives
            // 90, and a span of 59.9 minutes gives 59.
            if (Note.StartTime > Note.EndTime)
                Note.Minutes = 0;
            else
                Note.Minutes = (int)(Note.EndTime.Value - Note.StartTime.Value).TotalMinutes;
        }
        #endregion Times

        #region Members
        /// <summary>
        /// Loads, in order, the member's current tasks filtered to the current user, the open care
        /// plan items and the authorizations. It then overwrites Note.CurrentAuthorizedServices
        /// with a fresh summary, and for a loaded note this replaces the stored value.
        /// </summary>
        private async Task LoadMemberData()
        {
            Console.WriteLine("Load Members START");

            if (Note != null)
            {
                if (Note.MemberInfo != null)
                {
                    var userTasks = Note.MemberInfo?.Id != null ? await ApiService.GetListAsync<UserTask, UserTaskInfo>(new Dictionary<string, object>() { { "memberId", Note.MemberInfo.Id } }, "current") : null;
                    memberUserTasks = userTasks?.Where(t => t.AssignedTo.Id == CurrentAppUser.Id);

                    await GetCarePlanItems();

                    // Get Service Authorizations
                    serviceAuthorizations = await GetServiceAuthorizations();

                    if (serviceAuthorizations != null && Note != null)
                    {
                        Note.CurrentAuthorizedServices = serviceAuthorizations.Select(sa => new ServiceAuthorizationNoteModel
                        {
                            CodeRangeDisplay = sa.CodeRange.Display,
                            ProviderName = sa.ProviderName,
                            FrequencyDisplay = sa.FrequencyDisplay,
                            Id = sa.Id
                        })
                        .ToList();
                    }
                }
            }

            Console.WriteLine("Load Members END");
        }

        /// <summary>
        /// Without a member the list is emptied and no call is made. For each open statement the
        /// open goals are added first, then the open interventions under those open goals: open
        /// goals G1 and G2, where G2 has open intervention I1, give G1, G2, I1.
        /// </summary>
        private async Task GetCarePlanItems()
        {
            if (Note?.MemberInfo?.Id == null)
            {
                memberCarePlanItems = [];
                return;
            }

            var carePlan = await ApiService.GetAsync<CarePlan>(new Dictionary<string, string>() { { "memberId", Note.MemberInfo.Id } });

            memberCarePlanItems = [];

            if (carePlan != null)
            {
                foreach (var statement in carePlan.Statements.Where(s => !s.CloseDate.HasValue))
                {
                    memberCarePlanItems.AddRange(statement.Goals
                        .Where(g => !g.CloseDate.HasValue)
                        .Select(g => new CarePlanItem
                        {
                            Type = CarePlanItemType.Goal,
                            Statement = statement,
                            Description = g.Description
                        }));

                    memberCarePlanItems.AddRange(statement.Goals
                        .Where(g => !g.CloseDate.HasValue)
                        .SelectMany(g => g.Interventions)
                        .Where(i => !i.CloseDate.HasValue)
                        .Select(i => new CarePlanItem
                        {
                            Type = CarePlanItemType.Intervention,
                            Statement = statement,
                            Description = i.Description
                        }));
                }
            }
        }
        #endregion Members

        #region Helper Methods

        /// <summary>
        /// The local selectedService hides the field of the same name and does not change it.
        /// Coordinated services have no cost, so selecting one sets the cost to 0.
        /// </summary>
        private void SetCostPerUnit(object value)
        {
            var selectedService = (string)value;

            this.costPerUnit = services.Find(s => s.Value == selectedService)?.CostPerUnit ?? 0;
        }

        /// <summary>
        /// Removes the first entry equal to the given item; if nothing matches, the list is left
        /// unchanged.
        /// </summary>
        private void DeleteUtilizedService(UtilizedService utilizedService)
        {
            Note.UtilizedServices.Remove(utilizedService);
        }
        #endregion
    }
}
