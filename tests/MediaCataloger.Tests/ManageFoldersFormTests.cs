/*
 * Tests ManageFoldersForm on a catalog in a fresh folder, opened with the main window's own
 * context so its changes show through the main window. Folders are added through the modal add
 * dialog, processed through the modal process dialog and removed after a restart, each modal
 * window answered in turn by Answer. The cases check the folder list, the progress lines and bars,
 * statistics and search on the main window, the remove prompts, and cancelling a long run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Talvenex.MediaCataloger;
using Talvenex.MediaCatalogerLib.MetaInfo.Provider;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.TreeProcess;
using Xunit;
using static MediaCataloger.Tests.FormDriver;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// The folder dialogs on the main window's catalog, as its Manage folders button opens them.
    /// </summary>
    [Collection("Database")]
    public class ManageFoldersFormTests
    {
        private static MainForm StartMain()
        {
            // Points the catalog at a new temporary folder before the first main window opens.
            TestCatalog.UseFolder(TestPaths.NewFolder("folders"));
            return StartAgain();
        }

        /// <summary>
        /// The program started again on the same catalog: a new main window, so a new catalog context.
        /// </summary>
        private static MainForm StartAgain()
        {
            var main = new MainForm();
            main.Show();
            return main;
        }

        private static ManageFoldersForm OpenManage(MainForm main)
        {
            // Passing the main window's db field means folder changes land in the same context the
            // main window reads.
            var manage = new ManageFoldersForm(Control<MediaCatalog>(main, "db"));
            manage.Show();
            return manage;
        }

        private static void AddFolder(ManageFoldersForm manage, string location, MediaFileType type, VideoMetaInfoProviderEnum provider)
        {
            // The add dialog is modal, so it is filled in and confirmed from the Answer callback.
            Answer(() => Click(manage, "addFolderButton"), form =>
            {
                Control<TextBox>(form, "locationTextBox").Text = location;
                Control<ComboBox>(form, "mediaTypeComboBox").SelectedItem = type;
                Control<ComboBox>(form, "providerComboBox").SelectedItem = provider;
                Click(form, "okButton");
            });
        }

        private static ListView Folders(ManageFoldersForm manage)
        {
            return Control<ListView>(manage, "foldersListView");
        }

        private static string[] Row(ListViewItem item)
        {
            // Every subitem's text, starting with the item's own text, the folder location.
            return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text).ToArray();
        }

        /// <summary>
        /// Processes the checked folders; when the dialog says it has finished, reads it and closes it.
        /// </summary>
        private static void ProcessChecked(ManageFoldersForm manage, Action<Form> finished)
        {
            // Two modal windows are expected in order: the process dialog, captured so it can be
            // read, then the finished message box over it.
            Form process = null;
            var texts = new List<string>();
            Answer(() => Click(manage, "processFoldersButton"), form => process = form, form =>
            {
                MessageBox(DialogResult.OK, texts)(form);
                finished(process);
                // The close click is posted with BeginInvoke so it runs after this timer tick
                // returns rather than inside it.
                process.BeginInvoke((Action)(() => Click(process, "cancelCloseButton")));
            });
            Assert.Equal(new[] { "Process finished" }, texts);
            Assert.False(process.Visible);
        }

        [Fact]
        public void AddedFoldersAreListedAndProcessedForTheMainWindow()
        {
            using (var main = StartMain())
            using (var manage = OpenManage(main))
            {
                string music = FolderProcessorTests.CopyOfData("music"), video = FolderProcessorTests.CopyOfData("video");
                AddFolder(manage, music, MediaFileType.Audio, VideoMetaInfoProviderEnum.None);
                AddFolder(manage, video, MediaFileType.Video, VideoMetaInfoProviderEnum.None);
                // Columns start with location, media type and provider.
                Assert.Equal(new[] { music, "Audio", "None", "True", "True" }, Row(Folders(manage).Items[0]));
                Assert.Equal(new[] { video, "Video", "None", "True", "True" }, Row(Folders(manage).Items[1]));
                Assert.Equal("2 folders", Control<Label>(manage, "folderCountLabel").Text);

                Folders(manage).Items[0].Checked = true;
                Folders(manage).Items[1].Checked = true;
                ProcessChecked(manage, process =>
                {
                    string[] lines = Control<ListView>(process, "progressListView").Items.Cast<ListViewItem>().Select(x => x.Text).ToArray();
                    // Each of the two folders logs its own stop line for the four-step add task,
                    // hence two.
                    Assert.Equal(2, lines.Count(x => x == "STOP: Add New Files (4/4)"));
                    Assert.Contains("Add: 02.mp3", lines);
                    Assert.Contains("Add: Alien.mkv", lines);
                    foreach (string bar in new[] { "folderTaskProgressBar", "fileProcessingProgressBar" })
                        Assert.Equal(Control<ProgressBar>(process, bar).Maximum, Control<ProgressBar>(process, bar).Value);
                    // Four steps for each of two folders gives a maximum of 8, and both bars are
                    // expected full.
                    Assert.Equal(8, Control<ProgressBar>(process, "folderTaskProgressBar").Maximum);
                });
                manage.Close();

                var texts = new List<string>();
                Answer(() => Click(main, "toolBarStatisticsButton"), MessageBox(DialogResult.OK, texts));
                // The copied data holds three audio files in two albums and one video.
                Assert.Contains("Audio files: 3", texts.Single());
                Assert.Contains("Audio albums: 2", texts.Single());
                Assert.Contains("Video files: 1", texts.Single());
                Click(main, "toolBarSearchButton");
                // With the default genre and an empty filter, the one video is listed as Alien.
                Assert.Equal("Alien", Control<ListView>(main, "mediaItemsListView").Items.Cast<ListViewItem>().Single().Text);
            }
        }

        [Fact]
        public void RemoveAfterARestartAsksAndRemovesOnlyTheCheckedFolders()
        {
            string first = FolderProcessorTests.CopyOfData("music"), second = FolderProcessorTests.CopyOfData("music");
            // Each copy loses one album: the first keeps AlbumB and the second AlbumA, so the two
            // folders hold different albums.
            Directory.Delete(Path.Combine(first, "AlbumA"), true);
            Directory.Delete(Path.Combine(second, "AlbumB"), true);
            using (var main = StartMain())
            using (var manage = OpenManage(main))
            {
                AddFolder(manage, first, MediaFileType.Audio, VideoMetaInfoProviderEnum.None);
                AddFolder(manage, second, MediaFileType.Audio, VideoMetaInfoProviderEnum.None);
                Folders(manage).Items[0].Checked = true;
                Folders(manage).Items[1].Checked = true;
                ProcessChecked(manage, process => { });
            }
            // A second main window on the same folder gets a new context, so the lists come from
            // the stored catalog.
            using (var main = StartAgain())
            using (var manage = OpenManage(main))
            {
                var texts = new List<string>();
                // Nothing is checked yet, so the first click only shows the notice.
                Answer(() => Click(manage, "removeFoldersButton"), MessageBox(DialogResult.OK, texts));
                Folders(manage).Items[1].Checked = true;
                // Answering No leaves both folders in place.
                Answer(() => Click(manage, "removeFoldersButton"), MessageBox(DialogResult.No, texts));
                Assert.Equal(2, Folders(manage).Items.Count);
                Answer(() => Click(manage, "removeFoldersButton"), MessageBox(DialogResult.Yes, texts));
                Assert.Equal(new[] { "There are no checked folders. Please, check at least one of them",
                    "Delete all checked folders and their related information?", "Delete all checked folders and their related information?" }, texts);
                // Yes removes only the checked second folder; the first stays.
                Assert.Equal(new[] { first }, Folders(manage).Items.Cast<ListViewItem>().Select(x => x.Text));
                Assert.Equal("1 folders", Control<Label>(manage, "folderCountLabel").Text);

                var db = Control<MediaCatalog>(main, "db");
                Assert.Equal(new[] { first }, db.MediaFolders.Select(x => x.Location));
                // Only the first copy's album and its single file remain in the catalog.
                Assert.Equal(new[] { "Night Songs" }, db.Albums.Select(x => x.Album));
                Assert.Single(db.AudioFiles);
            }
        }

        [Fact]
        public void CancelAsksAndStopsTheProcessor()
        {
            using (var main = StartMain())
            using (var manage = OpenManage(main))
            {
                string music = TestPaths.NewFolder("many");
                // Thirty copies make the run long enough to cancel part-way.
                for (int i = 0; i < 30; i++)
                    Directory.Move(FolderProcessorTests.CopyOfData("music"), Path.Combine(music, "copy" + i));
                AddFolder(manage, music, MediaFileType.Audio, VideoMetaInfoProviderEnum.None);
                Folders(manage).Items[0].Checked = true;

                Form process = null;
                var texts = new List<string>();
                Answer(() => Click(manage, "processFoldersButton"), form =>
                {
                    process = form;
                    // The cancel click is posted with BeginInvoke so it runs from the dialog's
                    // message loop after this tick returns; it then raises the confirm box,
                    // answered Yes, and the cancelled notice, answered OK.
                    form.BeginInvoke((Action)(() => Click(form, "cancelCloseButton")));
                }, MessageBox(DialogResult.Yes, texts), MessageBox(DialogResult.OK, texts));
                Assert.Equal(new[] { "Do you want to cancel ongoing operations?", "Operation cancelled" }, texts);
                Assert.False(process.Visible);
                Assert.True(Control<FolderProcessor>(process, "currentProcessor").IsFinished);
                // Each copy holds three audio files, so a full run would add 90; fewer shows
                // processing stopped early.
                Assert.True(Control<MediaCatalog>(main, "db").AudioFiles.Count() < 90);
            }
        }
    }
}
