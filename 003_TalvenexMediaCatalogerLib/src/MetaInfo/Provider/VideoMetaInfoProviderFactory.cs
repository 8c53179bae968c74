/*
 * Maps a provider enum value to a new provider instance. FilmAffinity is the only value handled;
 * any other value returns null.
 */
namespace Talvenex.MediaCatalogerLib.MetaInfo.Provider
{
    public class VideoMetaInfoProviderFactory
    {
        public static IVideoMetaInfoProvider CreateProvider(VideoMetaInfoProviderEnum type)
        {
            switch (type)
            {
                case VideoMetaInfoProviderEnum.FilmAffinity:
                    return new FilmAffinityVideoMetaInfoProvider();
            }
            return null;
        }
    }    
}
