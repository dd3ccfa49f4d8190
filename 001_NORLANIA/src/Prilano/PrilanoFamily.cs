using NORLANIA.Models;

namespace NORLANIA.Prilano
{
    /// <summary>
    /// Family values of <see cref="Family"/> as int constants.
    /// </summary>
    public static class PrilanoFamily
    {
        public const int PRILANO_2 = (int)Family.Prilano2;
    }
}
