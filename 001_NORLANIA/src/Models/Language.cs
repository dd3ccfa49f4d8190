/*
 * Holds two culture strings as settable properties; both start null.
 */
namespace NORLANIA.Models
{
    public class Language
    {
        public string CurrentCulture { get; set; }
        public string CurrentUICulture { get; set; }
    }
}
