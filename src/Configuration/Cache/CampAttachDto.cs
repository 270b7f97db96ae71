/*
 * Flat record describing one attachment: its numbers, file type, title, extension, name and
 * storage path, all held as strings.
 */
namespace WeOnlineApp.Configuration.Cache
{
    public class CampAttachDto
    {
        public string AttachNo { get; set; }

        public string CampNo { get; set; }

        public string FileType { get; set; }

        public string FileTitle { get; set; }

        public string FileExt { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
