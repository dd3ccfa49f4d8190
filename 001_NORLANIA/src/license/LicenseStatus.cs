/*
 * License status values zero, one, two and four, with UNDEFINED at zero.
 */
namespace NORLANIA.license
{
    public enum LicenseStatus
    {
        UNDEFINED = 0,
        VALID = 1,
        INVALID = 2,
        CRACKED = 4
    }
}
