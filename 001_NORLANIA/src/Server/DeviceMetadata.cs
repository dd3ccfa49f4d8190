/*
 * Holds a device's dates as long values and a free-text comment, plus a preview of the comment on
 * a single line.
 */
namespace NORLANIA.Server
{
    public class DeviceMetadata
    {
        public long Created { get; set; }
        public long LatestEntryDate { get; set; }

        public long WarrantyDate { get; set; }
        public long LastServiceDate { get; set; }
        public long NextServiceDate { get; set; }
        public long ManufacturingDate { get; set; }


        public string Comment { get; set; }

        public string CommentPreview => GetCommentPreview(Comment);

        private string GetCommentPreview(string comment)
        {
            // CRLF is replaced first so each one becomes one space, not two; a null comment gives
            // a null preview.
            return comment?.Replace("\r\n", " ").Replace("\n", " ");
        }
    }
}
