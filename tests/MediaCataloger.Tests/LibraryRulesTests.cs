/*
 * Checks library rules through their public results: search names from file paths, video quality
 * from frame size, folder extensions per media type, the text-between helpers, and MediaInfo
 * reading a test MP3.
 */
using System.IO;
using MediaInfoLib;
using Talvenex.MediaCatalogerLib;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Tracks;
using Xunit;

namespace MediaCataloger.Tests
{
    public class LibraryRulesTests
    {
        [Theory]
        [InlineData("/films/Blade_Runner (1982) [HD].mkv", "Blade Runner")]
        [InlineData("/films/Alien.Director.Cut.avi", "Alien")]
        public void SearchNameDropsTagsAndUnderscores(string path, string searchName)
        {
            // Expected names drop the bracketed and parenthesised parts and turn underscores into
            // spaces, and Alien.Director.Cut reduces to Alien.
            Assert.Equal(searchName, new VideoFile { Path = path }.SearchName);
        }

        [Theory]
        [InlineData(640, 480, VideoQualityType.QT480p)]
        [InlineData(720, 576, VideoQualityType.QT576p)]
        [InlineData(1280, 536, VideoQualityType.QT720p)]
        [InlineData(1920, 800, VideoQualityType.QT1080p)]
        public void QualityFollowsWidthOrHeight(short width, short height, VideoQualityType quality)
        {
            // 1280x536 is expected as 720p and 1920x800 as 1080p, so a low height alone does not
            // lower the class.
            Assert.Equal(quality, new VideoTrackInfo { Width = width, Height = height }.Quality);
        }

        [Fact]
        public void FolderExtensionsFollowTheMediaType()
        {
            Assert.Contains("mp3", new MediaFolder { MediaType = MediaFileType.Audio }.Extensions);
            Assert.Contains("mkv", new MediaFolder { MediaType = MediaFileType.Video }.Extensions);
        }

        [Fact]
        public void FindBetweenReadsTheMarkedText()
        {
            string html = "<b><a href=\"/es/film123.html\">Alien</a></b>";
            // Trace: after the first marker the text is 123.html">Alien</a></b>; up to /a></b>
            // that leaves 123.html">Alien<, and between > and < is Alien.
            Assert.Equal("Alien", html.FindFirstBetween("<b><a href=\"/es/film", "/a></b>").FindFirstBetween(">", "<"));
            // The trailing [3 has no closing bracket, so only two values come back.
            Assert.Equal(new[] { "1", "2" }, "a[1]b[2]c[3".FindBetween("[", "]"));
        }

        [Fact]
        public void MediaInfoReadsTagsStreamsAndCover()
        {
            var mi = new MediaInfo();
            Assert.Equal(1, mi.Open(Path.Combine(TestPaths.Data, "music", "AlbumA", "01.mp3")));
            Assert.Equal("Test Artist", mi.Get(StreamKind.General, 0, "Performer"));
            Assert.Equal("Test Album", mi.Get(StreamKind.General, 0, "Album"));
            Assert.Equal(1, mi.Count_Get(StreamKind.Audio));
            Assert.Equal(0, mi.Count_Get(StreamKind.Text));
            Assert.NotEmpty(mi.Get(StreamKind.General, 0, "Cover_Data"));
            mi.Close();
        }
    }
}
