/*
 * Base entity for a catalogued media file, stored with its folder, size and duration, and exposing
 * names derived from its path. Create picks the subclass from the folder's media type and reads
 * general values through MediaInfo. It then calls the subclass's BuildFromMediaInfo and
 * BuildMetaInfo in that order, so track details exist before the metadata lookup.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Talvenex.MediaCatalogerLib.Model.Tracks;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;

namespace Talvenex.MediaCatalogerLib.Model.Files
{
    public abstract class MediaFile
    {
        public int Id { get; set; }
        [MaxLength(260)]
        public string Path { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Full movie length in ms
        /// </summary>
        public long DurationMilliseconds { get; set; }

        [Required]
        public virtual MediaFolder Parent { get; set; }

        /// <summary>
        /// Computed from the stored milliseconds and not persisted; for example, 5400000 gives
        /// 1:30:00.
        /// </summary>
        [NotMapped]
        public TimeSpan Duration { get { return TimeSpan.FromMilliseconds(DurationMilliseconds); } }
        /// <summary>
        /// Name drops the directory and extension; SearchName below builds on it to form the query
        /// used for metadata matching.
        /// </summary>
        [NotMapped]
        public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(Path); } }
        /// <summary>
        /// remove space, bracket, make space by underline
        /// </summary>
        [NotMapped]
        public string SearchName { get { return Name.RemoveBetween("[", "]").RemoveBetween("(", ")").Trim().Replace('_', ' ').UntilMatch("."); } }
        [NotMapped]
        public string NameWithExtension { get { return System.IO.Path.GetFileName(Path); } }
        /// <summary>
        /// A MediaFileType other than Audio or Video leaves mf null; the first assignment inside
        /// the try then throws, the warning is traced and null is returned.
        /// </summary>
        public static MediaFile Create(MediaCatalog db, MediaFolder folder, string path)
        {
            MediaFile mf = null;
            switch (folder.MediaType)
            {
                case MediaFileType.Audio: mf = new AudioFile(); break;
                case MediaFileType.Video: mf = new VideoFile(); break;
            }

            // Any exception from MediaInfo or the Build steps is only traced, and the caller still
            // gets the partly filled object rather than an exception.
            try
            {
                var mi = new MediaInfoLib.MediaInfo();
                try
                {
                    mi.Open(path);
                    mf.Parent = folder;
                    mf.Path = path;

                    mf.Size = mi.Get(MediaInfoLib.StreamKind.General, 0, "FileSize").SafeConvertToInt64();
                    mf.DurationMilliseconds = mi.Get(MediaInfoLib.StreamKind.General, 0, "Duration").SafeConvertToInt64();
                    mf.BuildFromMediaInfo(db, mi);
                    mf.BuildMetaInfo(db, folder.VideoMetaInfoProviderType);
                }
                finally
                {
                    // Close runs even when a read or build step throws, releasing the opened file
                    // before the outer handler logs.
                    mi.Close();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Error processing file: {0}", path);
                System.Diagnostics.Trace.TraceWarning(ex.Message);
            }

            return mf;
        }

        public abstract void Add(MediaCatalog db);
        public abstract void Remove(MediaCatalog db);
        protected abstract void BuildFromMediaInfo(MediaCatalog db, MediaInfoLib.MediaInfo mi);
        protected abstract void BuildMetaInfo(MediaCatalog db, VideoMetaInfoProviderEnum vmipt);

        [NotMapped]
        public string Location { get { return System.IO.Path.GetDirectoryName(Path); } }
        /// <summary>
        /// Extension has no leading dot; for example, "movie.mkv" gives "mkv".
        /// </summary>
        [NotMapped]
        public string Extension { get { return System.IO.Path.GetExtension(Path).TrimStart('.'); } }
    }
}
