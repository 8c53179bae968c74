/*
 * Main catalog window that searches the catalog by media type, genre and a text filter. One
 * catalog context is opened on load, shared with the detail pane and the folder dialog, and
 * disposed with the form. The Video and Audio buttons work as a pair, and switching between them
 * rebuilds the genre combo. Search reads the checked type, the chosen genre and the filter text,
 * fills the list and reports the match count. Picking a list item hands its Tag to the detail
 * pane.
 */
namespace Talvenex.MediaCataloger
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Talvenex.MediaCatalogerLib.Model;
    using Talvenex.MediaCatalogerLib.Model.Files;
    using Talvenex.MediaCatalogerLib.Model.Meta;

    public class MainForm : Form
    {
        /// <summary>
        /// Opened in MainForm_Load, passed by reference to mediaDetail and to each
        /// ManageFoldersForm, and disposed in Dispose.
        /// </summary>
        private MediaCatalog db;
        /// <summary>
        /// Ids for combo-only entries that are never read from the database: -2 means no genre
        /// restriction, and -1 selects items with no genre or metadata.
        /// </summary>
        private const int AllGenreId = -2;
        private const int UnknownGenreId = -1;
        private IContainer components;
        private StatusStrip statusBar;
        private ToolStripStatusLabel statusBarLabel;
        private SplitContainer splitContainer;
        private MediaCatalogerListView mediaItemsListView;
        private ToolStripButton toolBarManageFoldersButton;
        private ToolStripButton toolBarStatisticsButton;
        private ToolStripSeparator toolBarSeparator1;
        private ToolStripLabel toolBarMediaLabel;
        private ToolStripButton toolBarVideoButton;
        private ToolStripButton toolBarAudioButton;
        private ToolStripSeparator toolBarSeparator2;
        private ToolStripLabel toolBarGenreLabel;
        private ToolStripComboBox toolBarGenreCombo;
        private ToolStripLabel toolBarFilterLabel;
        private ToolStripTextBox toolBarFilterText;
        private ToolStripButton toolBarSearchButton;
        private ToolStrip toolBar;
        private MediaDetail mediaDetail;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Set before the catalog is created so that a context built from it connects through
            // SQL Server Compact 4.0.
            Database.DefaultConnectionFactory = new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0");
            db = MediaCatalog.CreateMediaCatalog();
            // The designer leaves Database null, so it must be set before any list item can be
            // selected.
            mediaDetail.Database = db;
            // The designer checks Video, so the first fill lists video genres.
            UpdateGenreCombo();
        }

        private void UpdateGenreCombo()
        {
            Cursor = Cursors.WaitCursor;

            // The data source is detached first because WinForms throws when Items is cleared on a
            // bound ComboBox.
            toolBarGenreCombo.ComboBox.DataSource = null;
            toolBarGenreCombo.Items.Clear();
            List<MediaGenre> genres = new List<MediaGenre>();
            // With Video checked and stored genres Drama and Comedy, the list becomes [All],
            // [Unknown], Comedy, Drama.
            if (toolBarVideoButton.Checked)
            {
                genres.Add(new VideoGenre()
                {
                    Id = AllGenreId,
                    Name = "[All]"
                });
                genres.Add(new VideoGenre()
                {
                    Id = UnknownGenreId,
                    Name = "[Unknown]"
                });
                genres.AddRange(db.VideoGenres.OrderBy(x => x.Name));
            }
            else if (toolBarAudioButton.Checked)
            {
                genres.Add(new AudioGenre()
                {
                    Id = AllGenreId,
                    Name = "[All]"
                });
                genres.Add(new AudioGenre()
                {
                    Id = UnknownGenreId,
                    Name = "[Unknown]"
                });
                genres.AddRange(db.AudioGenres.OrderBy(x => x.Name));
            }
            // Only Name is shown, and SelectedItem stays the genre object, which search casts back
            // to VideoGenre or AudioGenre.
            toolBarGenreCombo.ComboBox.DisplayMember = "Name";
            toolBarGenreCombo.ComboBox.DataSource = genres;
            // Index 0 is [All], so each type switch resets the filter to no genre restriction.
            toolBarGenreCombo.SelectedIndex = 0;

            Cursor = Cursors.Default;
        }

        private void toolBarManageFoldersButton_Click(object sender, EventArgs e)
        {
            using (ManageFoldersForm form = new ManageFoldersForm(db))
            {
                form.ShowDialog();
            }
        }

        private void toolBarStatisticsButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            // Each Count() call runs its own query against the catalog.
            StringWriter text = new StringWriter();
            text.WriteLine("Media folders: {0}", db.MediaFolders.Count());
            text.WriteLine("- - - - - - - - - - - - - -");
            text.WriteLine("Audio files: {0}", db.AudioFiles.Count());
            text.WriteLine("Audio albums: {0}", db.Albums.Count());
            text.WriteLine("Audio genres: {0}", db.AudioGenres.Count());
            text.WriteLine("- - - - - - - - - - - - - -");
            text.WriteLine("Video files: {0}", db.VideoFiles.Count());
            text.WriteLine("Video genres: {0}", db.VideoGenres.Count());

            // The cursor is restored before the modal box so it does not stay busy while the
            // message is open.
            Cursor = Cursors.Default;
            Program.ShowMessageBox(text.ToString(), MessageBoxIcon.Information);
        }

        private void toolBarSearchButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            if (toolBarVideoButton.Checked)
            {
                // Include loads VideoMetaInfo along with each file so the Title filter can read
                // it. AsEnumerable makes every later Where run in memory.
                var q = db.VideoFiles
                    .Include(x => x.VideoMetaInfo)
                    .AsEnumerable();

                VideoGenre genre = toolBarGenreCombo.SelectedItem as VideoGenre;
                // [Unknown] keeps files that have no VideoMetaInfo.
                if (genre.Id == UnknownGenreId)
                {
                    q = q.Where(x => null == x.VideoMetaInfo);
                }
                else if (genre.Id != AllGenreId)
                {
                    // A stored genre replaces q with the files reached through that genre's
                    // VideoFiles entries, skipping entries whose VideoFile is null.
                    q = genre.VideoFiles.Where(x => null != x.VideoFile).Select(x => x.VideoFile);
                }

                // The filter and the fields are both upper-cased, so matching ignores case; "star"
                // matches a path ending in STAR.avi.
                string filter = toolBarFilterText.Text.ToUpper();

                // if any filter criteria was entered
                if (!String.IsNullOrEmpty(filter))
                {
                    q = q.Where(x =>
                        x.Path.ToUpper().Contains(filter)
                        || (null != x.VideoMetaInfo && null != x.VideoMetaInfo.Title && x.VideoMetaInfo.Title.ToUpper().Contains(filter)));
                }

                mediaItemsListView.Fill(q);
            }
            else if (toolBarAudioButton.Checked)
            {
                // Audio search lists albums, not files, and Include loads each album's Genre for
                // the checks below.
                IEnumerable<AudioAlbumMetaInfo> q = db.Albums
                    .Include(x => x.Genre)
                    .AsEnumerable();

                AudioGenre genre = toolBarGenreCombo.SelectedItem as AudioGenre;
                if (genre.Id == UnknownGenreId)
                {
                    // [Unknown] keeps albums with no Genre.
                    q = q.Where(x => null == x.Genre);
                }
                else if (genre.Id != AllGenreId)
                {
                    // A stored genre keeps albums whose Genre Id equals the selected genre's Id.
                    q = q.Where(x => null != x.Genre && x.Genre.Id.Equals(genre.Id));
                }

                string filter = toolBarFilterText.Text.ToUpper();

                // if any filter criteria was entered
                if (!String.IsNullOrEmpty(filter))
                {
                    // An album matches on its artist or its album name, and null fields are
                    // skipped.
                    q = q.Where(x => (null != x.Artist && x.Artist.ToUpper().Contains(filter))
                        || (null != x.Album && x.Album.ToUpper().Contains(filter)));
                }

                mediaItemsListView.Fill(q);
            }

            // The count is read from the list view after Fill, so it reflects what is shown.
            statusBarLabel.Text = String.Format("{0} matches found",
                mediaItemsListView.Items.Count);

            Cursor = Cursors.Default;
        }

        private void toolBarVideoButton_Click(object sender, EventArgs e)
        {
            // Clicking the already-checked button does nothing, so the genre choice survives. The
            // button does not toggle itself, because Checked is only set in SelectMediaType.
            if (!toolBarVideoButton.Checked)
            {
                SelectMediaType(MediaFileType.Video);
            }
        }

        private void toolBarAudioButton_Click(object sender, EventArgs e)
        {
            if (!toolBarAudioButton.Checked)
            {
                SelectMediaType(MediaFileType.Audio);
            }
        }

        private void SelectMediaType(MediaFileType type)
        {
            // Exactly one of the two buttons ends up checked.
            toolBarVideoButton.Checked = (type == MediaFileType.Video);
            toolBarAudioButton.Checked = (type == MediaFileType.Audio);
            UpdateGenreCombo();
        }

        private void mediaItemsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when the selection is cleared, and then there is nothing to
            // show.
            if (mediaItemsListView.SelectedItems.Count == 0)
                return;

            // Only a VideoFile or an AudioAlbumMetaInfo Tag is passed on; any other value is
            // ignored.
            object metaTag = mediaItemsListView.SelectedItems[0].Tag;

            if (metaTag is VideoFile)
            {
                mediaDetail.ShowDetails(metaTag as VideoFile);
            }
            else if (metaTag is AudioAlbumMetaInfo)
            {
                mediaDetail.ShowDetails(metaTag as AudioAlbumMetaInfo);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The form owns the catalog context, so it is released here together with the designer
            // components.
            if (disposing && (db != null))
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.statusBarLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.mediaItemsListView = new Talvenex.MediaCataloger.MediaCatalogerListView();
            this.mediaDetail = new Talvenex.MediaCataloger.MediaDetail();
            this.toolBarSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBarMediaLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolBarSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBarGenreLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolBarGenreCombo = new System.Windows.Forms.ToolStripComboBox();
            this.toolBarFilterLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolBarFilterText = new System.Windows.Forms.ToolStripTextBox();
            this.toolBar = new System.Windows.Forms.ToolStrip();
            this.toolBarManageFoldersButton = new System.Windows.Forms.ToolStripButton();
            this.toolBarStatisticsButton = new System.Windows.Forms.ToolStripButton();
            this.toolBarVideoButton = new System.Windows.Forms.ToolStripButton();
            this.toolBarAudioButton = new System.Windows.Forms.ToolStripButton();
            this.toolBarSearchButton = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.toolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBarLabel});
            this.statusBar.Location = new System.Drawing.Point(0, 549);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(952, 22);
            this.statusBar.TabIndex = 0;
            // 
            // statusBarLabel
            // 
            this.statusBarLabel.Name = "statusBarLabel";
            this.statusBarLabel.Size = new System.Drawing.Size(82, 17);
            this.statusBarLabel.Text = "MediaCataloger";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 43);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.mediaItemsListView);
            this.splitContainer.Panel1MinSize = 200;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.mediaDetail);
            this.splitContainer.Panel2MinSize = 200;
            this.splitContainer.Size = new System.Drawing.Size(952, 506);
            this.splitContainer.SplitterDistance = 494;
            this.splitContainer.SplitterWidth = 8;
            this.splitContainer.TabIndex = 3;
            // 
            // mediaItemsListView
            // 
            this.mediaItemsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mediaItemsListView.Location = new System.Drawing.Point(0, 0);
            this.mediaItemsListView.MultiSelect = false;
            this.mediaItemsListView.Name = "mediaItemsListView";
            this.mediaItemsListView.Size = new System.Drawing.Size(494, 506);
            this.mediaItemsListView.TabIndex = 0;
            this.mediaItemsListView.TileSize = new System.Drawing.Size(466, 80);
            this.mediaItemsListView.UseCompatibleStateImageBehavior = false;
            this.mediaItemsListView.View = System.Windows.Forms.View.Tile;
            this.mediaItemsListView.SelectedIndexChanged += new System.EventHandler(this.mediaItemsListView_SelectedIndexChanged);
            // 
            // mediaDetail
            // 
            this.mediaDetail.Database = null;
            this.mediaDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mediaDetail.Location = new System.Drawing.Point(0, 0);
            this.mediaDetail.Name = "mediaDetail";
            this.mediaDetail.Size = new System.Drawing.Size(450, 506);
            this.mediaDetail.TabIndex = 0;
            // 
            // toolBarSeparator1
            // 
            this.toolBarSeparator1.Margin = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.toolBarSeparator1.Name = "toolBarSeparator1";
            this.toolBarSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // toolBarMediaLabel
            // 
            this.toolBarMediaLabel.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolBarMediaLabel.Name = "toolBarMediaLabel";
            this.toolBarMediaLabel.Size = new System.Drawing.Size(51, 28);
            this.toolBarMediaLabel.Text = "Media:";
            // 
            // toolBarSeparator2
            // 
            this.toolBarSeparator2.Margin = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.toolBarSeparator2.Name = "toolBarSeparator2";
            this.toolBarSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // toolBarGenreLabel
            // 
            this.toolBarGenreLabel.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolBarGenreLabel.Name = "toolBarGenreLabel";
            this.toolBarGenreLabel.Size = new System.Drawing.Size(46, 28);
            this.toolBarGenreLabel.Text = "Genre";
            // 
            // toolBarGenreCombo
            // 
            this.toolBarGenreCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolBarGenreCombo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.toolBarGenreCombo.MaxDropDownItems = 10;
            this.toolBarGenreCombo.Name = "toolBarGenreCombo";
            this.toolBarGenreCombo.Size = new System.Drawing.Size(170, 31);
            // 
            // toolBarFilterLabel
            // 
            this.toolBarFilterLabel.Margin = new System.Windows.Forms.Padding(12, 1, 0, 2);
            this.toolBarFilterLabel.Name = "toolBarFilterLabel";
            this.toolBarFilterLabel.Size = new System.Drawing.Size(41, 28);
            this.toolBarFilterLabel.Text = "Filter";
            // 
            // toolBarFilterText
            // 
            // Mono sizes a tool bar text box to its empty text, leaving no room to type.
            this.toolBarFilterText.TextBox.MinimumSize = new System.Drawing.Size(170, 0);
            this.toolBarFilterText.Name = "toolBarFilterText";
            this.toolBarFilterText.Size = new System.Drawing.Size(170, 31);
            // 
            // toolBar
            // 
            this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBar.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarManageFoldersButton,
            this.toolBarStatisticsButton,
            this.toolBarSeparator1,
            this.toolBarMediaLabel,
            this.toolBarVideoButton,
            this.toolBarAudioButton,
            this.toolBarSeparator2,
            this.toolBarGenreLabel,
            this.toolBarGenreCombo,
            this.toolBarFilterLabel,
            this.toolBarFilterText,
            this.toolBarSearchButton});
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.Padding = new System.Windows.Forms.Padding(0, 6, 1, 6);
            this.toolBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolBar.Size = new System.Drawing.Size(952, 43);
            this.toolBar.TabIndex = 4;
            // 
            // toolBarManageFoldersButton
            // 
            this.toolBarManageFoldersButton.Image = global::Talvenex.MediaCataloger.Properties.Resources.Folder_24;
            this.toolBarManageFoldersButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBarManageFoldersButton.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolBarManageFoldersButton.Name = "toolBarManageFoldersButton";
            this.toolBarManageFoldersButton.Size = new System.Drawing.Size(132, 28);
            this.toolBarManageFoldersButton.Text = "Manage folders";
            this.toolBarManageFoldersButton.Click += new System.EventHandler(this.toolBarManageFoldersButton_Click);
            // 
            // toolBarStatisticsButton
            // 
            this.toolBarStatisticsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBarStatisticsButton.Image = global::Talvenex.MediaCataloger.Properties.Resources.Stats_24;
            this.toolBarStatisticsButton.Name = "toolBarStatisticsButton";
            this.toolBarStatisticsButton.Size = new System.Drawing.Size(28, 28);
            this.toolBarStatisticsButton.Text = "Statistics";
            this.toolBarStatisticsButton.Click += new System.EventHandler(this.toolBarStatisticsButton_Click);
            // 
            // toolBarVideoButton
            // 
            this.toolBarVideoButton.Checked = true;
            this.toolBarVideoButton.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolBarVideoButton.Image = global::Talvenex.MediaCataloger.Properties.Resources.Video_24;
            this.toolBarVideoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBarVideoButton.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolBarVideoButton.Name = "toolBarVideoButton";
            this.toolBarVideoButton.Size = new System.Drawing.Size(73, 28);
            this.toolBarVideoButton.Text = "Video";
            this.toolBarVideoButton.Click += new System.EventHandler(this.toolBarVideoButton_Click);
            // 
            // toolBarAudioButton
            // 
            this.toolBarAudioButton.Image = global::Talvenex.MediaCataloger.Properties.Resources.AudioCD_24;
            this.toolBarAudioButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBarAudioButton.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolBarAudioButton.Name = "toolBarAudioButton";
            this.toolBarAudioButton.Size = new System.Drawing.Size(73, 28);
            this.toolBarAudioButton.Text = "Audio";
            this.toolBarAudioButton.Click += new System.EventHandler(this.toolBarAudioButton_Click);
            // 
            // toolBarSearchButton
            // 
            this.toolBarSearchButton.Image = ((System.Drawing.Image)(resources.GetObject("toolBarSearchButton.Image")));
            this.toolBarSearchButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBarSearchButton.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolBarSearchButton.Name = "toolBarSearchButton";
            this.toolBarSearchButton.Size = new System.Drawing.Size(77, 28);
            this.toolBarSearchButton.Text = "Search";
            this.toolBarSearchButton.Click += new System.EventHandler(this.toolBarSearchButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(952, 571);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.toolBar);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(800, 400);
            this.Name = "MainForm";
            this.Text = "Media Cataloger";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.toolBar.ResumeLayout(false);
            this.toolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
