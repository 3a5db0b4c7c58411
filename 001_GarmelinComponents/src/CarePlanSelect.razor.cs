using Microsoft.AspNetCore.Components;
using Garmelin.Models;
using Garmelin.Services;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Garmelin.Components {
    public partial class CarePlanSelect : MComponent {
        // Selected care plan items
        [Parameter] public ObservableCollection<CarePlanItem> SelectedCarePlanItems { get; set; }

        // List of care plan items that the user has selected that can be added as new Instances to the SelectedCarePlanItems list
        [Parameter] public List<CarePlanItem> MemberCarePlanItems { get; set; }

        // Whether the dropdown for add new statement/item is enabled
        [Parameter] public bool Enabled { get; set; }

        // Whether the window for adding goals and interventions is visible
        private bool windowVisible { get; set; } = false;

        // Api service
        [Inject] private IApiService ApiService { get; set; }

        // Open the window for selecting goals and interventions
        private void OpenSearchWindow() {
            // With no member items there is nothing to pick, so the window stays closed.
            if (MemberCarePlanItems != null) {
                windowVisible = true;
            }
        }

        // Invoked when the user clicks to add a care plan item. This adds it to the SelectedCarePlanItems observable collection, which updates the view. The item does not go away.
        private void SelectCarePlanItem(CarePlanItem item) {
            // SelectedCarePlanItems must be set by the parent, or this throws. The collection
            // allows duplicates, so picking the same item twice adds it twice, and
            // MemberCarePlanItems keeps it.
            SelectedCarePlanItems.Add(item);
            StateHasChanged();
        }

        // Invoked when the user clicks to remove a care plan item. This removes it from the SelectedCarePlanItems observable collection, which updates the view.
        private void RemoveCarePlanItem(CarePlanItem item) {
            // Only the first matching occurrence is removed, and an item not in the list is
            // ignored.
            SelectedCarePlanItems.Remove(item);
            StateHasChanged();
        }

    }
}
