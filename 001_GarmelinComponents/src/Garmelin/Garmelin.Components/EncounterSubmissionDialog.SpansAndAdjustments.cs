/*
 * Edits two collections in the dialog's encounter: the institutional occurrence spans and the
 * claim adjustments on the first adjudication entry of the currently selected encounter line. Each
 * handler first adds or removes one item, then assigns a new list copy back to the property.
 */
using Garmelin.Models;
using static Garmelin.Models.Claim;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Components
{
    public partial class EncounterSubmissionDialog : MComponent
    {
        private void DeleteOccurrenceSpan(ClaimOccurrenceSpan occurrenceSpan)
        {
            EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans.Remove(occurrenceSpan);
            // ToList builds a fresh list, so after every change the property holds a new object
            // reference with the same items.
            EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans.ToList();
        }

        private void AddOccurrenceSpan()
        {
            EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans.Add(new ClaimOccurrenceSpan());
            EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans.ToList();
        }

        private void AddLineAdjustment()
        {
            // Index 0 requires the selected line to have at least one adjudication entry;
            // adjustments on any later entry are never touched here.
            selectedEncounterLine.LineAdjudicationInformation[0].ClaimAdjustments.Add(new ClaimAdjustment());
            selectedEncounterLine.LineAdjudicationInformation[0].ClaimAdjustments = selectedEncounterLine.LineAdjudicationInformation[0].ClaimAdjustments.ToList();
        }

        private void DeleteLineAdjustment(ClaimAdjustment claimAdjustment)
        {
            // The copy is reassigned even when Remove finds nothing to remove.
            selectedEncounterLine.LineAdjudicationInformation[0].ClaimAdjustments.Remove(claimAdjustment);
            selectedEncounterLine.LineAdjudicationInformation[0].ClaimAdjustments = selectedEncounterLine.LineAdjudicationInformation[0].ClaimAdjustments.ToList();
        }
    }
}
