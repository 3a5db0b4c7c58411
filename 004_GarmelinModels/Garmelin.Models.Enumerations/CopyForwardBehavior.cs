/*
 * Two named values from 1, leaving default 0 unnamed.
 */
namespace Garmelin.Models.Enumerations;

public enum CopyForwardBehavior { None = 1, Hint = 2 }
