/*
 * Stores a film's descriptive metadata and links it to at most one VideoFile. The full constructor
 * copies a provider result into the entity and resolves the director, actors and genres through
 * the catalog's find-or-create helpers. The poster bytes form a separate entity mapped to the same
 * VideoFileMetaInfo table. The configuration class ties the two together with a required
 * one-to-one link, so they share one row and one key.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;
using MediaInfoLib;
using Talvenex.MediaCatalogerLib.MetaInfo;
using System.Drawing;
using System.IO;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Tracks;

namespace Talvenex.MediaCatalogerLib.Model.Meta
{
    [Table("VideoFileMetaInfo")]
    public class VideoFileMetaInfo
    {
        public int Id { get; set; } // Id aggiuntivo in quanto dovrebbero esserci troppi dati nella chiave primaria

        #region VideoFile
        [MaxLength(260)]
        public string OriginalFilename { get; set; }
        public virtual VideoFile VideoFile { get; set; } 
        #endregion

        [MaxLength(128)]
        public string Title { get; set; }
        public int Year { get; set; }
        public int DurationMinutes { get; set; }
        public float Rating { get; set; }
        /// <summary>
        /// Not virtual, so unlike Actors and Genres it is not lazy-loaded; it stays null unless the
        /// query includes it.
        /// </summary>
        public VideoPerson Director { get; set; }
        public virtual ICollection<VideoPerson> Actors { get; set; }
        public virtual ICollection<VideoGenre> Genres { get; set; }
        public string Synopsis { get; set; }
        public byte VideoMetaInfoProviderTypeValue { get; set; }
        public VideoMetaInfoProviderEnum VideoMetaInfoProviderType
        {
            get { return (VideoMetaInfoProviderEnum)this.VideoMetaInfoProviderTypeValue; }
            set { this.VideoMetaInfoProviderTypeValue = (byte)value; }
        }
        [MaxLength(2048)]
        public string VideoMetaInfoProviderUrl { get; set; }

        public virtual VideoFilePoster Poster { get; set; }

        public VideoFileMetaInfo()
        {
            Actors = new List<VideoPerson>();
            Genres = new List<VideoGenre>();
        }

        /// <summary>
        /// Each GetVideoPerson and GetVideoGenre call may save a new row at once. A poster entity
        /// is created even when PosterData is null.
        /// </summary>
        public VideoFileMetaInfo(MediaCatalog db, FullVideoMetaInfo meta, VideoFile file): this()
        {
            OriginalFilename = file.Path;
            VideoFile = file;
            
            Title = meta.Title;
            Year = meta.Year;
            DurationMinutes = meta.DurationMinutes;
            Rating = meta.Rating;
            Director = db.GetVideoPerson(meta.Director);
            foreach (string act in meta.Actors)
            {
                Actors.Add(db.GetVideoPerson(act));
            }
            foreach (string gen in meta.Genres)
            {
                Genres.Add(db.GetVideoGenre(gen));
            }
            Synopsis = meta.Synopsis;
            this.VideoMetaInfoProviderType = meta.VideoMetaInfoProvider;
            VideoMetaInfoProviderUrl = meta.VideoMetaInfoProviderUrl;
            Poster = new VideoFilePoster { PosterData = meta.PosterData };
        }
    }

    [Table("VideoFileMetaInfo")]
    public class VideoFilePoster
    {
        [Key]
        public int VideoFileMetaInfoId { get; set; }

        [Column(TypeName = "image")]
        public byte[] PosterData { get; set; }

        private Image posterImage;
        [NotMapped]
        public Image PosterImage
        {
            get
            {
                if (this.PosterData == null)
                    return null;
                if (posterImage == null)
                {
                    // Decoded on first access and cached. Assigning new PosterData later does not
                    // refresh the cached image.
                    posterImage = new Bitmap(new MemoryStream(PosterData));
                }
                return posterImage;
            }
        }
    }

    class VideoFileMetaInfoConfiguration : EntityTypeConfiguration<VideoFileMetaInfo>
    {
        internal VideoFileMetaInfoConfiguration()
        {
            // The VideoFile link is optional on both sides, and deleting this row does not cascade
            // to the file. The poster is required, with this entity as the principal.
            this.HasOptional(m => m.VideoFile).WithOptionalPrincipal(v => v.VideoMetaInfo).WillCascadeOnDelete(false);
            this.HasRequired(m => m.Poster).WithRequiredPrincipal();
        }
    }
}
