/*
 * Fills a catalog with fixed rows for tests: three video files in one video folder and two
 * single-track albums in one music folder. Everything is written by one SaveChanges at the end.
 * Folders and albums are not added to their own sets; they reach the database through the files
 * that point to them.
 */
using System.IO;
using System.Linq;
using Talvenex.MediaCatalogerLib.MetaInfo;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Meta;
using Talvenex.MediaCatalogerLib.Model.Tracks;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// A catalog with video files (two with film information in two genres, one without) and two
    /// albums in two genres.
    /// </summary>
    static class CatalogSeed
    {
        public static void Fill(MediaCatalog db)
        {
            var videos = new MediaFolder { Location = "/media/films", MediaType = MediaFileType.Video };
            // The same folder object is the Parent of all three videos, so only one folder row is
            // saved for them.
            db.VideoFiles.Add(Video(db, videos, "Alien.mkv", new FullVideoMetaInfo
            {
                Title = "Alien", Year = 1979, Director = "Ridley Scott", Actors = new[] { "Sigourney Weaver" },
                Genres = new[] { "Science fiction" }, Rating = 8.1f, DurationMinutes = 117, Synopsis = "A crew meets a creature.",
                PosterData = File.ReadAllBytes(Path.Combine(TestPaths.Data, "poster.png")),
                VideoMetaInfoProviderUrl = "http://www.filmaffinity.com/es/film1.html",
            }));
            db.VideoFiles.Add(Video(db, videos, "Heat.avi", new FullVideoMetaInfo
            {
                Title = "Heat", Year = 1995, Director = "Michael Mann", Actors = new string[0], Genres = new[] { "Drama" },
            }));
            db.VideoFiles.Add(Video(db, videos, "Holiday.mkv", null));

            var music = new MediaFolder { Location = "/media/music", MediaType = MediaFileType.Audio };
            db.AudioFiles.Add(Track(db, music, "Test Artist", "Test Album", "Rock"));
            db.AudioFiles.Add(Track(db, music, "Other Band", "Night Songs", "Jazz"));
            db.SaveChanges();
        }

        private static VideoFile Video(MediaCatalog db, MediaFolder folder, string name, FullVideoMetaInfo film)
        {
            var file = new VideoFile
            {
                Path = folder.Location + "/" + name, Parent = folder, Size = 700 << 20, DurationMilliseconds = 5400000,
                VideoTrack = new VideoTrackInfo { Format = "AVC", Width = 1280, Height = 720, Bitrate = 2000000 },
            };
            file.AudioTracks.Add(new AudioTrackInfo { Format = "AAC", ChannelCount = 2, SamplingRate = 48000, Bitrate = 128000, Language = new LanguageCode { ISO639_1_Code = "en" } });
            // A null film leaves VideoMetaInfo unset, which is how the Holiday file ends up
            // without film information.
            if (film != null)
                file.VideoMetaInfo = new VideoFileMetaInfo(db, film, file);
            return file;
        }

        private static AudioFile Track(MediaCatalog db, MediaFolder folder, string artist, string album, string genre)
        {
            // Each call builds its own AudioGenre and album objects, even when genre names match.
            // The path is folder/album/01.mp3.
            return new AudioFile
            {
                Path = folder.Location + "/" + album + "/01.mp3", Parent = folder, Title = "First", Index = 1, DurationMilliseconds = 180000,
                AudioTrack = new AudioTrackInfo { Format = "MPEG Audio", ChannelCount = 2, SamplingRate = 44100, Bitrate = 192000, Language = new LanguageCode() },
                AlbumInfo = new AudioAlbumMetaInfo { Artist = artist, Album = album, Year = 2001, Genre = new AudioGenre { Name = genre }, Cover = new AlbumCover() },
            };
        }
    }
}
