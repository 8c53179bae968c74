/*
 * Tests the film information provider against a local FilmSite server that the fixture starts and
 * routes web requests to, then follows that information through folder processing into the main
 * window. The fixture opens a catalog first, picks a free loopback port, starts the server under
 * mono and waits for its first output line before setting http_proxy. The tests check search
 * results, full film pages and their printed form, and missing fields. They also check how
 * processing stores films and reuses a stored film for a later file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Talvenex.MediaCataloger;
using Talvenex.MediaCatalogerLib.MetaInfo;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Meta;
using Xunit;
using static MediaCataloger.Tests.FormDriver;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// The film site's stand-in (stubs/FilmSite), started on a free port and set as the web proxy.
    /// </summary>
    public class FilmSiteFixture : IDisposable
    {
        private readonly Process server;

        public FilmSiteFixture()
        {
            // As in the program, the catalog is opened before the first web request: under this
            // test host, configuration sections not read before that request are not found after it.
            TestCatalog.Open(TestPaths.NewFolder("film-site")).Dispose();
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the server to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string exe = Path.Combine(TestPaths.OutputOf(Path.Combine("stubs", "FilmSite")), "FilmSite.exe");
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server writes its first line, so no request is sent before it has
            // started.
            server.StandardOutput.ReadLine();
            // The process-wide http_proxy variable routes the provider's http requests to the
            // local server.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    [Collection("Database")]
    public class FilmSiteTests : IClassFixture<FilmSiteFixture>
    {
        private readonly IVideoMetaInfoProvider provider = VideoMetaInfoProviderFactory.CreateProvider(VideoMetaInfoProviderEnum.FilmAffinity);

        [Fact]
        public void SearchReadsTheResultsListOrTheFilmsOwnPage()
        {
            // Alien 5 has no year on the results page: it is left out, the others are returned.
            BasicVideoMetaInfo[] several = provider.Search("ALIEN");
            Assert.Equal(new[] { "Alien (1979)", "Aliens (1986)", "Alien 3 (1992)" }, several.Select(x => x.ToString()));
            Assert.EndsWith("/es/film102.html", several[1].VideoMetaInfoProviderUrl);
            Assert.All(several, x => Assert.NotNull(x.PosterImage));

            BasicVideoMetaInfo one = provider.Search("HEAT").Single();
            Assert.Equal("Heat (1995)", one.ToString());
            Assert.Equal("http://www.filmaffinity.com/es/film104.html", one.VideoMetaInfoProviderUrl);
            Assert.NotNull(one.PosterImage);

            Assert.Empty(provider.Search("HOLIDAY"));
        }

        [Fact]
        public void FullInformationIsReadAndPrinted()
        {
            FullVideoMetaInfo film = provider.Search("HEAT").Single().GetFullMetaInfo();
            Assert.Equal("Michael Mann", film.Director);
            Assert.Equal(new[] { "Al Pacino", "Robert De Niro", "Val Kilmer" }, film.Actors);
            Assert.Equal(new[] { "Thriller", "Drama" }, film.Genres);
            Assert.Equal(170, film.DurationMinutes);
            Assert.Equal(7.8f, film.Rating);
            Assert.NotNull(film.PosterImage);
            // The printed form is the title line, a dashed rule, one "# " line per field, the
            // synopsis indented by four spaces, and a trailing blank line that comes from the two
            // final empty items.
            Assert.Equal(string.Join(Environment.NewLine, "Heat (1995)", "----------------------------------------------------------",
                "# Duration: 170 min.", "# Rating: 7.8", "# Director: Michael Mann", "# Genres: Thriller, Drama",
                "# Actors: Al Pacino, Robert De Niro, Val Kilmer", "# Synopsis:", "    Un detective persigue a una banda de atracadores.", "", ""),
                film.ToString());
        }

        [Fact]
        public void MissingFieldsStayEmptyAndAPageWithoutYearGivesNothing()
        {
            FullVideoMetaInfo film = provider.Search("NOSFERATU").Single().GetFullMetaInfo();
            Assert.Equal("F. W. Murnau", film.Director);
            Assert.Empty(film.Actors);
            Assert.Empty(film.Genres);
            Assert.Equal(0, film.Rating);
            // Fields without data are left out of the printed form entirely, and the rating stays
            // 0.
            Assert.Equal(string.Join(Environment.NewLine, "Nosferatu (1922)", "----------------------------------------------------------",
                "# Director: F. W. Murnau", ""), film.ToString());
            // A page without a year yields null rather than partial information.
            Assert.Null(provider.GetFilmInfo("http://www.filmaffinity.com/es/film999.html"));
        }

        /// <summary>
        /// Loads every video file and filters in memory, so NameWithExtension is evaluated on the
        /// loaded objects rather than translated into the query.
        /// </summary>
        private static VideoFile File(MediaCatalog db, string name)
        {
            return db.VideoFiles.ToList().Single(x => x.NameWithExtension == name);
        }

        [Fact]
        public void ProcessingStoresFilmInformationForTheMainWindow()
        {
            string location = FolderProcessorTests.CopyOfData("video");
            int heatId;
            // Every copy has Alien.mkv's content, so only the file name drives the search. Heat
            // and "Aliens [HD]" find films; Holiday finds none.
            foreach (string name in new[] { "Heat.mkv", "Holiday.mkv", "Aliens [HD].mkv" })
                System.IO.File.Copy(Path.Combine(location, "Alien.mkv"), Path.Combine(location, name));
            // Open leaves DataDirectory on this folder, so the MainForm created after the using
            // block shows what processing stored here.
            using (var db = TestCatalog.Open(TestPaths.NewFolder("films")))
            {
                var folder = db.MediaFolders.Add(new MediaFolder { Location = location, MediaType = MediaFileType.Video, VideoMetaInfoProviderType = VideoMetaInfoProviderEnum.FilmAffinity });
                db.SaveChanges();
                FolderProcessorTests.Process(db, folder);
                VideoFileMetaInfo alien = File(db, "Alien.mkv").VideoMetaInfo;
                Assert.Equal(new object[] { "Alien", 1979, 117, 8.1f }, new object[] { alien.Title, alien.Year, alien.DurationMinutes, alien.Rating });
                Assert.Equal("Ridley Scott", db.Films.Where(x => x.Id == alien.Id).Select(x => x.Director.Name).Single());
                Assert.Equal(new[] { "Ciencia ficción", "Terror" }, alien.Genres.Select(x => x.Name));
                Assert.Equal(3, alien.Actors.Count);
                Assert.StartsWith("La tripulación", alien.Synopsis);
                Assert.NotNull(alien.Poster.PosterImage);
                Assert.Equal("Aliens", File(db, "Aliens [HD].mkv").VideoMetaInfo.Title);
                VideoFileMetaInfo heat = File(db, "Heat.mkv").VideoMetaInfo;
                Assert.Equal("Heat", heat.Title);
                heatId = heat.Id;
                Assert.Null(File(db, "Holiday.mkv").VideoMetaInfo);
            }
            using (var main = new MainForm())
            {
                main.Show();
                string[] genres = Control<ToolStripComboBox>(main, "toolBarGenreCombo").Items.Cast<MediaGenre>().Select(x => x.Name).ToArray();
                // The combo lists [All] and [Unknown] first, then the genres of the stored films
                // in order.
                Assert.Equal(new[] { "[All]", "[Unknown]", "Acción", "Ciencia ficción", "Drama", "Terror", "Thriller" }, genres);
                var list = Control<ListView>(main, "mediaItemsListView");
                Control<ToolStripComboBox>(main, "toolBarGenreCombo").SelectedIndex = Array.IndexOf(genres, "Ciencia ficción");
                Click(main, "toolBarSearchButton");
                Assert.Equal(new[] { "Alien (1979)", "Aliens (1986)" }, list.Items.Cast<ListViewItem>().Select(x => x.Text).OrderBy(x => x));
                // Index 1 is [Unknown], which shows only the file without film information, listed
                // by its name without the extension.
                Control<ToolStripComboBox>(main, "toolBarGenreCombo").SelectedIndex = 1;
                Click(main, "toolBarSearchButton");
                Assert.Equal(new[] { "Holiday" }, list.Items.Cast<ListViewItem>().Select(x => x.Text));
                Control<ToolStripComboBox>(main, "toolBarGenreCombo").SelectedIndex = 0;
                Control<ToolStripTextBox>(main, "toolBarFilterText").Text = "heat";
                Click(main, "toolBarSearchButton");
                list.Items[0].Selected = true;
                var detail = Control<MediaDetail>(main, "mediaDetail");
                Assert.Contains("Director: Michael Mann", Control<TextBox>(detail, "detailsTextBox").Text);
                Assert.NotNull(Control<PictureBox>(detail, "posterPictureBox").Image);

                // A later file of a stored film takes the stored film.
                var db = Control<MediaCatalog>(main, "db");
                System.IO.File.Copy(Path.Combine(location, "Alien.mkv"), Path.Combine(location, "Heat (1995).mkv"));
                FolderProcessorTests.Process(db, db.MediaFolders.Single());
                // The Heat (1995) file gets the Id of the Heat film already stored, and the film
                // count stays at three: Alien, Aliens and Heat.
                Assert.Equal(heatId, File(db, "Heat (1995).mkv").VideoMetaInfo.Id);
                Assert.Equal(3, db.Films.Count());
            }
        }
    }
}
