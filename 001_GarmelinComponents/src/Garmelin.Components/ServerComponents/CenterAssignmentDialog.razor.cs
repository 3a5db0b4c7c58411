/*
 * Backs a Blazor dialog component that edits an enrollment's center assignment history and its
 * weekly center days. Assignment edits change Enrollment.CenterAssignments directly. The history
 * save first checks for duplicate effective dates, then closes and raises ChangeConfirmed; cancel
 * only closes the dialog and raises ChangeCanceled. Center days are copied into a local seven-row
 * list when their dialog opens and are written back to the enrollment only on save.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Services;
using System.ComponentModel.DataAnnotations;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using Telerik.DataSource.Extensions;
using Telerik.Blazor;

namespace Garmelin.Components
{
    public partial class CenterAssignmentDialog : MComponent
    {
        [CascadingParameter] public Member Member { get; set; }
        [Parameter] public Enrollment Enrollment { get; set; }
        [Parameter] public EventCallback ChangeCanceled { get; set; }
        [Parameter] public EventCallback ChangeConfirmed { get; set; }

        private CenterAssignment selectedCenterAssignment;
        private CenterAssignment newCenterAssignment;
        private List<CenterDay> centerDays;

        /// <summary>
        /// Orders the newest effective date first, and yields null when Enrollment or its list is
        /// null.
        /// </summary>
        private IEnumerable<CenterAssignment> orderedCenterAssignments => Enrollment?.CenterAssignments?.OrderByDescending(c => c.EffectiveDate);
        /// <summary>
        /// Rebuilt from settings on every access, keeping only locations of type _Center.
        /// </summary>
        private List<PayerLocation> Centers => StateService.Settings.Configuration.Locations.Where(l => l.Type == PayerLocationType._Center).ToList();
        /// <summary>
        /// For example, with one configured center and one existing assignment this is false; with
        /// no assignments yet it is true regardless of center count.
        /// </summary>
        private bool CanAssignNewCenter => Centers.Count > 1 || Enrollment.CenterAssignments.Count == 0;
        private bool centerAssignmentHistoryDialogVisible = false;
        private bool centerDaysDialogVisible = false;
        private bool duplicateEffectiveDateExists = false;

        private void OpenAssignmentHistoryDialog()
        {
            // Clears any earlier duplicate warning so it doesn't show again when the dialog
            // reopens.
            duplicateEffectiveDateExists = false;
            centerAssignmentHistoryDialogVisible = true;
        }

        private async Task CancelAssignmentHistoryEdit()
        {
            centerAssignmentHistoryDialogVisible = false;
            await ChangeCanceled.InvokeAsync();
        }

        private void SaveCenterAssignment()
        {
            duplicateEffectiveDateExists = false;
            // The selection is either an existing row edited in place or a new object from
            // SelectNewCenterAssignment, and only the new one needs appending.
            if (!Enrollment.CenterAssignments.Contains(selectedCenterAssignment)) {
                Enrollment.CenterAssignments.Add(selectedCenterAssignment);
            }
            selectedCenterAssignment = null;
        }

        private bool ValidateCenterAssignmentHistory()
        {
            // The flag is only ever set here, so callers reset it first, as
            // SaveCenterAssignmentHistory does.
            if (Enrollment.CenterAssignments.ContainsDuplicates(a => a.EffectiveDate)) {
                duplicateEffectiveDateExists = true;
            }
            return !duplicateEffectiveDateExists;
        }

        private async Task SaveCenterAssignmentHistory()
        {
            duplicateEffectiveDateExists = false;
            if (!ValidateCenterAssignmentHistory()) {
                return;
            }
            centerAssignmentHistoryDialogVisible = false;
            await ChangeConfirmed.InvokeAsync();
        }

        private void OpenCenterDaysDialog()
        {
            var today = DateTime.Today;
            centerDays = new List<CenterDay>();
            foreach (DayOfWeek dayOfWeek in Enum.GetValues<DayOfWeek>()) {
                // Days without an entry give null, producing a row with empty times. Stored times
                // are anchored to today's date so the row can hold DateTime values; for example,
                // 08:30 becomes today at 08:30.
                var centerDay = Enrollment.CenterDays.Find(c => c.DayOfWeek == dayOfWeek);
                centerDays.Add(new CenterDay() {
                    DayOfWeek = dayOfWeek,
                    StartTime = centerDay == null ? null : today.Add(centerDay.StartTime),
                    EndTime = centerDay?.EndTime == null ? null : today.Add(centerDay.EndTime.Value)
                });
            }
            centerDaysDialogVisible = true;
        }

        private async Task CancelCenterDaysEdit()
        {
            centerDaysDialogVisible = false;
            await ChangeCanceled.InvokeAsync();
        }

        private async Task SaveCenterDays()
        {
            // Replaces the whole list. Rows without a start time are dropped, and the end time
            // stays optional.
            Enrollment.CenterDays = centerDays
                .Where(d => d.StartTime != null)
                .Select(d => new Garmelin.Models.CenterDay() {
                    DayOfWeek = d.DayOfWeek, 
                    StartTime = d.StartTime.Value.TimeOfDay, 
                    EndTime = d.EndTime?.TimeOfDay
                })
                .ToList();
            centerDaysDialogVisible = false;
            await ChangeConfirmed.InvokeAsync();
        }

        private void SelectNewCenterAssignment()
        {
            selectedCenterAssignment = new CenterAssignment()
            {
                EffectiveDate = DateTime.Today,
                CenterName = Centers.Count == 1 ? Centers.Select(c => c.Name).FirstOrDefault() : null
            };
        }

        private void SelectCenterAssignment(GridRowClickEventArgs args)
        {
            var centerAssignment = (CenterAssignment)args.Item;
            // Users without write access to Attendance can click rows, but nothing is selected, so
            // no edit happens.
            if (StateService.HasPermission(SecureArea.Attendance, AccessLevel.Write)) {
                selectedCenterAssignment = centerAssignment;
            }
        }

        private void RemoveCenterAssignment(GridCommandEventArgs args)
        {
            Enrollment.CenterAssignments.Remove((CenterAssignment)args.Item);
        }

        private void ClearDayCenterTimes(DayOfWeek dayOfWeek)
        {
            // Expects the list that OpenCenterDaysDialog builds, which holds a row for every
            // DayOfWeek.
            var centerDay = centerDays.Find(d => d.DayOfWeek == dayOfWeek);
            centerDay.StartTime = null;
            centerDay.EndTime = null;
        }

        /// <summary>
        /// Dialog-only row that holds DateTime values instead of the model's times. It shares its
        /// name with the model class, which is why SaveCenterDays names the model type in full.
        /// </summary>
        private class CenterDay
        {
            public DayOfWeek DayOfWeek { get; set; }
            public DateTime? StartTime { get; set; }
            public DateTime? EndTime { get; set; }
        }

        [Inject] private IApiService ApiService { get; set; }
    }
}
