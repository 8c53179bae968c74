/*
 * Entity Framework context for the catalog. It exposes tables for folders, files, tracks, genres,
 * people, languages and metadata. It also has find-or-create helpers, which the model constructors
 * call while they build entities from MediaInfo and provider data. Instances come from
 * CreateMediaCatalog. That method registers an initializer that drops and rebuilds the database
 * when the model changes, then adds indexes in its Seed step. The file also holds the standard
 * poster size and the extension lists that MediaFolder uses to choose files.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.ComponentModel.DataAnnotations;
using Talvenex.MediaCatalogerLib.Model.Tracks;
using Talvenex.MediaCatalogerLib.Model.Meta;
using MediaInfoLib;
using System.IO;
using System.Data.Entity.Infrastructure;
using System.Xml;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;

namespace Talvenex.MediaCatalogerLib.Model
{
    public class MediaCatalog : DbContext
    {
        public DbSet<MediaFolder> MediaFolders { get; set; }
        public DbSet<AudioFile> AudioFiles { get; set; }
        public DbSet<VideoFile> VideoFiles { get; set; }
        public DbSet<LanguageCode> Languages { get; set; }
        public DbSet<AudioGenre> AudioGenres { get; set; }
        public DbSet<VideoGenre> VideoGenres { get; set; }
        public DbSet<AudioAlbumMetaInfo> Albums { get; set; }
        public DbSet<VideoFileMetaInfo> Films { get; set; }
        public DbSet<VideoPerson> VideoPersons { get; set; }
        public DbSet<AudioTrackInfo> AudioTracks { get; set; }

        #region Conveniance methods
        /// <summary>
        /// Returns the row with exactly this code, or adds one and calls SaveChanges at once.
        /// SaveChanges also commits every other pending change tracked by this context. The genre
        /// and person helpers below follow the same pattern, so building one entity can trigger
        /// several saves.
        /// </summary>
        internal LanguageCode GetLanguageCode(string iso639_1_code)
        {
            LanguageCode res = Languages.FirstOrDefault(x => x.ISO639_1_Code.Equals(iso639_1_code));
            if (res == null)
            {
                res = Languages.Add(new LanguageCode { ISO639_1_Code = iso639_1_code });
                SaveChanges();
            }
            return res;
        }

        internal AudioGenre GetAudioGenre(string name)
        {
            AudioGenre res = AudioGenres.FirstOrDefault(x => x.Name.Equals(name));
            if (res == null)
            {
                res = AudioGenres.Add(new AudioGenre { Name = name });
                SaveChanges();
            }
            return res;
        }

        internal VideoGenre GetVideoGenre(string name)
        {
            VideoGenre res = VideoGenres.FirstOrDefault(x => x.Name.Equals(name));
            if (res == null)
            {
                res = VideoGenres.Add(new VideoGenre { Name = name });
                SaveChanges();
            }
            return res;
        }

        internal VideoPerson GetVideoPerson(string name)
        {
            VideoPerson res = VideoPersons.FirstOrDefault(x => x.Name.Equals(name));
            if (res == null)
            {
                res = VideoPersons.Add(new VideoPerson { Name = name });
                SaveChanges();
            }
            return res;
        }

        /// <summary>
        /// True when a file of the given kind already has this path, compared ignoring case. Any
        /// type other than Audio or Video yields false.
        /// </summary>
        public bool ExistsMediaFile(MediaFileType type, string path)
        {
            bool res = false;
            switch (type)
            {
                case MediaFileType.Audio :
                    res = AudioFiles.FirstOrDefault(x => x.Path.Equals(path, StringComparison.CurrentCultureIgnoreCase)) != null;
                    break;
                case MediaFileType.Video :
                    res = VideoFiles.FirstOrDefault(x => x.Path.Equals(path, StringComparison.CurrentCultureIgnoreCase)) != null;
                    break;
            }
            return res;
        }
        #endregion

        public void SaveDDLScript(string path)
        {
            // Gets the CREATE script for the current model from the underlying ObjectContext and
            // writes it to the given path, replacing any existing file.
            string script = ((IObjectContextAdapter)this).ObjectContext.CreateDatabaseScript();
            File.WriteAllText(path, script);
        }

        public void SaveEdmxModel(string path)
        {
            XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
            EdmxWriter.WriteEdmx(this, writer);
            writer.Close();
        }

        /// <summary>
        /// Because the constructor is protected, outside code gets instances from
        /// CreateMediaCatalog, which registers the initializer before the context is built.
        /// </summary>
        protected MediaCatalog()
        {
        }

        public static MediaCatalog CreateMediaCatalog()
        {
            Database.SetInitializer(new MediaCatalogInitializer());
            return new MediaCatalog();
        }

        #region Model Config
        /// <summary>
        /// Registers the three fluent configuration classes, which add mappings that the attributes
        /// do not express, such as the one-to-one links in VideoFileMetaInfoConfiguration.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Configurations.Add(new AudioAlbumMetaInfoConfiguration());
            modelBuilder.Configurations.Add(new VideoFileConfiguration());
            modelBuilder.Configurations.Add(new VideoFileMetaInfoConfiguration());

            base.OnModelCreating(modelBuilder);
        }

        protected override bool ShouldValidateEntity(DbEntityEntry entityEntry)
        {
            // SaveChanges skips validation for album covers and video posters. Every other entity
            // goes through the default checks, such as Required and MaxLength.
            if (entityEntry.Entity is AlbumCover || entityEntry.Entity is VideoFilePoster)
                return false;
            return base.ShouldValidateEntity(entityEntry);
        } 
        #endregion
    }

    /// <summary>
    /// Runs only when the database is created or recreated after a model change. Seed then adds
    /// secondary indexes with raw SQL.
    /// </summary>
    public class MediaCatalogInitializer : DropCreateDatabaseIfModelChanges<MediaCatalog>
    {
        /// <summary>
        /// Assigned at the start of Seed so that CreateIndex can reach the context; CreateIndex
        /// must not run before that.
        /// </summary>
        private MediaCatalog db;
        protected override void Seed(MediaCatalog db)
        {
            base.Seed(db);
            this.db = db;

            // These strings are the table and column names of the generated schema, so renaming an
            // entity, table or property means updating them too.
            CreateIndex("FK", "AudioAlbumMetalnfo", "Genre_Id");
            CreateIndex("IX", "AudioAlbumMetalnfo", "Artist");
            CreateIndex("IX", "AudioAlbumMetalnfo", "Album");
            CreateIndex("IX", "AudioAlbumMetalnfo", "Year");

            CreateIndex("FK", "AudioTrackInfoes", "Language_Id");

            CreateIndex("FK", "MediaFiles", "Parent_Id");
            CreateIndex("FK", "MediaFiles", "VideoMetaInfo_Id");
            CreateIndex("FK", "MediaFiles", "AudioTrack_Id");
            CreateIndex("FK", "MediaFiles", "AlbumInfo_Id");

            CreateIndex("IX", "MediaFiles", "Path");

            CreateIndex("FK", "VideoFileMetaInfo", "Director_Id");
            CreateIndex("IX", "VideoFileMetaInfo", "Title");

            CreateIndex("FK", "VideoPersons", "VideoFileMetaInfo_Id");

            db.SaveChanges();
        }

        private void CreateIndex(string prefix, string table, string field)
        {
            // The index name is built from the three parts: prefix IX, table MediaFiles and field
            // Path give CREATE INDEX IX_MediaFiles_Path ON MediaFiles (Path).
            string command = string.Format("CREATE INDEX {0}_{1}_{2} ON {1} ({2})", prefix, table, field);
            db.Database.ExecuteSqlCommand(command);
        }
    }

    public static class MediaCatalogerConstants
    {
        #region const
        /// <summary>
        /// Size of a standard poster thumbnail in pixels: 100 wide by 144 high.
        /// </summary>
        public const int StandardPosterWidth = 100;
        public const int StandardPosterHeight = 144;
        #endregion

        #region static readonly
        /// <summary>
        /// Lowercase extensions without the leading dot. MediaFolder.Extensions returns these
        /// arrays themselves, so changing an element changes it for every caller.
        /// </summary>
        public static string[] VideoExtensions = new string[] { "avi", "mkv", "mpg", "vob", "divx" };
        public static string[] AudioExtensions = new string[] { "mp3", "ogg", "wma", "flac" };
        #endregion
    }
}
