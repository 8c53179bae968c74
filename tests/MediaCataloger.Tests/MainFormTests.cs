/*
 * Tests the main window on a catalog in a fresh temporary folder per test, seeded or left empty,
 * driving its toolbar through FormDriver's reflection helpers and reading genre lists, search
 * results, statistics and the detail pane. Modal windows that a click opens are answered through
 * Answer. The Database collection keeps these tests from running in parallel with others in that
 * collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Talvenex.MediaCataloger;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Meta;
using Xunit;
using static MediaCataloger.Tests.FormDriver;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// The main window as the program starts it, on a catalog of its own folder.
    /// </summary>
    [Collection("Database")]
    public class MainFormTests
    {
        /// <summary>
        /// Creates and optionally seeds the catalog, closing that context at the end of the using
        /// block before MainForm is created and shown.
        /// </summary>
        private static MainForm Start(bool seeded)
        {
            string folder = TestPaths.NewFolder("mainform");
            using (var db = TestCatalog.Open(folder))
            {
                if (seeded)
                    CatalogSeed.Fill(db);
            }
            var form = new MainForm();
            form.Show();
            return form;
        }

        private static string[] Genres(MainForm form)
        {
            // Names come in combo order; index 0 is [All] and 1 is [Unknown], which Search relies
            // on.
            return Control<ToolStripComboBox>(form, "toolBarGenreCombo").Items.Cast<MediaGenre>().Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Sets the genre index and filter text, clicks Search, and checks that the status bar
        /// count matches the list before returning each item's text.
        /// </summary>
        private static string[] Search(MainForm form, int genre, string filter)
        {
            Control<ToolStripComboBox>(form, "toolBarGenreCombo").SelectedIndex = genre;
            Control<ToolStripTextBox>(form, "toolBarFilterText").Text = filter;
            Click(form, "toolBarSearchButton");
            var list = Control<ListView>(form, "mediaItemsListView");
            Assert.Equal(list.Items.Count + " matches found", Control<ToolStripStatusLabel>(form, "statusBarLabel").Text);
            return list.Items.Cast<ListViewItem>().Select(x => x.Text).ToArray();
        }

        [Fact]
        public void StartCreatesTheCatalogAndListsTheVideoGenres()
        {
            string folder = TestPaths.NewFolder("first-start");
            TestCatalog.UseFolder(folder);
            using (var form = new MainForm())
            {
                form.Show();
                // The catalog file is named after the context type's full name plus .sdf.
                Assert.True(File.Exists(Path.Combine(folder, "Talvenex.MediaCatalogerLib.Model.MediaCatalog.sdf")));
                // An empty catalog still lists the two fixed entries.
                Assert.Equal(new[] { "[All]", "[Unknown]" }, Genres(form));
            }
            using (var form = Start(true))
            {
                Assert.Equal(new[] { "[All]", "[Unknown]", "Drama", "Science fiction" }, Genres(form));
            }
        }

        [Fact]
        public void MediaButtonsSwitchTheGenreList()
        {
            using (var form = Start(true))
            {
                Click(form, "toolBarAudioButton");
                // The audio button swaps in the audio genres, still after the two fixed entries.
                Assert.Equal(new[] { "[All]", "[Unknown]", "Jazz", "Rock" }, Genres(form));
                Click(form, "toolBarVideoButton");
                Assert.Equal(new[] { "[All]", "[Unknown]", "Drama", "Science fiction" }, Genres(form));
            }
        }

        [Fact]
        public void StatisticsShowsTheCounts()
        {
            using (var form = Start(true))
            {
                var texts = new List<string>();
                Answer(() => Click(form, "toolBarStatisticsButton"), MessageBox(DialogResult.OK, texts));
                // The text is split on line feeds with carriage returns trimmed, so the closing
                // line break yields the trailing empty entry.
                Assert.Equal(new[] { "Media folders: 2", "- - - - - - - - - - - - - -", "Audio files: 2", "Audio albums: 2", "Audio genres: 2",
                    "- - - - - - - - - - - - - -", "Video files: 3", "Video genres: 2", "" }, texts.Single().Split('\n').Select(x => x.TrimEnd('\r')));
            }
        }

        [Fact]
        public void VideoSearchByGenreAndFilter()
        {
            using (var form = Start(true))
            {
                Assert.Equal(3, Search(form, 0, "").Length);
                // Genre index 1 is [Unknown]; the only such film is listed as Holiday, with no
                // year.
                Assert.Equal(new[] { "Holiday" }, Search(form, 1, ""));
                Assert.Equal(new[] { "Heat (1995)" }, Search(form, 2, ""));
                Assert.Equal(new[] { "Alien (1979)" }, Search(form, 0, "aLIEn"));
                // Filters ignore case and also match the file name with its extension.
                Assert.Equal(new[] { "Holiday" }, Search(form, 0, "holiday.MKV"));
                Assert.Empty(Search(form, 2, "alien"));
                // Clearing Heat's title in the form's own context checks that a later search still
                // returns only the match.
                Control<MediaCatalog>(form, "db").Films.Single(x => x.Title == "Heat").Title = null;
                Assert.Equal(new[] { "Holiday" }, Search(form, 0, "holiday"));
            }
        }

        [Fact]
        public void AudioSearchByGenreAndFilter()
        {
            using (var form = Start(true))
            {
                Click(form, "toolBarAudioButton");
                Assert.Equal(2, Search(form, 0, "").Length);
                Assert.Empty(Search(form, 1, ""));
                Assert.Equal(new[] { "Other Band - Night Songs" }, Search(form, 2, ""));
                Assert.Equal(new[] { "Test Artist - Test Album" }, Search(form, 0, "test artist"));
                Assert.Equal(new[] { "Other Band - Night Songs" }, Search(form, 0, "NIGHT"));
                Control<MediaCatalog>(form, "db").Albums.Single(x => x.Album == "Test Album").Artist = null;
                // With the artist cleared, the entry is shown with an empty artist before the
                // separator.
                Assert.Equal(new[] { " - Test Album" }, Search(form, 0, "album"));
            }
        }

        [Fact]
        public void SelectingAnItemShowsItsDetailsAndThePosterOpens()
        {
            using (var form = Start(true))
            {
                Search(form, 0, "alien");
                var list = Control<ListView>(form, "mediaItemsListView");
                Assert.IsAssignableFrom<VideoFile>(list.Items[0].Tag);
                // Selecting the item fills the MediaDetail pane with its text and title.
                list.Items[0].Selected = true;
                var detail = Control<MediaDetail>(form, "mediaDetail");
                string text = Control<TextBox>(detail, "detailsTextBox").Text;
                Assert.Contains("Director: Ridley Scott", text);
                Assert.Contains("Genres: Science fiction", text);
                Assert.Contains("Video: AVC 1280x720, 2000 kbps", text);
                Assert.Equal("Alien (1979)", Control<Label>(detail, "titleLabel").Text);

                Form poster = null;
                System.Drawing.Image posterImage = null;
                // The poster click opens one modal window; the answer keeps it and its image, then
                // cancels it.
                Answer(() => Click(detail, "posterPictureBox"), f =>
                {
                    poster = f;
                    posterImage = Control<PictureBox>(f, "posterPictureBox").Image;
                    f.DialogResult = DialogResult.Cancel;
                });
                Assert.IsType<PosterForm>(poster);
                Assert.NotNull(posterImage);

                // The same detail pane then shows audio album details after switching media.
                Click(form, "toolBarAudioButton");
                Search(form, 0, "night");
                list.Items[0].Selected = true;
                Assert.Contains("Album: Night Songs", Control<TextBox>(detail, "detailsTextBox").Text);
            }
        }
    }
}
