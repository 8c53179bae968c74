/*
 * Runs a FolderProcessor over each folder in the list, one after another, and shows progress for
 * folders, tasks and files. Loading the form starts the first folder. The step-status callback
 * calls ProcessNextFolder when a folder's last task stops, which chains the folders together.
 * Every processor callback may arrive off the UI thread, so each one re-posts itself through
 * BeginInvoke before it touches any control. The finished and cancelled flags are shared by
 * ProcessNextFolder, the callbacks and the Cancel/Close button. Once cancelled is set, no further
 * folder is started. The progress list is trimmed so it never holds much more than its limit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Talvenex.MediaCatalogerLib;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.TreeProcess;

namespace Talvenex.MediaCataloger
{
	/// <summary>
	/// Process folders form
	/// </summary>
	public class ProcessFoldersForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// List icons.
		/// </summary>
		private enum ProgressIcon
		{
			/// <summary>
			/// Each value is cast to int and used as an image index into progressImageList. Task
			/// maps to index 0 and File to index 1, so the order must match that list.
			/// </summary>
			Task,
			File,
		}
		/// <summary>
		/// Maximum number of displayed list items.
		/// When exceeded, list items are deleted in blocks of <see cref="ProgressListDeleteBlockItemCount"/>.
		/// </summary>
		private const int ProgressListMaxItems = 2000;
		/// <summary>
		/// Number of progress list items to delete as a block.
		/// </summary>
		private const int ProgressListDeleteBlockItemCount = 100;

		private readonly MediaCatalog db;
		private readonly List<MediaFolder> folders;
		/// <summary>
		/// The value starts at -1 so that the first pre-increment in ProcessNextFolder selects
		/// index 0.
		/// </summary>
		private int currentFolder = -1;
		private FolderProcessor currentProcessor = null;
		/// <summary>
		/// This flag is set once the index runs past the end of the list. After that, the button
		/// closes the form without asking for confirmation.
		/// </summary>
		private bool finished = false;
		/// <summary>
		/// This flag stops ProcessNextFolder from starting another folder when a late callback
		/// arrives after a cancel.
		/// </summary>
		private bool cancelled = false;

		#region Form Controls

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label folderLabel;
		private System.Windows.Forms.ProgressBar folderTaskProgressBar;
		private System.Windows.Forms.ProgressBar fileProcessingProgressBar;
		private System.Windows.Forms.Label taskLabel;
		private System.Windows.Forms.ImageList progressImageList;
		private DoubleBufferedListView progressListView;
		private System.Windows.Forms.PictureBox folderPictureBox;
		private System.Windows.Forms.ColumnHeader chMessage;
		private System.Windows.Forms.Button cancelCloseButton;
		private System.Windows.Forms.PictureBox workingPictureBox;
		private System.Windows.Forms.Label fileProcessingLabel;
		#endregion Form Controls

		/// <summary>
		/// Process folders.
		/// </summary>
		/// <param name="db">Database</param>
		/// <param name="folders">List of folders to process.</param>
		public ProcessFoldersForm(MediaCatalog db, List<MediaFolder> folders)
		{
			this.db = db;
			this.folders = folders;

			InitializeComponent();
			// A step of 1 makes each PerformStep call count one task or one file.
			this.folderTaskProgressBar.Step = 1;
			this.fileProcessingProgressBar.Step = 1;
		}

		/// <summary>
		/// On form load start processing first folder.
		/// </summary>
		private void ProcessFoldersForm_Load(object sender, EventArgs e)
		{
			ProcessNextFolder();
		}

		/// <summary>
		/// Process next folder in the <see cref="folders"/> list.
		/// When the list is finished, report completion.
		/// </summary>
		private void ProcessNextFolder()
		{
			if (this.cancelled) { return; }

			if (!this.finished)
			{
				// Example: with 3 folders, successive calls select indexes 0, 1 and 2. The fourth
				// call reaches 3, which is not less than 3, so processing is finished. An empty
				// list finishes as soon as the form loads.
				if (++this.currentFolder < this.folders.Count)
				{
					this.folderLabel.Text = string.Format("Folder {0}/{1}", this.currentFolder + 1, this.folders.Count);
					var f = new FolderProcessor(this.db, this.folders[this.currentFolder]);
					// The handlers are attached before Process is called so that no early callback
					// is missed.
					f.OnProcessStepStatus += this.Processor_OnProcessStepStatus;
					f.OnFileProcessedProgress += this.Processor_OnFileProcessedProgress;
					f.OnFileOperation += this.Processor_OnFileOperation;
					this.currentProcessor = f;
					this.fileProcessingProgressBar.Value = 0;
					f.Process();
					// This return skips the completion message. The next folder is started from
					// Processor_OnProcessStepStatus when the last task stops.
					return;
				}
				else
				{
					this.finished = true;
					this.workingPictureBox.Visible = false;
				}
			}

			if (this.finished)
			{
				Program.ShowMessageBox("Process finished", MessageBoxIcon.Information);
				this.cancelCloseButton.Text = "Close";
			}
		}

		/// <summary>
		/// <see cref="FolderProcessor.OnProcessStepStatus"/> callback.
		/// </summary>
		/// <param name="name">Status name.</param>
		/// <param name="stop">If false status start; otherwise status stop.</param>
		/// <param name="index">Current task number, from 1.</param>
		/// <param name="total">Number of tasks.</param>
		private void Processor_OnProcessStepStatus(string name, bool stop, int index, int total)
		{
			if (this.InvokeRequired)
			{
				// This queues the same call with the same arguments on the UI thread, then
				// returns.
				this.BeginInvoke(new FolderProcessor.OnProcessStepStatusCb(this.Processor_OnProcessStepStatus), name, stop, index, total);
				return;
			}
			this.taskLabel.Text = string.Format("Task {0}/{1}", index, total);
			// The task bar is sized once, on the first folder's first task start, using that
			// folder's task count for every folder. Example: 4 folders reporting 5 tasks gives a
			// maximum of 20, and each task stop adds one step.
			if ((this.currentFolder == 0) && (index == 1) && !stop)
			{
				this.fileProcessingProgressBar.Value = 0;
				this.folderTaskProgressBar.Value = 0;
				this.folderTaskProgressBar.Maximum = this.folders.Count * total;
			}
			if (stop)
			{
				this.folderTaskProgressBar.PerformStep();
			}
			var text = string.Format("{0}: {1} ({2}/{3})", stop ? "STOP" : "START", name, index, total);
			this.AddProgressListItem(ProgressIcon.Task, text);
			// Only the stop of the last task moves on to the next folder. The start of the last
			// task does not.
			if (index == total)
			{
				if (stop)
				{
					this.ProcessNextFolder();
				}
			}
		}

		/// <summary>
		/// <see cref="FolderProcessor.OnFileOperation"/> callback.
		/// </summary>
		/// <param name="operation">File operation name.</param>
		/// <param name="path">Full file path.</param>
		private void Processor_OnFileOperation(FolderProcessor.FileOperation operation, string path)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new FolderProcessor.OnFileOperationCb(this.Processor_OnFileOperation), operation, path);
				return;
			}
			var fileName = Path.GetFileName(path);
			var text = string.Format("{0}: {1}", operation.ToString(), fileName);
			this.AddProgressListItem(ProgressIcon.File, text);
		}

		/// <summary>
		/// <see cref="FolderProcessor.OnFileProcessedProgress"/> callback.
		/// </summary>
		/// <param name="index">Current file index.</param>
		/// <param name="total">Total files to process.</param>
		private void Processor_OnFileProcessedProgress(int index, int total)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new FolderProcessor.OnFileProcessedProgressCb(this.Processor_OnFileProcessedProgress), index, total);
				return;
			}
			if (index == 1)
			{
				// The maximum is taken from each folder's first file callback. ProcessNextFolder
				// has already reset the bar's value to 0.
				this.fileProcessingProgressBar.Maximum = total;
			}
			this.fileProcessingLabel.Text = string.Format("File {0}/{1}", index, total);
			this.fileProcessingProgressBar.PerformStep();
		}

		/// <summary>
		/// Insert list item at top and optionally delete excess items.
		/// </summary>
		/// <param name="icon">List icon type.</param>
		/// <param name="text">List item text.</param>
		private void AddProgressListItem(ProgressIcon icon, string text)
		{
			// Inserting at position 0 keeps the newest message at the top, so the oldest messages
			// sit at the end, where trimming removes them.
			this.progressListView.Items.Insert(0, text, (int)icon);

			// Example: inserting the 2001st item triggers a trim down to 1900 items, which removes
			// the 101 oldest. Trimming therefore happens about once per 100 insertions.
			// BeginUpdate and EndUpdate hold back redrawing during the batch.
			if (this.progressListView.Items.Count > ProgressListMaxItems)
			{
				this.progressListView.BeginUpdate();
				while (this.progressListView.Items.Count > (ProgressListMaxItems - ProgressListDeleteBlockItemCount))
				{
					this.progressListView.Items.RemoveAt(this.progressListView.Items.Count - 1);
				}
				this.progressListView.EndUpdate();
			}
		}

		/// <summary>
		/// Adjust list message column width when control resizes to avoid horizontal scroll.
		/// </summary>
		private void progressListView_Resize(object sender, System.EventArgs e)
		{
			// Leaving four scroll bar widths of margin keeps the single column narrower than the
			// list.
			this.chMessage.Width = this.progressListView.Width - (4 * SystemInformation.VerticalScrollBarWidth);
		}

		/// <summary>
		/// Confirm cancellation of <see cref="FolderProcessor.Process"/>.
		/// Close form when operation completed.
		/// </summary>
		private void cancelCloseButton_Click(object sender, System.EventArgs e)
		{
			if (!this.finished)
			{
				var result = Program.ShowMessageBox("Do you want to cancel ongoing operations?", MessageBoxIcon.Question, MessageBoxButtons.YesNo);
				// Answering No leaves processing running and the form open.
				if (result == DialogResult.No) { return; }

				// The flag is set before Cancel, so a callback arriving afterwards cannot start
				// another folder.
				this.cancelled = true;
				if (this.currentProcessor != null)
				{
					this.Cursor = Cursors.WaitCursor;
					this.currentProcessor.Cancel();
					this.Cursor = Cursors.Default;
					this.workingPictureBox.Visible = false;
					Program.ShowMessageBox("Operation cancelled", MessageBoxIcon.Warning);
				}
			}
			// Setting DialogResult closes the form when it is shown as a dialog. This happens both
			// after a confirmed cancel and after processing has finished.
			this.DialogResult = DialogResult.OK;
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessFoldersForm));
			this.fileProcessingLabel = new System.Windows.Forms.Label();
			this.folderLabel = new System.Windows.Forms.Label();
			this.folderTaskProgressBar = new System.Windows.Forms.ProgressBar();
			this.fileProcessingProgressBar = new System.Windows.Forms.ProgressBar();
			this.taskLabel = new System.Windows.Forms.Label();
			this.progressImageList = new System.Windows.Forms.ImageList(this.components);
			this.progressListView = new Talvenex.MediaCataloger.DoubleBufferedListView();
			this.chMessage = new System.Windows.Forms.ColumnHeader();
			this.cancelCloseButton = new System.Windows.Forms.Button();
			this.workingPictureBox = new System.Windows.Forms.PictureBox();
			this.folderPictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.workingPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.folderPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// fileProcessingLabel
			// 
			this.fileProcessingLabel.AutoSize = true;
			this.fileProcessingLabel.Location = new System.Drawing.Point(13, 69);
			this.fileProcessingLabel.Name = "fileProcessingLabel";
			this.fileProcessingLabel.Size = new System.Drawing.Size(23, 13);
			this.fileProcessingLabel.TabIndex = 3;
			this.fileProcessingLabel.Text = "File";
			// 
			// folderLabel
			// 
			this.folderLabel.AutoSize = true;
			this.folderLabel.Location = new System.Drawing.Point(12, 21);
			this.folderLabel.Name = "folderLabel";
			this.folderLabel.Size = new System.Drawing.Size(36, 13);
			this.folderLabel.TabIndex = 0;
			this.folderLabel.Text = "Folder";
			// 
			// folderTaskProgressBar
			// 
			this.folderTaskProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.folderTaskProgressBar.Location = new System.Drawing.Point(15, 37);
			this.folderTaskProgressBar.Name = "folderTaskProgressBar";
			this.folderTaskProgressBar.Size = new System.Drawing.Size(447, 18);
			this.folderTaskProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.folderTaskProgressBar.TabIndex = 1;
			// 
			// fileProcessingProgressBar
			// 
			this.fileProcessingProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fileProcessingProgressBar.Location = new System.Drawing.Point(15, 85);
			this.fileProcessingProgressBar.Name = "fileProcessingProgressBar";
			this.fileProcessingProgressBar.Size = new System.Drawing.Size(447, 18);
			this.fileProcessingProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.fileProcessingProgressBar.TabIndex = 2;
			// 
			// taskLabel
			// 
			this.taskLabel.AutoSize = true;
			this.taskLabel.Location = new System.Drawing.Point(245, 21);
			this.taskLabel.Name = "taskLabel";
			this.taskLabel.Size = new System.Drawing.Size(31, 13);
			this.taskLabel.TabIndex = 4;
			this.taskLabel.Text = "Task";
			// 
			// progressImageList
			// 
			this.progressImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("progressImageList.ImageStream")));
			this.progressImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.progressImageList.Images.SetKeyName(0, "folder-explore_16.png");
			this.progressImageList.Images.SetKeyName(1, "file_16.png");
			// 
			// progressListView
			// 
			this.progressListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chMessage});
			this.progressListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.progressListView.Location = new System.Drawing.Point(16, 122);
			this.progressListView.Name = "progressListView";
			this.progressListView.Size = new System.Drawing.Size(446, 171);
			this.progressListView.SmallImageList = this.progressImageList;
			this.progressListView.TabIndex = 5;
			this.progressListView.UseCompatibleStateImageBehavior = false;
			this.progressListView.View = System.Windows.Forms.View.Details;
			this.progressListView.Resize += new System.EventHandler(this.progressListView_Resize);
			// 
			// chMessage
			// 
			this.chMessage.Text = "Message";
			this.chMessage.Width = 350;
			// 
			// cancelCloseButton
			// 
			this.cancelCloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelCloseButton.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.cancelCloseButton.Location = new System.Drawing.Point(387, 309);
			this.cancelCloseButton.Name = "cancelCloseButton";
			this.cancelCloseButton.Size = new System.Drawing.Size(75, 24);
			this.cancelCloseButton.TabIndex = 7;
			this.cancelCloseButton.Text = "Cancel";
			this.cancelCloseButton.UseVisualStyleBackColor = true;
			this.cancelCloseButton.Click += new System.EventHandler(this.cancelCloseButton_Click);
			// 
			// workingPictureBox
			// 
			this.workingPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.workingPictureBox.Image = global::Talvenex.MediaCataloger.Properties.Resources.AjaxLoaderAnimation;
			this.workingPictureBox.Location = new System.Drawing.Point(54, 305);
			this.workingPictureBox.Name = "workingPictureBox";
			this.workingPictureBox.Size = new System.Drawing.Size(32, 32);
			this.workingPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.workingPictureBox.TabIndex = 8;
			this.workingPictureBox.TabStop = false;
			// 
			// folderPictureBox
			// 
			this.folderPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.folderPictureBox.Image = global::Talvenex.MediaCataloger.Properties.Resources.Folder_24;
			this.folderPictureBox.Location = new System.Drawing.Point(15, 309);
			this.folderPictureBox.Name = "folderPictureBox";
			this.folderPictureBox.Size = new System.Drawing.Size(24, 24);
			this.folderPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.folderPictureBox.TabIndex = 6;
			this.folderPictureBox.TabStop = false;
			// 
			// ProcessFoldersForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(474, 345);
			this.ControlBox = false;
			this.Controls.Add(this.workingPictureBox);
			this.Controls.Add(this.cancelCloseButton);
			this.Controls.Add(this.folderPictureBox);
			this.Controls.Add(this.progressListView);
			this.Controls.Add(this.taskLabel);
			this.Controls.Add(this.fileProcessingLabel);
			this.Controls.Add(this.fileProcessingProgressBar);
			this.Controls.Add(this.folderTaskProgressBar);
			this.Controls.Add(this.folderLabel);
			this.Cursor = System.Windows.Forms.Cursors.AppStarting;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(482, 374);
			this.Name = "ProcessFoldersForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Manage Folders - Process Folders";
			this.Load += new System.EventHandler(this.ProcessFoldersForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.workingPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.folderPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
