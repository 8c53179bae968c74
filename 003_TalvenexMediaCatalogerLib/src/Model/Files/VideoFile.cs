/*
 * Video form of the catalog file: one video track, a set of audio tracks and subtitle language
 * codes, plus a link to film metadata. BuildFromMediaInfo fills the tracks from MediaInfo streams.
 * BuildMetaInfo first reuses films already in the catalog before asking an external provider.
 * VideoFileConfiguration maps the audio and subtitle collections to Entity Framework join tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Talvenex.MediaCatalogerLib.Model.Tracks;
using Talvenex.MediaCatalogerLib.Model.Meta;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;

namespace Talvenex.MediaCatalogerLib.Model.Files
{
    public class VideoFile : MediaFile
    {
        public VideoTrackInfo VideoTrack { get; set; }
        public virtual ICollection<AudioTrackInfo> AudioTracks { get; set; }
        //its not a bug, its a feature--can theoritically have multiple subtitle tracks of same language
        public virtual ICollection<LanguageCode> SubtitleTracks { get; set; }
        public virtual VideoFileMetaInfo VideoMetaInfo { get; set; }

        public VideoFile()
        {
            this.AudioTracks = new List<AudioTrackInfo>();
            this.SubtitleTracks = new List<LanguageCode>();
        }
        public override void Add(MediaCatalog db)
        {
            db.VideoFiles.Add(this);
        }
        /// <summary>
        /// Audio tracks are copied to a list first so the loop does not enumerate a collection that
        /// the removals may change; the file itself is removed last.
        /// </summary>
        public override void Remove(MediaCatalog db)
        {
            List<AudioTrackInfo> ats = AudioTracks.ToList();
            ats.ForEach(x => { db.AudioTracks.Remove(x);});

            db.VideoFiles.Remove(this);
        }
        protected override void BuildFromMediaInfo(MediaCatalog db, MediaInfoLib.MediaInfo mi)
        {
            this.VideoTrack = new VideoTrackInfo(mi);

            for (Int32 count = mi.Count_Get(MediaInfoLib.StreamKind.Audio), i = 0; i < count; i++)
            {
                var ati = new AudioTrackInfo(db, mi, i);
                // Tracks reporting the format "vorbis", in any case, are not kept.
                if (!"vorbis".Equals(ati.Format, StringComparison.OrdinalIgnoreCase))
                    this.AudioTracks.Add(ati);
            }
            for (Int32 count = mi.Count_Get(MediaInfoLib.StreamKind.Text), i = 0; i < count; i++)
            {
                this.SubtitleTracks.Add(db.GetLanguageCode(mi.Get(MediaInfoLib.StreamKind.Text, i, "Language")));
            }
        }
        protected override void BuildMetaInfo(MediaCatalog db, VideoMetaInfoProviderEnum vmipt)
        {
            VideoFileMetaInfo val = null;
            // Matching runs on the upper-cased SearchName in three stages and stops at the first
            // hit.
            string searchName = this.SearchName.ToUpper();
            // The first choice is a catalog film with no VideoFile whose title starts with the
            // name.
            val = db.Films.FirstOrDefault(x => x.VideoFile == null
                && x.Title.ToUpper().StartsWith(searchName));
            // The fallback is any catalog film whose title contains the name, even one already
            // bound to a file.
            if (val == null)
                val = db.Films.FirstOrDefault(x => x.Title.ToUpper().Contains(searchName));
            if (val == null)
            {
                IVideoMetaInfoProvider prov = VideoMetaInfoProviderFactory.CreateProvider(vmipt);
                if (prov != null)
                {
                    MetaInfo.BasicVideoMetaInfo[] results = prov.Search(searchName);

                    // Provider results are tried as an exact title match, then either title
                    // containing the other, then a title prefix, all ignoring case.
                    MetaInfo.BasicVideoMetaInfo info = results.FirstOrDefault(x => x.Title.Equals(searchName, StringComparison.CurrentCultureIgnoreCase))
                        ?? results.FirstOrDefault(x => searchName.Contains(x.Title,  StringComparison.CurrentCultureIgnoreCase) || x.Title.Contains(searchName,  StringComparison.CurrentCultureIgnoreCase))
                        ?? results.FirstOrDefault(x => x.Title.StartsWith(searchName,  StringComparison.CurrentCultureIgnoreCase));
                    if (info != null)
                    {
                        // Only the chosen result's URL is fetched in full and wrapped in a new
                        // VideoFileMetaInfo for this file.
                        val = new VideoFileMetaInfo(db, prov.GetFilmInfo(info.VideoMetaInfoProviderUrl), this);
                    }
                }
            }

            // Stays null when no stage finds a match or the factory returns no provider.
            this.VideoMetaInfo = val;
        }
    }

    class VideoFileConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<VideoFile>
    {
        internal VideoFileConfiguration()
        {
            // Many-to-many with no inverse navigation: the join table VideoFileAudioTracks is
            // keyed by VideoFileId and AudioTrackId, and subtitles are mapped the same way below.
            this.HasMany(v => v.AudioTracks).WithMany().Map(m =>
            {
                m.MapLeftKey("VideoFileId");
                m.MapRightKey("AudioTrackId");
                m.ToTable("VideoFileAudioTracks");
            });
            this.HasMany(v => v.SubtitleTracks).WithMany().Map(m =>
            {
                m.MapLeftKey("VideoFileId");
                m.MapRightKey("SubtitleTrackId");
                m.ToTable("VideoFileSubtitleTracks");
            });
        }
    }
}
