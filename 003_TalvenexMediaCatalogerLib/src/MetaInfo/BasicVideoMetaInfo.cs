/*
 * Holds a search result from a video metadata provider: title, year, the provider and its page
 * URL, plus optional poster bytes decoded on demand. GetFullMetaInfo turns it into full details by
 * asking the factory for a provider of the same kind and fetching the stored URL.
 */
using System.Drawing;
using System.IO;

namespace Talvenex.MediaCatalogerLib.MetaInfo
{
    public class BasicVideoMetaInfo
    {
        public string Title { get; set; }
        public int Year { get; set; }
        public MetaInfo.Provider.VideoMetaInfoProviderEnum VideoMetaInfoProvider { get; set; }
        public string VideoMetaInfoProviderUrl { get; set; }
        public byte[] PosterData { get; set; }

        Image _posterImage;
        /// <summary>
        /// Decodes PosterData into a Bitmap on first read and caches it, so later changes to
        /// PosterData do not refresh the cached image. Returns null while PosterData is null.
        /// </summary>
        public Image PosterImage
        {
            get
            {
                if (this.PosterData == null)
                    return null;

                if (this._posterImage == null)
                    _posterImage = new Bitmap(new MemoryStream(this.PosterData));
                return this._posterImage;
            }
        }

        public BasicVideoMetaInfo()
        {

        }
        public BasicVideoMetaInfo(Provider.VideoMetaInfoProviderEnum provider, string url)
        {
            this.VideoMetaInfoProvider = provider;
            this.VideoMetaInfoProviderUrl = url;
        }
        public FullVideoMetaInfo GetFullMetaInfo()
        {
            FullVideoMetaInfo mi = null;
            Provider.IVideoMetaInfoProvider prov = Provider.VideoMetaInfoProviderFactory.CreateProvider(this.VideoMetaInfoProvider);
            if (prov != null)
            {
                mi = prov.GetFilmInfo(this.VideoMetaInfoProviderUrl);
            }
            return mi;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", this.Title, this.Year);
        }
      }
}
