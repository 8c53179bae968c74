namespace Talvenex.MediaCatalogerLib.Model
{
    /// <summary>
    /// Stored as a byte in MediaFolder; the value is also the folder's image index in the folder
    /// list.
    /// </summary>
    public enum MediaFileType : byte
    {
        Audio,
        Video,
    }
}
