/*
 * Three states with implicit values No = 0, MOU = 1 and SMOU = 2.
 */
namespace Garmelin.Models;

public enum MouStatus
{
    No,
    MOU,
    SMOU
}
