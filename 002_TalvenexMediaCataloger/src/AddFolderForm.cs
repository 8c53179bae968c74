/*
 * A modal dialog that collects a folder path, a media type and a film information provider, and
 * exposes the three choices through read-only properties. The two combo boxes are bound to every
 * value of their enums in the constructor. OK carries DialogResult.OK and stays disabled until the
 * path holds a non-blank character.
 */
namespace Talvenex.MediaCataloger
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Talvenex.MediaCatalogerLib.MetaInfo.Provider;
    using Talvenex.MediaCatalogerLib.Model;

    /// <summary>
    /// Asks for a new media folder: its location, media type and film information provider.
    /// </summary>
    public class AddFolderForm : Form
    {
        private Label locationLabel;
        private TextBox locationTextBox;
        private Button browseButton;
        private Label mediaTypeLabel;
        private ComboBox mediaTypeComboBox;
        private Label providerLabel;
        private ComboBox providerComboBox;
        private Button okButton;
        private Button cancelButton;

        public AddFolderForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the combo boxes; the properties
            // below cast SelectedItem back to these same enum types.
            mediaTypeComboBox.DataSource = Enum.GetValues(typeof(MediaFileType));
            providerComboBox.DataSource = Enum.GetValues(typeof(VideoMetaInfoProviderEnum));
        }

        public string FolderLocation
        {
            get { return locationTextBox.Text; }
        }

        public MediaFileType FolderMediaType
        {
            get { return (MediaFileType)mediaTypeComboBox.SelectedItem; }
        }

        public VideoMetaInfoProviderEnum FolderInformationProvider
        {
            get { return (VideoMetaInfoProviderEnum)providerComboBox.SelectedItem; }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // The browser opens at the typed path. The text box changes only when the user
                // confirms, and that change raises TextChanged, which updates OK.
                dialog.SelectedPath = locationTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    locationTextBox.Text = dialog.SelectedPath;
            }
        }

        private void locationTextBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only text such as "  " trims to length 0 and keeps OK disabled; the path
            // is not checked for existence.
            okButton.Enabled = locationTextBox.Text.Trim().Length > 0;
        }

        private void InitializeComponent()
        {
            this.locationLabel = new Label();
            this.locationTextBox = new TextBox();
            this.browseButton = new Button();
            this.mediaTypeLabel = new Label();
            this.mediaTypeComboBox = new ComboBox();
            this.providerLabel = new Label();
            this.providerComboBox = new ComboBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();

            this.locationLabel.AutoSize = true;
            this.locationLabel.Location = new Point(12, 15);
            this.locationLabel.Text = "Location";
            this.locationTextBox.Location = new Point(110, 12);
            this.locationTextBox.Name = "locationTextBox";
            this.locationTextBox.Size = new Size(280, 20);
            this.locationTextBox.TextChanged += new EventHandler(this.locationTextBox_TextChanged);
            this.browseButton.Location = new Point(396, 10);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new Size(75, 24);
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new EventHandler(this.browseButton_Click);

            this.mediaTypeLabel.AutoSize = true;
            this.mediaTypeLabel.Location = new Point(12, 47);
            this.mediaTypeLabel.Text = "Media type";
            this.mediaTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mediaTypeComboBox.Location = new Point(110, 44);
            this.mediaTypeComboBox.Name = "mediaTypeComboBox";
            this.mediaTypeComboBox.Size = new Size(150, 21);

            this.providerLabel.AutoSize = true;
            this.providerLabel.Location = new Point(12, 79);
            this.providerLabel.Text = "Information";
            this.providerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.providerComboBox.Location = new Point(110, 76);
            this.providerComboBox.Name = "providerComboBox";
            this.providerComboBox.Size = new Size(150, 21);

            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Location = new Point(315, 112);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 24);
            this.okButton.Text = "OK";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(396, 112);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 24);
            this.cancelButton.Text = "Cancel";

            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(483, 148);
            this.Controls.AddRange(new Control[] { this.locationLabel, this.locationTextBox, this.browseButton, this.mediaTypeLabel,
                this.mediaTypeComboBox, this.providerLabel, this.providerComboBox, this.okButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddFolderForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Manage Folders - Add Folder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
