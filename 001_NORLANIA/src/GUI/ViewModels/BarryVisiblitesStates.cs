namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// State of a merged setting as the views show it: 2 changed, 1 defined but unchanged,
    /// 0 undefined. Changed is checked first.
    /// </summary>
    public enum BarryVisiblitesStates
    {
        Undefined = 0,
        Defined = 1,
        Changed = 2
    }
}
