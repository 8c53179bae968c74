using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using MediaInfoLib;
using Talvenex.MediaCatalogerLib.Model.Tracks;
using Talvenex.MediaCatalogerLib.MetaInfo;
using Talvenex.MediaCatalogerLib.Model.Meta;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;

namespace Talvenex.MediaCatalogerLib.Model.Files
{
    public class AudioFile : MediaFile
    {
        /// <summary>
        /// This is a 1-0:1 relationship with an additional AudioTrackInfo, because a V;A Album could contain different track lengths and bitrate.
        /// </summary>
        public virtual AudioTrackInfo AudioTrack { get; set; }

        #region MetaInfo

        [MaxLength(128)]
        public string Title { get; set; }
        public byte Index { get; set; }

        [NotMapped]
        public AudioFileMetaInfo AlbumTrackInfo { get; set; }

        /// <summary>
        /// This is a 1-to-many relationship, because a AudioFile could have just one AlbumInfo associated.
        /// In a multi-album class, those shouldn't be considered as metadata and shouldn't need saving.
        /// It is LAZY LOADING so multiple instances of an album should not exist.
        /// </summary>
        [Required]
        public virtual AudioAlbumMetaInfo AlbumInfo { get; set; }
        #endregion

        public override void Add(MediaCatalog db)
        {
            db.AudioFiles.Add(this);
        }

        public override void Remove(MediaCatalog db)
        {
            if (AudioTrack != null)
                db.AudioTracks.Remove(AudioTrack);
            db.AudioFiles.Remove(this);
        }

        protected override void BuildFromMediaInfo(MediaCatalog db, MediaInfo mi)
        {
            // Only the first audio stream is recorded for each file.
            AudioTrack = new AudioTrackInfo(db, mi, 0);
            // This is held only in memory; AlbumInfo must be set separately, because it is
            // required when saving.
            AlbumTrackInfo = new AudioFileMetaInfo(db, mi);
            Title = AlbumTrackInfo.Title;
            Index = AlbumTrackInfo.Index;
        }

        protected override void BuildMetaInfo(MediaCatalog db, VideoMetaInfoProviderEnum vmipt)
        {
            // Nothing to do here, AlbumInfo should be already initialized
        }
    }
}
