/*
 * Runs FolderProcessor over copies of the test media folders, with a fresh catalog for each test,
 * and checks what each run adds, skips and removes. Process starts the processor, records each
 * file operation as "operation name" and polls IsFinished, because processing runs on the
 * processor's own thread. Between runs the tests reopen the catalog or delete and move files. This
 * covers skipping, removal of missing files and emptied albums, failed saves, cancellation, video
 * track data, folder removal and how an album merges its tracks' tags.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Meta;
using Talvenex.MediaCatalogerLib.TreeProcess;
using Xunit;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// FolderProcessor on copies of the test media, as the progress dialog runs it.
    /// </summary>
    [Collection("Database")]
    public class FolderProcessorTests
    {
        /// <summary>
        /// The Substring drops the source folder and its separator. For example,
        /// /data/music/AlbumA/01.mp3 becomes AlbumA/01.mp3 under the target.
        /// </summary>
        public static string CopyOfData(string name)
        {
            string target = TestPaths.NewFolder(name);
            string source = Path.Combine(TestPaths.Data, name);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return target;
        }

        public static List<string> Process(MediaCatalog db, MediaFolder folder)
        {
            var operations = new List<string>();
            var processor = new FolderProcessor(db, folder);
            // The handler runs on the processor's thread while this thread polls, hence the lock
            // on the list.
            processor.OnFileOperation += (operation, path) => { lock (operations) operations.Add(operation + " " + Path.GetFileName(path)); };
            processor.Process();
            while (!processor.IsFinished)
                Thread.Sleep(50);
            return operations;
        }

        [Fact]
        public void AudioFoldersMakeOneAlbumEachAndSkipCataloguedFiles()
        {
            using (var db = TestCatalog.Open(TestPaths.NewFolder("process-audio")))
            {
                var folder = db.MediaFolders.Add(new MediaFolder { Location = CopyOfData("music"), MediaType = MediaFileType.Audio });
                db.SaveChanges();
                // Three tracks in two album folders give three adds. Both sides are sorted so the
                // check does not depend on the order of events.
                Assert.Equal(new[] { "Add 01.mp3", "Add 01.mp3", "Add 02.mp3" }, Process(db, folder).OrderBy(x => x));
                // Albums are ordered by artist, so index 1 is Test Artist with its two tracks.
                var albums = db.Albums.OrderBy(x => x.Artist).ToList();
                Assert.Equal(new[] { "Other Band", "Test Artist" }, albums.Select(x => x.Artist));
                Assert.Equal(new[] { "Night Songs", "Test Album" }, albums.Select(x => x.Album));
                Assert.Equal(new[] { "Jazz", "Rock" }, albums.Select(x => x.Genre.Name));
                Assert.Equal(new[] { 2005, 1999 }, albums.Select(x => x.Year));
                Assert.Equal(new[] { 1, 2 }, albums.Select(x => x.AudioFiles.Count));
                Assert.All(albums, x => Assert.NotNull(x.Cover.CoverImage));
                Assert.Equal(new[] { "First", "Second" }, albums[1].AudioFiles.OrderBy(x => x.Index).Select(x => x.Title));

                // A second run over unchanged files only skips, and the file count stays at three.
                Assert.Equal(new[] { "Skip 01.mp3", "Skip 01.mp3", "Skip 02.mp3" }, Process(db, folder).OrderBy(x => x));
                Assert.Equal(3, db.AudioFiles.Count());
            }
        }
    
        [Fact]
        public void FilesMissingOnDiskAreRemovedOnTheNextRun()
        {
            string catalog = TestPaths.NewFolder("process-missing"), location = CopyOfData("music");
            using (var db = TestCatalog.Open(catalog))
            {
                var folder = db.MediaFolders.Add(new MediaFolder { Location = location, MediaType = MediaFileType.Audio });
                db.SaveChanges();
                // A new run over the same folder compares the catalog with the disk and reports
                // the deleted track as removed.
                Process(db, folder);
                File.Delete(Path.Combine(location, "AlbumA", "02.mp3"));
                Assert.Contains("Remove 02.mp3", Process(db, folder));
                Assert.Equal(2, db.AudioFiles.Count());
                Assert.DoesNotContain(db.AudioFiles, x => x.Path.EndsWith("02.mp3"));
            }
            // An album whose files are all gone goes too, also after a restart, when its cover is
            // not loaded yet.
            File.Delete(Path.Combine(location, "AlbumB", "01.mp3"));
            using (var db = TestCatalog.Open(catalog))
            {
                Assert.Contains("Remove 01.mp3", Process(db, db.MediaFolders.Single()));
                Assert.Equal(new[] { "Test Album" }, db.Albums.Select(x => x.Album));
            }
        }

        [Fact]
        public void AFolderWhoseFilesFailToSaveDoesNotStopTheNextFolders()
        {
            using (var db = TestCatalog.Open(TestPaths.NewFolder("process-failed-save")))
            {
                // The inner folder's paths are longer than the Path column; it is saved before the
                // files of the folder that holds it.
                string location = CopyOfData("music");
                // The moved AlbumA ends up under a 250-character folder name. With that, only
                // AlbumB's own track and album are expected to be stored.
                Directory.Move(Path.Combine(location, "AlbumA"), Path.Combine(location, "AlbumB", new string('a', 250)));
                var folder = db.MediaFolders.Add(new MediaFolder { Location = location, MediaType = MediaFileType.Audio });
                db.SaveChanges();
                Process(db, folder);
                Assert.Equal(Path.Combine(location, "AlbumB", "01.mp3"), db.AudioFiles.Single().Path);
                Assert.Equal("Night Songs", db.Albums.Single().Album);
            }
        }

        [Fact]
        public void ACancelDuringTheRemoveStepAddsNoFiles()
        {
            using (var db = TestCatalog.Open(TestPaths.NewFolder("process-cancel")))
            {
                var folder = db.MediaFolders.Add(new MediaFolder { Location = CopyOfData("music"), MediaType = MediaFileType.Audio });
                db.SaveChanges();
                var processor = new FolderProcessor(db, folder);
                Thread canceller = null;
                // Acts only when the remove step begins, that is, when the step name matches and
                // stop is false.
                processor.OnProcessStepStatus += (name, stop, index, total) =>
                {
                    if (name == "Remove Non-existing Files" && !stop)
                    {
                        // Cancel waits for the processor's thread, so another thread calls it.
                        canceller = new Thread(processor.Cancel);
                        canceller.Start();
                        // Spinning until IsCancelled holds the processor's thread inside the
                        // handler until the cancel is recorded, so the steps after removal see it.
                        while (!processor.IsCancelled)
                            Thread.Sleep(10);
                    }
                };
                processor.Process();
                while (!processor.IsFinished)
                    Thread.Sleep(50);
                // Joined so that the cancelling thread has ended before the catalog is disposed.
                canceller.Join();
                Assert.Equal(0, db.AudioFiles.Count());
            }
        }

        [Fact]
        public void VideoFilesKeepTheirVideoTrackAudioTracksButVorbisAndSubtitleLanguages()
        {
            using (var db = TestCatalog.Open(TestPaths.NewFolder("process-video")))
            {
                var folder = db.MediaFolders.Add(new MediaFolder { Location = CopyOfData("video"), MediaType = MediaFileType.Video });
                db.SaveChanges();
                Assert.Equal(new[] { "Add Alien.mkv" }, Process(db, folder));
                VideoFile file = db.VideoFiles.Single();
                Assert.Equal("AVC", file.VideoTrack.Format);
                Assert.Equal(64, file.VideoTrack.Width);
                Assert.Equal(48, file.VideoTrack.Height);
                // Only the AAC audio track is kept, while both subtitle languages are kept, in the
                // order es, en.
                Assert.Equal(new[] { "AAC" }, file.AudioTracks.Select(x => x.Format));
                Assert.Equal("es", file.AudioTracks.Single().Language.ISO639_1_Code);
                Assert.Equal(new[] { "es", "en" }, file.SubtitleTracks.Select(x => x.ISO639_1_Code));
                // The folder sets no provider type, and the test expects no film information for
                // the file.
                Assert.Null(file.VideoMetaInfo);
            }
        }

        [Fact]
        public void RemovingAFolderRemovesItsFilesAndTheAlbumsLeftWithoutFiles()
        {
            using (var db = TestCatalog.Open(TestPaths.NewFolder("remove-folder")))
            {
                // The second copy lacks AlbumB, so it holds only AlbumA's two Test Artist tracks.
                string first = CopyOfData("music"), second = CopyOfData("music");
                Directory.Delete(Path.Combine(second, "AlbumB"), true);
                var kept = db.MediaFolders.Add(new MediaFolder { Location = first, MediaType = MediaFileType.Audio });
                var removed = db.MediaFolders.Add(new MediaFolder { Location = second, MediaType = MediaFileType.Audio });
                db.SaveChanges();
                Process(db, kept);
                Process(db, removed);
                // The second folder's tracks join the album of the same artist and title.
                Assert.Equal(2, db.Albums.Count());
                Assert.Equal(4, db.Albums.Single(x => x.Artist == "Test Artist").AudioFiles.Count);

                // Removing the second folder leaves the Test Artist album in place, since it still
                // has the first folder's tracks, so three files and two albums remain.
                removed.Remove(db);
                db.SaveChanges();
                Assert.Equal(new[] { first }, db.MediaFolders.Select(x => x.Location));
                Assert.Equal(3, db.AudioFiles.Count());
                Assert.Equal(2, db.Albums.Count());

                // Removing the last folder leaves both albums without files, and the test expects
                // them to be removed with it.
                kept.Remove(db);
                db.SaveChanges();
                Assert.Empty(db.AudioFiles);
                Assert.Empty(db.Albums);
            }
        }
    
        [Fact]
        public void AnAlbumKeepsWhatItsTracksAgreeOn()
        {
            using (var db = TestCatalog.Open(TestPaths.NewFolder("album-merge")))
            {
                // A null entry in the list does not stop the other tracks from agreeing. Two
                // separate AudioGenre objects with the name Rock count as the same genre.
                var agree = new AudioAlbumMetaInfo(db, new List<AudioFileMetaInfo> { Tag("A", "X", "Rock", 1999), null, Tag("A", "X", "Rock", 1999) });
                Assert.Equal(new object[] { "A", "X", "Rock", 1999 }, new object[] { agree.Artist, agree.Album, agree.Genre.Name, agree.Year });
                Assert.NotNull(agree.Cover);

                var disagree = new AudioAlbumMetaInfo(db, new List<AudioFileMetaInfo> { Tag("A", "X", "Rock", 1999), Tag("B", "Y", "Jazz", 2001) });
                // Any disagreement gives "Multiple" for the text fields and the genre name, and 0
                // for the year.
                Assert.Equal(new object[] { "Multiple", "Multiple", "Multiple", 0 }, new object[] { disagree.Artist, disagree.Album, disagree.Genre.Name, disagree.Year });
            }
        }

        private static AudioFileMetaInfo Tag(string artist, string album, string genre, int year)
        {
            return new AudioFileMetaInfo { Artist = artist, Album = album, Genre = new AudioGenre { Name = genre }, Year = year };
        }
    }
}
