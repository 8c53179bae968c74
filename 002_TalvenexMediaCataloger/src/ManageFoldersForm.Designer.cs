namespace Talvenex.MediaCataloger
{
    partial class ManageFoldersForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView foldersListView;
        private System.Windows.Forms.ColumnHeader chLocation;
        private System.Windows.Forms.ImageList foldersImageList;
        private System.Windows.Forms.Button addFolderButton;
        private System.Windows.Forms.Button removeFoldersButton;
        private System.Windows.Forms.ColumnHeader chType;
        private System.Windows.Forms.ColumnHeader chInfoProvider;
        private System.Windows.Forms.ColumnHeader chDrivePresent;
        private System.Windows.Forms.ColumnHeader chFolderPresent;
        private System.Windows.Forms.Label folderCountLabel;
        private System.Windows.Forms.Button processFoldersButton;
        private System.Windows.Forms.PictureBox folderPictureBox;
        private System.Windows.Forms.Button closeButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageFoldersForm));
            this.foldersListView = new System.Windows.Forms.ListView();
            this.chLocation = new System.Windows.Forms.ColumnHeader();
            this.chType = new System.Windows.Forms.ColumnHeader();
            this.chInfoProvider = new System.Windows.Forms.ColumnHeader();
            this.chDrivePresent = new System.Windows.Forms.ColumnHeader();
            this.chFolderPresent = new System.Windows.Forms.ColumnHeader();
            this.foldersImageList = new System.Windows.Forms.ImageList(this.components);
            this.folderCountLabel = new System.Windows.Forms.Label();
            this.processFoldersButton = new System.Windows.Forms.Button();
            this.removeFoldersButton = new System.Windows.Forms.Button();
            this.addFolderButton = new System.Windows.Forms.Button();
            this.folderPictureBox = new System.Windows.Forms.PictureBox();
            this.closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.folderPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // foldersListView
            // 
            this.foldersListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.foldersListView.CheckBoxes = true;
            this.foldersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chLocation,
            this.chType,
            this.chInfoProvider,
            this.chDrivePresent,
            this.chFolderPresent});
            this.foldersListView.Location = new System.Drawing.Point(12, 12);
            this.foldersListView.Name = "foldersListView";
            this.foldersListView.Size = new System.Drawing.Size(678, 204);
            this.foldersListView.SmallImageList = this.foldersImageList;
            this.foldersListView.TabIndex = 0;
            this.foldersListView.UseCompatibleStateImageBehavior = false;
            this.foldersListView.View = System.Windows.Forms.View.Details;
            // 
            // chLocation
            // 
            this.chLocation.Text = "Location";
            this.chLocation.Width = 320;
            // 
            // chType
            // 
            this.chType.Text = "Type";
            this.chType.Width = 80;
            // 
            // chInfoProvider
            // 
            this.chInfoProvider.Text = "Information";
            this.chInfoProvider.Width = 120;
            // 
            // chDrivePresent
            // 
            this.chDrivePresent.Text = "Drive";
            // 
            // chFolderPresent
            // 
            this.chFolderPresent.Text = "Folder";
            // 
            // foldersImageList
            // 
            this.foldersImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("foldersImageList.ImageStream")));
            this.foldersImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.foldersImageList.Images.SetKeyName(0, "folder-yellow_16.png");
            this.foldersImageList.Images.SetKeyName(1, "folder-green_16.png");
            // 
            // folderCountLabel
            // 
            this.folderCountLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.folderCountLabel.AutoSize = true;
            this.folderCountLabel.Location = new System.Drawing.Point(12, 232);
            this.folderCountLabel.Name = "folderCountLabel";
            this.folderCountLabel.Size = new System.Drawing.Size(47, 13);
            this.folderCountLabel.TabIndex = 3;
            this.folderCountLabel.Text = "0 folders";
            // 
            // processFoldersButton
            // 
            this.processFoldersButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.processFoldersButton.Image = global::Talvenex.MediaCataloger.Properties.Resources.ExploreFolder_16;
            this.processFoldersButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.processFoldersButton.Location = new System.Drawing.Point(335, 222);
            this.processFoldersButton.Name = "processFoldersButton";
            this.processFoldersButton.Size = new System.Drawing.Size(119, 32);
            this.processFoldersButton.TabIndex = 4;
            this.processFoldersButton.Text = "Process folders";
            this.processFoldersButton.UseVisualStyleBackColor = true;
            this.processFoldersButton.Click += new System.EventHandler(this.processFoldersButton_Click);
            // 
            // removeFoldersButton
            // 
            this.removeFoldersButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.removeFoldersButton.Image = global::Talvenex.MediaCataloger.Properties.Resources.DeleteFolder_16;
            this.removeFoldersButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.removeFoldersButton.Location = new System.Drawing.Point(460, 222);
            this.removeFoldersButton.Name = "removeFoldersButton";
            this.removeFoldersButton.Size = new System.Drawing.Size(119, 32);
            this.removeFoldersButton.TabIndex = 2;
            this.removeFoldersButton.Text = "Remove folders";
            this.removeFoldersButton.UseVisualStyleBackColor = true;
            this.removeFoldersButton.Click += new System.EventHandler(this.removeFoldersButton_Click);
            // 
            // addFolderButton
            // 
            this.addFolderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.addFolderButton.Image = global::Talvenex.MediaCataloger.Properties.Resources.AddFolder_16;
            this.addFolderButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.addFolderButton.Location = new System.Drawing.Point(585, 222);
            this.addFolderButton.Name = "addFolderButton";
            this.addFolderButton.Size = new System.Drawing.Size(105, 32);
            this.addFolderButton.TabIndex = 1;
            this.addFolderButton.Text = "Add folder";
            this.addFolderButton.UseVisualStyleBackColor = true;
            this.addFolderButton.Click += new System.EventHandler(this.addFolderButton_Click);
            // 
            // folderPictureBox
            // 
            this.folderPictureBox.Image = global::Talvenex.MediaCataloger.Properties.Resources.Folder_24;
            this.folderPictureBox.Location = new System.Drawing.Point(15, 280);
            this.folderPictureBox.Name = "folderPictureBox";
            this.folderPictureBox.Size = new System.Drawing.Size(24, 24);
            this.folderPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.folderPictureBox.TabIndex = 5;
            this.folderPictureBox.TabStop = false;
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(585, 280);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(105, 24);
            this.closeButton.TabIndex = 6;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // ManageFoldersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(702, 316);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.folderPictureBox);
            this.Controls.Add(this.processFoldersButton);
            this.Controls.Add(this.folderCountLabel);
            this.Controls.Add(this.removeFoldersButton);
            this.Controls.Add(this.addFolderButton);
            this.Controls.Add(this.foldersListView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(710, 345);
            this.Name = "ManageFoldersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Media Cataloger - Manage Folders";
            ((System.ComponentModel.ISupportInitialize)(this.folderPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
