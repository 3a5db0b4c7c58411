/*
 * Validates form answers question by question and a member's care status history as a whole. The
 * form validator walks sections and questions in DisplayOrder and applies the single-question rule
 * to each. It yields each failure annotated with where its question sits, and descends one level
 * into a question's own nested form. The care status validator looks only at records whose
 * RecordChangeType is None and returns one message string per problem found, so the same text can
 * appear more than once.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Services
{
    public class ValidationService
    {
        /// <summary>
        /// The method is an iterator, so nothing runs until it is enumerated, and a null form
        /// yields nothing. Only one level of nesting is checked: forms inside sub-questions are not
        /// searched.
        /// </summary>
        public static IEnumerable<QuestionValidationModel> Validate(Form form)
        {
            if (form != null)
            {
                foreach (var section in form.Sections.OrderBy(s => s.DisplayOrder))
                {
                    foreach (var question in section.Questions.OrderBy(s => s.DisplayOrder))
                    {
                        var validation = Validate(question);
                        if (validation != null)
                        {
                            validation.Section = section.Name;
                            validation.QuestionText = question.Text;
                            yield return validation;
                        }

                        // A nested form is checked right after its parent question, so its results
                        // follow the parent's result; they carry the parent section name plus the
                        // sub-section name.
                        if (question.Form != null)
                        {
                            foreach (var subSection in question.Form.Sections.OrderBy(s => s.DisplayOrder))
                            {
                                foreach (var subQuestion in subSection.Questions.OrderBy(s => s.DisplayOrder))
                                {
                                    var subQuestionValidation = Validate(subQuestion);
                                    if (subQuestionValidation != null)
                                    {
                                        subQuestionValidation.Section = section.Name;
                                        subQuestionValidation.SubSection = subSection.Name;
                                        subQuestionValidation.QuestionText = subQuestion.Text;
                                        yield return subQuestionValidation;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every problem without stopping at the first; an empty list means the history
        /// passed. careSettings is a deferred query, evaluated again each time it is enumerated.
        /// </summary>
        public static List<string> Validate(IEnumerable<CareStatus> careStatuses)
        {
            var messages = new List<string>();

            //Begin care settings checks
            var careSettings = careStatuses.Where(s => s.RecordChangeType == SubmissionRecordChangeType.None);
            // Opens of each kind are sorted by EffectiveDate so that neighbours can be compared
            // pairwise in the loops below.
            var careSettingOpens = careSettings.Where(s => s.Type == CareStatusType.Open).OrderBy(s => s.EffectiveDate).ToArray();
            var programOpens = careSettings.Where(s => s.Type == CareStatusType.OpenProgram).OrderBy(s => s.EffectiveDate).ToArray();

            foreach (var careStatus in careSettings)
            {
                // A nursing-home setting fails if any program record that Overlaps its date range
                // has a status outside the three allowed ones; the message is added once per
                // failing setting.
                if (careStatus.Type == CareStatusType.Open && careStatus.CareSettingStatus == CareSettingStatus.NursingHome)
                {
                    if (careSettings.Where(c => c.Type == CareStatusType.OpenProgram)
                        .Where(c => c.Overlaps(careStatus.EffectiveDate, careStatus.EndDate))
                        .Any(c => c.ProgramStatus != ProgramStatus.WithinTheNormalThreshold
                            && c.ProgramStatus != ProgramStatus.UnusualUtilizationClaims
                            && c.ProgramStatus != ProgramStatus.NirLeveOneMoreUnusualUtilizationClaims))
                    {
                        messages.Add("Nursing Home Care Settings must be under either WA-I, NFT or Transition Navigation Programs.");
                    }
                }

                // By operator grouping, this matches a Close record marked ReceivedInError, or any
                // record of any type whose CloseStatus is Transferred; the message repeats for
                // each match.
                if ((careStatus.Type == CareStatusType.Close && careStatus.CloseStatus == CloseStatus.ReceivedInError) || careStatus.CloseStatus == CloseStatus.Transferred)
                {
                    if (careStatuses.Where(c => c.Type == CareStatusType.Open || c.Type == CareStatusType.OpenProgram).Any(c => c.RecordChangeType == SubmissionRecordChangeType.None))
                    {
                        messages.Add("Never-opened Close record cannot exist with Program records or Care Settings.");
                    }
                }
            }

            // Each open is compared with the one before it. The same CareSettingStatus twice in a
            // row is flagged, and so is any gap or overlap. If the previous EndDate is the 10th,
            // the next EffectiveDate must be the 11th. A previous open with no EndDate always
            // fails, since null never equals a date.
            for (int i = 1; i < careSettingOpens.Length; i++)
            {
                var previousSetting = careSettingOpens[i - 1];

                if (careSettingOpens[i].CareSettingStatus == previousSetting.CareSettingStatus)
                {
                    messages.Add("Care Setting status dated '" + careSettingOpens[i].EffectiveDate.ToShortDateString() + "' is the same as previous status.");
                }

                if (careSettingOpens[i].EffectiveDate != previousSetting.EndDate?.AddDays(1))
                {
                    messages.Add("Care Setting history is not continuous at '" + careSettingOpens[i].EffectiveDate.ToShortDateString() + "'.");
                }
            }

            // Program opens get the same continuity rule, but repeated program statuses are not
            // flagged.
            for (int i = 1; i < programOpens.Length; i++)
            {
                var previousStatus = programOpens[i - 1];

                if (programOpens[i].EffectiveDate != previousStatus.EndDate?.AddDays(1))
                {
                    messages.Add("Program history is not continuous at '" + programOpens[i].EffectiveDate.ToShortDateString() + "'.");
                }
            }

            // Reported once, however many records are in error.
            if (careSettings.Any(c => c.SubmissionStatus == SubmissionStatus.Error))
            {
                messages.Add("There are errored records that need to be corrected and resubmitted.");
            }

            //End care settings checks
            return messages;
        }

        /// <summary>
        /// Returns null when the question is hidden or passes. Otherwise it returns a model holding
        /// only the message, which the form walker fills in. The checks run in order and stop at
        /// the first failure.
        /// </summary>
        public static QuestionValidationModel Validate(Question question)
        {
            if (question.Hidden)
            {
                return null;
            }

            if (question.Required && string.IsNullOrEmpty(question.Answer))
            {
                return new QuestionValidationModel { Message = "Required" };
            }

            // Number answers are parsed only when a Min or Max is set; without bounds, any text
            // passes.
            if (question.Type == QuestionType.Number && (question.Min.HasValue || question.Max.HasValue))
            {
                // A blank answer counts as 0 here. For example, an optional number with Min 1 left
                // blank reaches this point and fails with "Must be at least 1".
                var answer = question.Answer.IsNullOrEmpty() ? "0" : question.Answer;
                if (!float.TryParse(answer, out _))
                {
                    return new QuestionValidationModel { Message = "Must be a number" };
                }
                if (question.Min.HasValue && float.Parse(answer) < question.Min)
                {
                    return new QuestionValidationModel { Message = $"Must be at least {question.Min}" };
                }

                if (question.Max.HasValue && float.Parse(answer) > question.Max)
                {
                    return new QuestionValidationModel { Message = $"Must be at most {question.Max}" };
                }
            }

            return null;
        }
    }
}
