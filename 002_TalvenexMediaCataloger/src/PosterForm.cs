/*
 * Shows one poster image with a link that opens the related video page in the default web browser.
 * The constructor puts the image in a stretched picture box and stores the page address in the
 * link label's Tag, where the click handler reads it back. The resize handler keeps the picture
 * box at the standard poster aspect ratio, but never taller than the space above the link.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Talvenex.MediaCatalogerLib.Model;

namespace Talvenex.MediaCataloger
{
	/// <summary>
	/// Show poster image for a video.
	/// </summary>
	public class PosterForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox posterPictureBox;
		private System.Windows.Forms.LinkLabel posterUrlLinkLabel;
		private System.Windows.Forms.Button closeButton;

		/// <summary>
		/// Show a poster image with a link to the video page.
		/// </summary>
		/// <param name="url">Video page address.</param>
		/// <param name="posterImage">Poster image.</param>
		public PosterForm(string url, Image posterImage)
		{
			this.InitializeComponent();
			this.posterPictureBox.Image = posterImage;
			// The address is kept in the link's Tag rather than a field, so the click handler
			// reads it from there. A null or empty value makes clicking the link do nothing.
			this.posterUrlLinkLabel.Tag = url;
		}

		/// <summary>
		/// Open video page on external web browser.
		/// </summary>
		private void posterUrlLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				var url = this.posterUrlLinkLabel.Tag as string;
				Uri uri;
				// Only absolute http or https addresses reach Process.Start. Relative text and any
				// other scheme are ignored without a message.
				if (!string.IsNullOrEmpty(url)
					&& Uri.TryCreate(url, UriKind.Absolute, out uri)
					&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				{
					Process.Start(url);
				}
			}
			catch (Exception)
			{
			}
			// Any exception from starting the browser is swallowed above, so this reset of the
			// cursor always runs.
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Resize picture control to fit its parent control without black gap.
		/// </summary>
		private void PosterForm_Resize(object sender, EventArgs e)
		{
			// Resize picture box height to keep the poster aspect ratio within the available space.
			var height = this.posterPictureBox.Width * MediaCatalogerConstants.StandardPosterHeight / MediaCatalogerConstants.StandardPosterWidth;
			// The height wanted for the full width is capped by the room between the top of the
			// picture box and the top of the link. With the designer layout this room is 615 - 12
			// = 603 pixels, so the poster cannot overlap the link.
			var space = this.posterUrlLinkLabel.Top - this.posterPictureBox.Top;
			this.posterPictureBox.Height = Math.Min(height, space);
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
			this.posterUrlLinkLabel = new System.Windows.Forms.LinkLabel();
			this.posterPictureBox = new System.Windows.Forms.PictureBox();
			this.closeButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.posterPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// posterUrlLinkLabel
			// 
			this.posterUrlLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.posterUrlLinkLabel.AutoSize = true;
			this.posterUrlLinkLabel.Location = new System.Drawing.Point(12, 615);
			this.posterUrlLinkLabel.Name = "posterUrlLinkLabel";
			this.posterUrlLinkLabel.Size = new System.Drawing.Size(183, 13);
			this.posterUrlLinkLabel.TabIndex = 1;
			this.posterUrlLinkLabel.TabStop = true;
			this.posterUrlLinkLabel.Text = "See video information in web browser";
			this.posterUrlLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.posterUrlLinkLabel_LinkClicked);
			// 
			// posterPictureBox
			// 
			this.posterPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
			this.posterPictureBox.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.posterPictureBox.Location = new System.Drawing.Point(12, 12);
			this.posterPictureBox.Name = "posterPictureBox";
			this.posterPictureBox.Size = new System.Drawing.Size(406, 600);
			this.posterPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.posterPictureBox.TabIndex = 0;
			this.posterPictureBox.TabStop = false;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(343, 648);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 2;
			this.closeButton.Text = "Close";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// PosterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(432, 683);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.posterUrlLinkLabel);
			this.Controls.Add(this.posterPictureBox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(220, 356);
			this.Name = "PosterForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Media Cataloger - Poster Image";
			this.Resize += new System.EventHandler(this.PosterForm_Resize);
			((System.ComponentModel.ISupportInitialize)(this.posterPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
