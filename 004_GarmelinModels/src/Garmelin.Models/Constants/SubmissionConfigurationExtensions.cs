/*
 * Maps a submission configuration's name to a short encounter type label, and returns null for any
 * name it does not recognize.
 */
namespace Garmelin.Models;

public static class SubmissionConfigurationExtensions
{
    public static string GetEncounterType(this SubmissionConfiguration submissionConfiguration) => submissionConfiguration.Name switch
    {
        "Professional Encounters" => "Professional",
        "Institutional Encounters" => "Institutional",
        "DME Encounters" => "DME",
        _ => null
    };
}
