/*
 * Licence levels spaced by hundreds, rising from None to Developer.
 */
namespace NORLANIA.license
{
    public enum LicenceLevel : uint
    {
        None = 0,
        Organization = 100,
        Service = 200,
        Developer = 300
    }
}
