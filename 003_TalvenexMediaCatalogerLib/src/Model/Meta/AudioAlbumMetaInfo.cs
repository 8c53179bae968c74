/*
 * Entity Framework model for an audio album. AudioAlbumMetaInfo stores artist, album, genre, year
 * and its files, and computes bitrate, size and duration from those files. AlbumCover maps onto
 * the same table, keyed by the album id. The configuration makes that cover required, with the
 * album as principal. An album is built either from one file's MediaInfo tags or by merging
 * several track records; disagreeing values become "Multiple", or year 0. AudioFileMetaInfo is an
 * unmapped subclass that adds title and track index to carry one file's tags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Linq;
using MediaInfoLib;
using Talvenex.MediaCatalogerLib.Model.Files;

namespace Talvenex.MediaCatalogerLib.Model.Meta
{
    /// <summary>
    /// An album row shared by AlbumCover through the same table name, so cover bytes live in this
    /// row. The table keeps the name that existing catalog databases hold.
    /// </summary>
    [Table("AudioAlbumMetalnfo")]
    public class AudioAlbumMetaInfo
    {

        /// <summary>
        /// Stored in Artist, Album or the genre name when the merged tracks disagree or there are
        /// none.
        /// </summary>
        public const string MultipleValues = "Multiple";


        public int Id { get; set; }

        [MaxLength(128)]
        public string Artist { get; set; }

        [MaxLength(128)]
        public string Album { get; set; }

        [Required]
        public virtual AudioGenre Genre { get; set; }

        public Int32 Year { get; set; }

        public virtual AlbumCover Cover { get; set; }

        public virtual ICollection<AudioFile> AudioFiles { get; set; }

        [NotMapped]
        public Double Bitrate
        {
            get
            {
                // Mean of the files' track bitrates; Average throws when AudioFiles is empty.
                return AudioFiles.Average(x => x.AudioTrack.Bitrate);
            }
        }

        [NotMapped]
        public Int64 Size
        {
            get
            {
                // An album with no files sums to 0.
                return AudioFiles.Sum(x => x.Size);
            }
        }

        [NotMapped]
        public TimeSpan Duration
        {
            get
            {
                // Track milliseconds are summed and then converted, so tracks of 180000 and 240000
                // ms give a duration of 7 minutes.
                return TimeSpan.FromMilliseconds(AudioFiles.Sum(x => x.DurationMilliseconds));
            }
        }

        public AudioAlbumMetaInfo()
        {
            // A new album starts with an empty file list, so the derived properties and Remove can
            // use AudioFiles at once.
            AudioFiles = new List<AudioFile>();
        }

        public AudioAlbumMetaInfo(MediaCatalog db, MediaInfo mi)
            : this()
        {
            // All tags are read from the first General stream of the MediaInfo handle.
            Artist = mi.Get(StreamKind.General, 0, "Performer");
            Album = mi.Get(StreamKind.General, 0, "Album");
            Genre = db.GetAudioGenre(mi.Get(StreamKind.General, 0, "Genre"));
            // Keeps the text up to the first "-" of the date, so "1999-05-01" gives 1999.
            Year = mi.Get(StreamKind.General, 0, "Recorded_Date").UntilMatch("-").SafeConvertToInt16();

            String coverData = mi.Get(StreamKind.General, 0, "Cover_Data");
            // A cover is created only when the tag has data; Convert.FromBase64String throws on
            // text that isn't valid base64.
            if (!String.IsNullOrEmpty(coverData))
            {
                Cover = new AlbumCover()
                        {
                            CoverData = Convert.FromBase64String(coverData)
                        };
            }
        }

        public AudioAlbumMetaInfo(MediaCatalog db, ICollection<AudioFileMetaInfo> trackInfos)
            : this()
        {
            // Null track records are skipped before the values are compared.
            IEnumerable<AudioFileMetaInfo> infos = trackInfos.Where(x => x != null);
            // Artist
            IEnumerable<string> artists = infos.Select(x => x.Artist).Distinct();
            // One distinct value is kept as is; two or more, or none at all, give "Multiple". For
            // example, tracks by "A", "A" and "B" give "Multiple".
            Artist = (artists.Count() == 1) ? artists.First() : MultipleValues;
            // Album
            IEnumerable<string> albums = infos.Select(x => x.Album).Distinct();
            Album = (albums.Count() == 1) ? albums.First() : MultipleValues;
            // Genre
            IEnumerable<string> genres = infos.Select(x => x.Genre.Name).Distinct();
            String genre = (genres.Count() == 1) ? genres.First() : MultipleValues;
            // The merged genre name, including "Multiple", is resolved to a genre entity through
            // the catalog.
            Genre = db.GetAudioGenre(genre);
            // Year
            IEnumerable<Int32> years = infos.Select(x => x.Year).Distinct();
            // Mixed years, or no tracks at all, give year 0.
            Year = (years.Count() == 1) ? years.First() : 0;
            // Cover
            Cover = infos.Select(x => x.Cover).FirstOrDefault(x => x != null && x.CoverData != null);
            if (Cover == null)
            {
                Cover = new AlbumCover();
            }
        }

        public void Remove(MediaCatalog db)
        {
            // Iterates a copy of AudioFiles, so removing a file that changes the collection
            // doesn't break the loop.
            AudioFiles.ToList().ForEach(x => x.Remove(db));
            db.Albums.Remove(this);
        }
    }

    [Table("AudioAlbumMetalnfo")]
    public class AlbumCover
    {
        private System.Drawing.Image coverImage;

        /// <summary>
        /// Key column shared with the album row, holding that album's id.
        /// </summary>
        [Key]
        public Int32 AudioAlbumMetaInfo { get; set; }

        [Column(TypeName = "image")]
        public byte[] CoverData
        {
            get;
            set;
        }

        [NotMapped]
        public System.Drawing.Image CoverImage
        {
            get
            {
                if (CoverData == null)
                {
                    return null;
                }

                // The decoded image is cached on first access and is not rebuilt if CoverData
                // changes afterwards.
                if (coverImage == null)
                {
                    coverImage = new System.Drawing.Bitmap(new System.IO.MemoryStream(CoverData));
                }
                return coverImage;
            }
        }
    }

    [NotMapped]
    public class AudioFileMetaInfo : AudioAlbumMetaInfo
    {
        public String Title { get; set; }

        public Byte Index { get; set; }


        public AudioFileMetaInfo()
        { }

        public AudioFileMetaInfo(MediaCatalog db, MediaInfo mi)
            : base(db, mi)
        {
            Title = mi.Get(StreamKind.General, 0, "Title");
            // The track position tag is converted into a Byte index.
            Index = mi.Get(StreamKind.General, 0, "Track/Position").SafeConvertToByte();
        }
    }

    class AudioAlbumMetaInfoConfiguration : EntityTypeConfiguration<AudioAlbumMetaInfo>
    {
        internal AudioAlbumMetaInfoConfiguration()
        {
            // Every album must have a cover row, which shares the album's key and can't exist
            // without it.
            HasRequired(a => a.Cover)
                .WithRequiredPrincipal();
        }
    }
}
