/*
 * Fills a tiled list with either video files or audio albums, giving each a title line and two
 * detail lines that match the three columns the constructor adds. Each Fill clears the old items
 * between BeginUpdate and EndUpdate, so the list holds only the last set given and redraws once.
 */
namespace Talvenex.MediaCataloger
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Talvenex.MediaCatalogerLib.Model.Files;
    using Talvenex.MediaCatalogerLib.Model.Meta;

    /// <summary>
    /// The main window's list of search results: one tile per video file or album, with the
    /// entity in the item's Tag.
    /// </summary>
    internal class MediaCatalogerListView : DoubleBufferedListView
    {
        public MediaCatalogerListView()
        {
            // Tile view shows the item text and one line per further column.
            this.Columns.AddRange(new[] { new ColumnHeader(), new ColumnHeader(), new ColumnHeader() });
        }

        public void Fill(IEnumerable<VideoFile> files)
        {
            BeginUpdate();
            Items.Clear();
            foreach (VideoFile file in files)
            {
                VideoFileMetaInfo meta = file.VideoMetaInfo;
                // A file with film information shows its title and year, e.g. "Heat (1995)"; a
                // file without it shows its file name.
                var item = new ListViewItem(meta != null ? string.Format("{0} ({1})", meta.Title, meta.Year) : file.Name);
                item.SubItems.Add(file.NameWithExtension);
                // Drops the first two characters of the quality's name, so QT1080p shows as 1080p.
                item.SubItems.Add(string.Format("{0}  |  {1}  |  {2}", file.VideoTrack.Quality.ToString().Substring(2),
                    FormatHelper.FormatDuration(file.Duration, false), FormatHelper.FormatSize(file.Size, true)));
                item.Tag = file;
                Items.Add(item);
            }
            EndUpdate();
        }

        public void Fill(IEnumerable<AudioAlbumMetaInfo> albums)
        {
            BeginUpdate();
            Items.Clear();
            foreach (AudioAlbumMetaInfo album in albums)
            {
                var item = new ListViewItem(string.Format("{0} - {1}", album.Artist, album.Album));
                // Each album needs a genre, since its Name is read without a null check. This line
                // reads e.g. "Rock  |  1999".
                item.SubItems.Add(string.Format("{0}  |  {1}", album.Genre.Name, album.Year));
                item.SubItems.Add(string.Format("{0} tracks  |  {1}  |  {2}", album.AudioFiles.Count,
                    FormatHelper.FormatDuration(album.Duration, false), FormatHelper.FormatSize(album.Size, true)));
                item.Tag = album;
                Items.Add(item);
            }
            EndUpdate();
        }
    }
}
