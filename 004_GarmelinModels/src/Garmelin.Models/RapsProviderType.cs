/*
 * Provider categories with gapped explicit values 1, 2, 10 and 20.
 */
namespace Garmelin.Models;

public enum RapsProviderType
{
    HOSPITAL_IP_PRINCIPAL = 1,
    HOSPITAL_IP_OTHER = 2,

    HOSPITAL_OP = 10,

    PHYSICIAN = 20,
}
