namespace Talvenex.MediaCatalogerLib.MetaInfo.Provider
{
    /// <summary>
    /// Stored as a byte by MediaFolder and VideoFileMetaInfo; None has no provider.
    /// </summary>
    public enum VideoMetaInfoProviderEnum : byte
    {
        None,
        FilmAffinity,
    }
}
