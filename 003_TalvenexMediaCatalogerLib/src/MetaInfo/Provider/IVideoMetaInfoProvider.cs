/*
 * A film information source: search by title, then fetch one film's details by its address.
 */
namespace Talvenex.MediaCatalogerLib.MetaInfo.Provider
{
    public interface IVideoMetaInfoProvider
    {
        VideoMetaInfoProviderEnum VideoMetaInfoProvider { get; }

        BasicVideoMetaInfo[] Search(string title);

        FullVideoMetaInfo GetFilmInfo(string url);
    }
}
