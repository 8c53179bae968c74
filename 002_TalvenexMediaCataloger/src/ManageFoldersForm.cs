using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Talvenex.MediaCatalogerLib.Model;

namespace Talvenex.MediaCataloger
{
    public partial class ManageFoldersForm : Form
    {
        #region Fields

        readonly MediaCatalog db;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageFoldersForm"/> class.
        /// </summary>
        /// <param name="db">Database.</param>
        public ManageFoldersForm(MediaCatalog db)
        {
            this.db = db;

            InitializeComponent();

            // InitializeComponent must run first, because AddFolderToList writes into
            // foldersListView, which it creates. ToList loads every folder before any row is
            // built.
            db.MediaFolders.ToList().ForEach(x => AddFolderToList(x));

            UpdateFolderCountLabel();
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the addFolderButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void addFolderButton_Click(object sender, EventArgs e)
        {
            using (AddFolderForm addFolderForm = new AddFolderForm())
            {
                if (addFolderForm.ShowDialog() != DialogResult.OK) return;

                Cursor = Cursors.WaitCursor;

                MediaFolder folder = new MediaFolder();

                folder.Location = addFolderForm.FolderLocation;
                folder.MediaType = addFolderForm.FolderMediaType;
                folder.VideoMetaInfoProviderType = addFolderForm.FolderInformationProvider;

                db.MediaFolders.Add(folder);
                // The folder is saved before it is listed, so a failed save leaves no row for it.
                db.SaveChanges();

                AddFolderToList(folder);

                UpdateFolderCountLabel();

                Cursor = Cursors.Default;
            }
        }


        /// <summary>
        /// Handles the Click event of the removeFoldersButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void removeFoldersButton_Click(object sender, EventArgs e)
        {
            List<ListViewItem> selectedItems = GetFolderListCheckedItems();

            if (selectedItems.Count == 0)
            {
                Program.ShowMessageBox("There are no checked folders. Please, check at least one of them", MessageBoxIcon.Warning);
                return;
            }

            DialogResult answer = Program.ShowMessageBox("Delete all checked folders and their related information?", MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            // Any answer other than Yes leaves folders and rows untouched.
            if (answer != DialogResult.Yes) return;

            Cursor = Cursors.WaitCursor;

            foreach (var item in selectedItems)
            {
                MediaFolder folder = item.Tag as MediaFolder;

                folder.Remove(db);

                foldersListView.Items.Remove(item);
            }

            // One SaveChanges call commits the removals of all checked folders together.
            db.SaveChanges();

            UpdateFolderCountLabel();

            Cursor = Cursors.Default;
        }


        /// <summary>
        /// Handles the Click event of the processFoldersButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void processFoldersButton_Click(object sender, EventArgs e)
        {
            List<ListViewItem> selectedItems = GetFolderListCheckedItems();

            if (selectedItems.Count == 0)
            {
                Program.ShowMessageBox("There are no checked folders. Please, check at least one of them", MessageBoxIcon.Warning);
                return;
            }

            List<MediaFolder> folders = new List<MediaFolder>();

            selectedItems.ForEach(x => folders.Add(x.Tag as MediaFolder));

            // The dialog gets this form's database context and only the checked folders, in the
            // order they were checked.
            using (ProcessFoldersForm processFoldersForm = new ProcessFoldersForm(db, folders))
            {
                processFoldersForm.ShowDialog();
            }
        }

        #endregion

        #region List Helpers

        /// <summary>
        /// Adds the folder to list.
        /// </summary>
        /// <param name="folder">The folder.</param>
        private void AddFolderToList(MediaFolder folder)
        {
            ListViewItem item = new ListViewItem(folder.Location);

            // foldersImageList holds two images, at indices 0 and 1, so MediaTypeValue chooses one
            // of them as the row icon.
            item.ImageIndex = folder.MediaTypeValue;

            item.SubItems.Add(folder.MediaType.ToString());
            item.SubItems.Add(folder.VideoMetaInfoProviderType.ToString());
            item.SubItems.Add(folder.ExistsDrive.ToString());
            item.SubItems.Add(folder.ExistsLocation.ToString());

            // The remove and process handlers read this Tag back as the MediaFolder behind the
            // row.
            item.Tag = folder;

            foldersListView.Items.Add(item);
        }


        /// <summary>
        /// Gets the folder list checked items.
        /// </summary>
        /// <returns></returns>
        private List<ListViewItem> GetFolderListCheckedItems()
        {
            // This returns a copy because the remove handler deletes rows from foldersListView
            // while looping. Looping over CheckedItems directly would change the collection being
            // enumerated.
            List<ListViewItem> items = new List<ListViewItem>();

            foreach (ListViewItem item in foldersListView.CheckedItems)
            {
                items.Add(item);
            }

            return items;
        }


        /// <summary>
        /// Updates the folder count label.
        /// </summary>
        private void UpdateFolderCountLabel()
        {
            // The count comes from the list rows, so it must be refreshed after each add or
            // remove.
            folderCountLabel.Text = string.Format("{0} folders", foldersListView.Items.Count);
        }

        #endregion
    }
}
