/*
 * Walks a folder tree and imports new media files into the catalog. Each file not yet stored for
 * the folder's media type gets a MediaFile in its Tag, and the file-processed event is then
 * raised. For each folder, PreprocessFolder runs, the children are visited, PostprocessFolder
 * runs, and the tagged files are added and saved once per folder. Create picks the video or audio
 * subclass from the folder's media type. Once cancelled, later visits return at once.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;

using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    abstract class AFileProcessorTreeVisitor : ATreeVisitor
    {
        public delegate void OnFileProcessedCb(TreeFileItem fileItem);

        private OnFileProcessedCb onFileProcessedCb = null;
        public event OnFileProcessedCb OnFileProcessed
        {
            add
            {
                onFileProcessedCb += value;
            }
            remove
            {
                // Removing a handler is skipped when no handler is registered.
                if (onFileProcessedCb != null)
                {
                    onFileProcessedCb -= value;
                }
            }
        }
        
        protected readonly MediaCatalog db;
        protected readonly MediaFolder folder;

        protected abstract void PreprocessFolder(TreeFolderItem folderItem);

        protected abstract void PostprocessFolder(TreeFolderItem folderItem);

        /// <summary>
        /// Any exception from creating the file or from the callback is swallowed, so one bad file
        /// doesn't stop the walk; on failure no new Tag is assigned.
        /// </summary>
        public override void Visit(TreeFileItem fileItem)
        {
            if (IsCancelled)
            {
                return;
            }

            try
            {
                // Files already in the catalog get no new Tag, so only new files are added when
                // their folder is saved.
                if (!db.ExistsMediaFile(folder.MediaType, fileItem.Path))
                {
                    fileItem.Tag = MediaFile.Create(db, folder, fileItem.Path);
                }

                if (onFileProcessedCb != null)
                {
                    onFileProcessedCb(fileItem);
                }
            }
            catch { }
        }

        public override void Visit(TreeFolderItem folderItem)
        {
            if (IsCancelled)
            {
                return;
            }

            // PostprocessFolder runs after the children are visited, so subclasses see the new
            // MediaFiles already in the children's Tags.
            PreprocessFolder(folderItem);
            folderItem.Children.ForEach(x => x.Accept(this));
            PostprocessFolder(folderItem);

            // Only direct children are collected; files of subfolders were saved during their own
            // folder visit.
            List<MediaFile> files = folderItem.Children.Select(x => x.Tag).OfType<MediaFile>().ToList();
            if (files.Count == 0)
            {
                return;
            }
            try
            {
                files.ForEach(x => x.Add(db));
                // Validation and update failures are written to the trace and the folder's unsaved
                // records are dropped from the context, so later folders still save.
                db.SaveChanges();
            }
            catch (DbEntityValidationException exc)
            {
                Trace.TraceError("--------------------------------------------");
                foreach (DbEntityValidationResult result in exc.EntityValidationErrors)
                {
                    foreach (DbValidationError error in result.ValidationErrors)
                    {
                        Trace.TraceError("ERROR - {0}|{1}: {2}", error.PropertyName, result.Entry.GetType().ToString(), error.ErrorMessage);
                    }
                }
                Trace.TraceError("--------------------------------------------");
                db.ChangeTracker.Entries().Where(x => x.State == EntityState.Added).ToList().ForEach(x => x.State = EntityState.Detached);
            }
            catch (DbUpdateException exc)
            {
                Trace.TraceError("--------------------------------------------");
                foreach (DbEntityEntry result in exc.Entries)
                {
                    Trace.TraceError("ERROR - {0}|{1}: {2}", result.State.ToString(), result.Entity.GetType().ToString(), exc.Message);
                }
                db.ChangeTracker.Entries().Where(x => x.State == EntityState.Added).ToList().ForEach(x => x.State = EntityState.Detached);
            }
        }

        protected AFileProcessorTreeVisitor(MediaCatalog db, MediaFolder folder)
        {
            this.db = db;
            this.folder = folder;
        }

        public static AFileProcessorTreeVisitor Create(MediaCatalog db, MediaFolder folder)
        {
            AFileProcessorTreeVisitor processor = null;
            // Any media type other than video or audio leaves the processor null.
            switch (folder.MediaType)
            {
                case MediaFileType.Video:
                    processor = new VideoFileProcessorTreeVisitor(db, folder);
                    break;
                case MediaFileType.Audio:
                    processor = new AudioFileProcessorTreeVisitor(db, folder);
                    break;
            }

            return processor;
        }
    }
}
