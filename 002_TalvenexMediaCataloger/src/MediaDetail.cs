/*
 * Shows one video file or one audio album as a poster or cover, a title, quality and rating
 * pictures, and a read-only block of text. Each ShowDetails call rebuilds the text from scratch
 * and sets every picture box, so nothing from the previous entity stays. For a file with film
 * information, the video overload loads the director through Database, which must be set by then.
 * The film being shown is kept in a field so that a poster click can open PosterForm; showing an
 * album or a file without film information clears it.
 */
namespace Talvenex.MediaCataloger
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Talvenex.MediaCatalogerLib.Model;
    using Talvenex.MediaCatalogerLib.Model.Files;
    using Talvenex.MediaCatalogerLib.Model.Meta;
    using Talvenex.MediaCatalogerLib.Model.Tracks;
    using Talvenex.MediaCataloger.Properties;

    /// <summary>
    /// The main window's right-hand pane: the details of the selected video file or album, with
    /// its poster or cover. Clicking a video's poster opens it in the poster window.
    /// </summary>
    public class MediaDetail : UserControl
    {
        private PictureBox posterPictureBox;
        private Label titleLabel;
        private PictureBox qualityPictureBox;
        private PictureBox ratingPictureBox;
        private TextBox detailsTextBox;
        /// <summary>
        /// Null while an album or a file without film information is shown, which makes a poster
        /// click do nothing.
        /// </summary>
        private VideoFileMetaInfo shownFilm;

        /// <summary>
        /// The catalog the shown entities come from; a film's director is loaded through it.
        /// </summary>
        public MediaCatalog Database { get; set; }

        public MediaDetail()
        {
            InitializeComponent();
        }

        public void ShowDetails(VideoFile file)
        {
            VideoFileMetaInfo meta = file.VideoMetaInfo;
            shownFilm = meta;
            StringWriter text = new StringWriter();
            text.WriteLine("File: {0}", file.NameWithExtension);
            text.WriteLine("Folder: {0}", file.Location);
            text.WriteLine("Size: {0}", FormatHelper.FormatSize(file.Size, true));
            text.WriteLine("Duration: {0}", FormatHelper.FormatDuration(file.Duration, true));
            VideoTrackInfo video = file.VideoTrack;
            text.WriteLine("Video: {0} {1}x{2}, {3}", video.Format, video.Width, video.Height, FormatHelper.FormatBitrate(video.Bitrate));
            foreach (AudioTrackInfo audio in file.AudioTracks)
            {
                text.WriteLine("Audio: {0}, {1} channels, {2}, {3}, language {4}", audio.Format, audio.ChannelCount,
                    FormatHelper.FormatSamplingRate(audio.SamplingRate), FormatHelper.FormatBitrate(audio.Bitrate), audio.Language.ISO639_1_Code);
            }
            // Joins the subtitle language codes with commas; a file with no subtitle tracks gets
            // nothing after the colon.
            text.WriteLine("Subtitles: {0}", string.Join(", ", file.SubtitleTracks.Select(x => x.ISO639_1_Code)));

            // The picture is found by the quality's enum name, e.g. QT720p. GetObject gives null
            // for a name with no resource, and that leaves the box empty.
            qualityPictureBox.Image = (Image)Resources.ResourceManager.GetObject(video.Quality.ToString());
            // Cleared first so that a file without film information shows no rating or poster left
            // over from the previous selection.
            ratingPictureBox.Image = null;
            posterPictureBox.Image = null;
            titleLabel.Text = file.Name;
            if (meta != null)
            {
                // Director is not lazy-loaded, so it is loaded here.
                Database.Entry(meta).Reference(x => x.Director).Load();
                titleLabel.Text = string.Format("{0} ({1})", meta.Title, meta.Year);
                ratingPictureBox.Image = RatingImage(meta.Rating);
                posterPictureBox.Image = meta.Poster.PosterImage;
                text.WriteLine();
                // The director can still be null after loading, and then an empty name is written.
                text.WriteLine("Director: {0}", meta.Director != null ? meta.Director.Name : string.Empty);
                text.WriteLine("Actors: {0}", string.Join(", ", meta.Actors.Select(x => x.Name)));
                text.WriteLine("Genres: {0}", string.Join(", ", meta.Genres.Select(x => x.Name)));
                text.WriteLine("Length: {0} min", meta.DurationMinutes);
                text.WriteLine("Rating: {0}", meta.Rating);
                text.WriteLine();
                text.WriteLine(meta.Synopsis);
            }
            detailsTextBox.Text = text.ToString();
        }

        public void ShowDetails(AudioAlbumMetaInfo album)
        {
            // Clearing the film keeps a click on an album cover from opening the poster window.
            shownFilm = null;
            StringWriter text = new StringWriter();
            text.WriteLine("Artist: {0}", album.Artist);
            text.WriteLine("Album: {0}", album.Album);
            text.WriteLine("Genre: {0}", album.Genre.Name);
            text.WriteLine("Year: {0}", album.Year);
            text.WriteLine("Size: {0}", FormatHelper.FormatSize(album.Size, true));
            text.WriteLine("Duration: {0}", FormatHelper.FormatDuration(album.Duration, true));
            text.WriteLine("Bitrate: {0}", FormatHelper.FormatBitrate(album.Bitrate));
            text.WriteLine();
            // Tracks are listed by their Index, whatever order AudioFiles holds them in. The
            // format "00" pads the number, so track 3 shows as 03.
            foreach (AudioFile track in album.AudioFiles.OrderBy(x => x.Index))
            {
                text.WriteLine("{0:00}. {1}  ({2}, {3}, {4})", track.Index, track.Title, FormatHelper.FormatDuration(track.Duration, true),
                    FormatHelper.FormatBitrate(track.AudioTrack.Bitrate), FormatHelper.FormatSamplingRate(track.AudioTrack.SamplingRate));
            }

            titleLabel.Text = string.Format("{0} - {1}", album.Artist, album.Album);
            qualityPictureBox.Image = null;
            ratingPictureBox.Image = null;
            posterPictureBox.Image = album.Cover.CoverImage;
            detailsTextBox.Text = text.ToString();
        }

        /// <summary>
        /// The disabled stars, covered from the left by the stars in the rating's share of 10.
        /// </summary>
        private static Image RatingImage(float rating)
        {
            // Draws on a new bitmap built from the disabled-star resource, not on the resource
            // image itself.
            Bitmap stars = new Bitmap(Resources.RatingDisabledStars);
            // A rating above 10 counts as 10. For example, a 200-pixel-wide image and a rating of
            // 7.46 give 200 * 7.46 / 10 = 149.2, which truncates to 149 lit pixels.
            int width = (int)(stars.Width * Math.Min(rating, 10) / 10);
            using (Graphics graphics = Graphics.FromImage(stars))
            {
                var part = new Rectangle(0, 0, width, stars.Height);
                // The same rectangle is used as source and destination, so only the left part is
                // overwritten, pixel for pixel, with the lit stars.
                graphics.DrawImage(Resources.RatingStars, part, part, GraphicsUnit.Pixel);
            }
            return stars;
        }

        private void posterPictureBox_Click(object sender, EventArgs e)
        {
            // Both are needed: the film supplies the provider address and the picture box supplies
            // the image to enlarge.
            if (shownFilm == null || posterPictureBox.Image == null)
                return;
            using (var form = new PosterForm(shownFilm.VideoMetaInfoProviderUrl, posterPictureBox.Image))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// The title, quality, rating and text controls are placed from the standard poster size
        /// constants, so changing those constants moves them too.
        /// </summary>
        private void InitializeComponent()
        {
            this.posterPictureBox = new PictureBox();
            this.titleLabel = new Label();
            this.qualityPictureBox = new PictureBox();
            this.ratingPictureBox = new PictureBox();
            this.detailsTextBox = new TextBox();
            this.SuspendLayout();

            this.posterPictureBox.BackColor = SystemColors.AppWorkspace;
            this.posterPictureBox.Cursor = Cursors.Hand;
            this.posterPictureBox.Location = new Point(8, 8);
            this.posterPictureBox.Name = "posterPictureBox";
            this.posterPictureBox.Size = new Size(MediaCatalogerConstants.StandardPosterWidth, MediaCatalogerConstants.StandardPosterHeight);
            this.posterPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.posterPictureBox.Click += new EventHandler(this.posterPictureBox_Click);

            this.titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.titleLabel.Font = new Font(this.Font.FontFamily, 11F, FontStyle.Bold);
            this.titleLabel.Location = new Point(MediaCatalogerConstants.StandardPosterWidth + 16, 8);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(320, 40);

            this.qualityPictureBox.Location = new Point(MediaCatalogerConstants.StandardPosterWidth + 16, 56);
            this.qualityPictureBox.Name = "qualityPictureBox";
            this.qualityPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;

            this.ratingPictureBox.Location = new Point(MediaCatalogerConstants.StandardPosterWidth + 16, 88);
            this.ratingPictureBox.Name = "ratingPictureBox";
            this.ratingPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;

            this.detailsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.detailsTextBox.Location = new Point(8, MediaCatalogerConstants.StandardPosterHeight + 16);
            this.detailsTextBox.Multiline = true;
            this.detailsTextBox.Name = "detailsTextBox";
            this.detailsTextBox.ReadOnly = true;
            this.detailsTextBox.ScrollBars = ScrollBars.Vertical;
            this.detailsTextBox.Size = new Size(434, 330);

            this.Controls.Add(this.posterPictureBox);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.qualityPictureBox);
            this.Controls.Add(this.ratingPictureBox);
            this.Controls.Add(this.detailsTextBox);
            this.Name = "MediaDetail";
            this.Size = new Size(450, 506);
            this.ResumeLayout(false);
        }
    }
}
