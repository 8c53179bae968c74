/*
 * Catalog entity for a scanned folder. It records the location, plus the media type and the video
 * metadata provider, both stored as bytes and exposed as enums. It also owns the files found in
 * the folder. Remove deletes each file, then the folder, and for audio folders then deletes any
 * albums left with no files.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Meta;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;
using System.IO;

namespace Talvenex.MediaCatalogerLib.Model
{
    public class MediaFolder
    {
        public int Id { get; set; }
        public byte MediaTypeValue { get; set; }
        /// <summary>
        /// Enum view over the stored byte. The cast does no range check, so any byte value
        /// converts.
        /// </summary>
        public MediaFileType MediaType
        {
            get { return (MediaFileType)MediaTypeValue; }
            set { MediaTypeValue = (byte)value; }
        }
        [NotMapped]
        public string[] Extensions
        {
            get
            {
                // Any type other than Audio and Video gets an empty array.
                string[] res = new string[] {};
                switch (MediaType)
                {
                    case MediaFileType.Audio :
                        res = MediaCatalogerConstants.AudioExtensions;
                        break;
                    case MediaFileType.Video :
                        res = MediaCatalogerConstants.VideoExtensions;
                        break;
                }
                return res;
            }
        }
        public byte VideoMetaInfoProviderTypeValue { get; set; }
        public VideoMetaInfoProviderEnum VideoMetaInfoProviderType
        {
            get { return (VideoMetaInfoProviderEnum)this.VideoMetaInfoProviderTypeValue; }
            set { VideoMetaInfoProviderTypeValue = (byte)value; }
        }

        [MaxLength(260)]
        public string Location { get; set; }

        public virtual ICollection<MediaFile> Files { get; set; }

        public MediaFolder()
        {
            this.Files = new List<MediaFile>();
        }

        [NotMapped]
        public bool ExistsLocation
        {
            get { return Directory.Exists(this.Location); }
        }

        [NotMapped]
        public bool ExistsDrive
        {
            // Checks only the root of Location, for example D:\ for D:\Films\Old. This can tell a
            // missing drive apart from a missing folder.
            get { return Directory.Exists(Path.GetPathRoot(this.Location)); }
        }

        public void Remove(MediaCatalog db)
        {
            // Iterates over a copy of Files, because each file's Remove can change the tracked
            // entities while the loop runs.
            this.Files.ToList().ForEach(delegate(MediaFile x) { x.Remove(db); });
            db.MediaFolders.Remove(this);
            RemoveAlbumsWithoutFiles(db);
        }

        /// <summary>
        /// After this folder's files are removed, removes the albums left without files.
        /// </summary>
        public void RemoveAlbumsWithoutFiles(MediaCatalog db)
        {
            // Loads every album with its Cover into memory, keeps those whose AudioFiles
            // collection is empty and removes them. Nothing happens for video folders.
            if (MediaType == MediaFileType.Audio)
                db.Albums.Include(x => x.Cover).ToList().Where(x => x.AudioFiles.Count == 0).ToList().ForEach(delegate(AudioAlbumMetaInfo x) { db.Albums.Remove(x); });
        }
    }
}
