namespace NORLANIA.Models
{
    /// <summary>
    /// Which side panel VisibilityStore shows.
    /// </summary>
    public class Visibility
    {
        public bool SidePanelHistory { get; set; }
        public bool SidePanelNewEntry { get; set; }
        public bool SidePanelReport { get; set; }
    }
}
