/*
 * Folder-import visitors for video and audio. The video visitor adds no folder steps. The audio
 * visitor runs after a folder's files are tagged: it merges their track tags into one album,
 * reuses a stored album with the same artist and album name, and assigns that album to each new
 * audio file of the folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;

using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;
using Talvenex.MediaCatalogerLib.Model.Meta;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    class VideoFileProcessorTreeVisitor : AFileProcessorTreeVisitor
    {
        protected override void PreprocessFolder(TreeFolderItem folderItem)
        { }

        protected override void PostprocessFolder(TreeFolderItem folderItem)
        { }

        public VideoFileProcessorTreeVisitor(MediaCatalog db, MediaFolder folder)
            : base(db, folder)
        { }
    }

    class AudioFileProcessorTreeVisitor : AFileProcessorTreeVisitor
    {
        protected override void PreprocessFolder(TreeFolderItem folderItem)
        { }

        protected override void PostprocessFolder(TreeFolderItem folderItem)
        {
            List<AudioFile> files = folderItem.Children.Select(x => x.Tag).OfType<AudioFile>().ToList();
            if (files.Count == 0)
            {
                return;
            }

            // Files without track tags are left out of the merge but still receive the album.
            List<AudioFileMetaInfo> trackInfos = files.Select(x => x.AlbumTrackInfo).Where(x => x != null).ToList();
            AudioAlbumMetaInfo albumInfo = new AudioAlbumMetaInfo(db, trackInfos);
            // get or store albumInfo
            AudioAlbumMetaInfo aInfo = db.Albums.FirstOrDefault(x => x.Artist.Equals(albumInfo.Artist) && x.Album.Equals(albumInfo.Album));
            if (aInfo != null)
            {
                albumInfo = aInfo;
            }
            files.ForEach(x => x.AlbumInfo = albumInfo);
        }

        public AudioFileProcessorTreeVisitor(MediaCatalog db, MediaFolder folder)
            : base(db, folder)
        { }
    }
}
