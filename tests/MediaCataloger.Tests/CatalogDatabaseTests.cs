/*
 * Checks the catalog database as the desktop program opens it, with each test given a folder of
 * its own. TestCatalog points DataDirectory at that folder and clears Entity Framework's record of
 * initialized databases before the catalog's initializer runs. The tests cover first creation with
 * its indexes, reopening with the data kept, recreation after a model change, script and model
 * export, and case-insensitive path lookup. The Database collection keeps these tests from running
 * alongside the other classes in that collection, because DataDirectory and the connection factory
 * are process-wide.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Tracks;
using Xunit;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// The catalog database as the desktop program opens it: SQL Server Compact connection
    /// factory, MediaCatalog.CreateMediaCatalog() with its initializer, each test in its own folder.
    /// </summary>
    static class TestCatalog
    {
        /// <summary>
        /// Must run before any context for the new folder is created. The AppDomain data item, the
        /// cleared initialization record and the default connection factory are all process-wide,
        /// so every later context opens whichever folder was set last.
        /// </summary>
        public static void UseFolder(string folder)
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            // A new folder is a new database: Entity Framework initializes each database once in a
            // process, and the connection string (|DataDirectory|) stays the same.
            ((IDictionary)typeof(DbContext).Assembly.GetType("System.Data.Entity.Internal.LazyInternalContext")
                .GetField("InitializedDatabases", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            Database.DefaultConnectionFactory = new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0");
        }

        public static MediaCatalog Open(string folder)
        {
            UseFolder(folder);
            MediaCatalog db = MediaCatalog.CreateMediaCatalog();
            // With force set to false, the initializer runs only if this database is not yet
            // recorded as initialized. UseFolder has just cleared that record, so a new folder
            // gets its tables here and not on the first query.
            db.Database.Initialize(false);
            return db;
        }
    }

    [Collection("Database")]
    public class CatalogDatabaseTests
    {
        [Fact]
        public void FirstStartCreatesTablesAndSeedIndexesAndLaterStartsKeepTheData()
        {
            string folder = TestPaths.NewFolder("catalog");
            using (var db = TestCatalog.Open(folder))
            {
                db.MediaFolders.Add(new MediaFolder { Location = "/media/films", MediaType = MediaFileType.Video });
                db.SaveChanges();
                var indexes = db.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'index'").ToList();
                Assert.Contains("FK_MediaFiles_Parent_Id", indexes);
                Assert.Contains("IX_VideoFileMetaInfo_Title", indexes);
                Assert.Contains("FK_VideoPersons_VideoFileMetaInfo_Id", indexes);
                // Only names starting with FK_ or IX_ are counted, and the test expects thirteen
                // of them in all.
                Assert.Equal(13, indexes.Count(x => x.StartsWith("FK_") || x.StartsWith("IX_")));
            }
            Assert.True(File.Exists(Path.Combine(folder, "Talvenex.MediaCatalogerLib.Model.MediaCatalog.sdf")));
            // A second Open on the same folder clears the initialization record again, so the
            // initializer runs on an existing database and must keep its rows.
            using (var db = TestCatalog.Open(folder))
            {
                Assert.Equal("/media/films", db.MediaFolders.Single().Location);
            }
        }

        [Fact]
        public void AChangedModelDropsAndRecreatesTheDatabase()
        {
            // Read before the catalog's folder is chosen. OtherModel calls UseFolder itself, so
            // calling it inside the using block would move DataDirectory away from the catalog
            // under test.
            byte[] otherModel = OtherModel();
            string folder = TestPaths.NewFolder("catalog-model");
            using (var db = TestCatalog.Open(folder))
            {
                db.MediaFolders.Add(new MediaFolder { Location = "/media/music", MediaType = MediaFileType.Audio });
                db.SaveChanges();
                // Another model's metadata in place of the catalog's own.
                db.Database.ExecuteSqlCommand("UPDATE __MigrationHistory SET Model = @p0", otherModel);
            }
            using (var db = TestCatalog.Open(folder))
            {
                // The folder added before the model was overwritten is expected to be gone,
                // because the stored model no longer matches the catalog's.
                Assert.Empty(db.MediaFolders.ToList());
            }
        }

        [Fact]
        public void ScriptAndModelAreWritten()
        {
            string folder = TestPaths.NewFolder("catalog-files");
            using (var db = TestCatalog.Open(folder))
            {
                db.SaveDDLScript(Path.Combine(folder, "catalog.sql"));
                db.SaveEdmxModel(Path.Combine(folder, "catalog.edmx"));
            }
            string script = File.ReadAllText(Path.Combine(folder, "catalog.sql"));
            Assert.Contains("CREATE TABLE [MediaFiles]", script);
            Assert.Contains("[CoverData] image", script);
            Assert.Contains("<EntityType Name=\"MediaFolder\"", File.ReadAllText(Path.Combine(folder, "catalog.edmx")));
        }

        [Fact]
        public void FilePathsCompareIgnoringCase()
        {
            using (var db = TestCatalog.Open(TestPaths.NewFolder("catalog-case")))
            {
                var folder = new MediaFolder { Location = "/Media/Films", MediaType = MediaFileType.Video };
                db.VideoFiles.Add(new VideoFile { Path = "/Media/Films/Alien.mkv", Parent = folder, VideoTrack = new VideoTrackInfo() });
                db.SaveChanges();
                // Lookup matches a path that differs only in case, but only under the same media
                // type: the same path looked up as audio is not found.
                Assert.True(db.ExistsMediaFile(MediaFileType.Video, "/media/films/ALIEN.mkv"));
                Assert.False(db.ExistsMediaFile(MediaFileType.Audio, "/media/films/ALIEN.mkv"));
                Assert.Single(db.VideoFiles.Where(x => x.Path.Contains("films/alien")));
            }
        }

        /// <summary>
        /// Builds another context's database in a folder of its own and returns the model bytes its
        /// initializer stored, for the model-change test to write over the catalog's.
        /// </summary>
        private static byte[] OtherModel()
        {
            TestCatalog.UseFolder(TestPaths.NewFolder("other-model"));
            using (var other = new CE40PerformanceTest.ModelContext())
            {
                other.Database.Initialize(false);
                return other.Database.SqlQuery<byte[]>("SELECT Model FROM __MigrationHistory").Single();
            }
        }
    }
}
