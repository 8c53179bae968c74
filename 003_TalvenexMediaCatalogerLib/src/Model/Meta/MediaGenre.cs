/*
 * Genre entities share an Id and a name of at most 64 characters. The audio and video subclasses
 * each keep a collection of the items tagged with them; the constructor creates it empty, so a new
 * genre can take items before it is saved.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;

namespace Talvenex.MediaCatalogerLib.Model.Meta
{
    public abstract class MediaGenre
    {
        public int Id { get; set; }
        [MaxLength(64)]
        public string Name { get; set; }
    }

    public class AudioGenre : MediaGenre
    {
        public virtual ICollection<AudioAlbumMetaInfo> AudioAlbums { get; set; }

        public AudioGenre()
        {
            AudioAlbums = new List<AudioAlbumMetaInfo>();
        }
    }

    public class VideoGenre : MediaGenre
    {
        public virtual ICollection<VideoFileMetaInfo> VideoFiles { get; set; }

        public VideoGenre()
        {
            VideoFiles = new List<VideoFileMetaInfo>();
        }
    }
}
