/*
 * Question input types numbered 0 to 7, each with a Display label, followed by alias names that
 * reuse those same values.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum QuestionType
{
    [Display(Name = "Free Text")] FreeText = 0,
    [Display(Name = "Free Text Area")] FreeTextArea = 1,
    [Display(Name = "Single Select")] SingleSelect = 2,
    [Display(Name = "Multi Select")] MultiSelect = 3,
    [Display(Name = "Integer")] Integer = 4,
    [Display(Name = "Complex Question")] ComplexQuestion = 5,
    [Display(Name = "Decimal")] Decimal = 6,
    [Display(Name = "Date")] DateTime = 7,
    /// <summary>
    /// The aliases add no new values. Form, SubForm and Complex all equal ComplexQuestion (5), so
    /// they cannot be told apart at runtime.
    /// </summary>
    Text = FreeText, TextArea = FreeTextArea, Choice = SingleSelect, MultipleChoice = MultiSelect,
    Number = Integer, Complex = ComplexQuestion, Form = ComplexQuestion, SubForm = ComplexQuestion, Date = DateTime
}
