/*
 * License types numbered in hundreds, each with a Description attribute holding its name as text.
 */
using System.ComponentModel;

namespace NORLANIA.license
{
    public enum LicenseType
    {
        [Description("Unknown")]
        Unknown = 100,
        [Description("Single")]
        Single = 200,
        [Description("Volume")]
        Volume = 300
    }
}
