/*
 * Synchronises a catalog folder with the disk on a background thread in four steps: build a tree
 * of matching files under the folder location, list them, remove catalog files no longer found,
 * and add new ones. Each step runs a visitor over the shared tree root, and the current visitor is
 * kept so Cancel can stop it mid-walk. Progress goes out through three events. Callers call
 * Process once and may then poll IsFinished or call Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using Talvenex.MediaCatalogerLib.Model;
using Talvenex.MediaCatalogerLib.Model.Files;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    public class FolderProcessor : ICancelable
    {
        /// <summary>
        /// stop is false when a step begins and true when it ends; index is the step number, and
        /// every shown call passes a total of 4.
        /// </summary>
        public delegate void OnProcessStepStatusCb(string name, bool stop, int index, int total);
        public delegate void OnFileOperationCb(FileOperation operation, string path);
        public delegate void OnFileProcessedProgressCb(int index, int total);

        public enum FileOperation
        {
            Add, Skip, Remove,
        }

        public event OnProcessStepStatusCb OnProcessStepStatus;
        public event OnFileOperationCb OnFileOperation;
        public event OnFileProcessedProgressCb OnFileProcessedProgress;

        readonly TreeFolderItem treeRoot;
        readonly MediaCatalog db;
        readonly MediaFolder folder;

        ICancelable currentVisitor = null;
        Thread thread = null;
        bool cancelled;

        /// <summary>
        /// True before Process is called and again once the worker thread has stopped.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return thread == null
                    || thread.ThreadState == System.Threading.ThreadState.Stopped;
            }
        }
        public bool IsCancelled { get { return cancelled; } }

        /// <summary>
        /// Sets the flag checked between steps, stops the running visitor, then blocks until the
        /// worker thread exits.
        /// </summary>
        public void Cancel()
        {
            cancelled = true;

            if (currentVisitor != null)
                currentVisitor.Cancel();

            if (thread != null)
                thread.Join();
        }

        public FolderProcessor(MediaCatalog db, MediaFolder folder)
        {
            this.db = db;
            this.folder = folder;

            this.treeRoot = new TreeFolderItem(folder.Location);
        }
        public void Process()
        {
            // A second call while a thread exists does nothing, so a processor runs only once.
            if (thread != null)
                return;

            thread = new Thread(ProcessThread);
            thread.Start();
        }

        private void ProcessThread()
        {
            int stepIndex = 1; string stepName = string.Empty;

            // create file tree
            stepName = "Populate";
            this.FireProcessStepStatus(stepName, false, stepIndex, 4);
            var pv = new PopulateTreeVisitor(this.folder.Extensions);
            this.currentVisitor = pv;
            this.treeRoot.Accept(pv);
            // stepIndex++ after the end report keeps the begin and end reports of a step on the
            // same number, running 1 to 4.
            this.FireProcessStepStatus(stepName, true, stepIndex++, 4);
            if (this.IsCancelled)
                return;

            stepName = "List Files";
            this.FireProcessStepStatus(stepName, false, stepIndex, 4);
            var flv = new FileListerTreeVisitor();
            this.currentVisitor = flv;
            this.treeRoot.Accept(flv);
            this.totalFileCount = flv.Files.Count;
            this.FireProcessStepStatus(stepName, true, stepIndex++, 4);
            if (this.IsCancelled)
                return;

            stepName = "Remove Non-existing Files";
            this.FireProcessStepStatus(stepName, false, stepIndex, 4);
            // Skipped when the folder location is absent, so an unreachable folder removes nothing
            // from the catalog.
            if (this.folder.ExistsLocation)
            {
                var filePaths = flv.Files.Select(x => x.Path).AsParallel().ToList();
                // The files to remove are the catalog files whose path is not among the listed
                // paths.
                var files = this.folder.Files.Where(x => !filePaths.Contains(x.Path)).AsParallel().ToList();
                if (files.Count > 0)
                {
                    files.ForEach(x =>
                    {
                        this.FireFileOperation(FileOperation.Remove, x.Path);
                        x.Remove(this.db);
                    });
                    // Albums left empty are dropped, and all removals are saved together in one
                    // SaveChanges.
                    this.folder.RemoveAlbumsWithoutFiles(this.db);
                    this.db.SaveChanges();
                }
            }
            this.FireProcessStepStatus(stepName, true, stepIndex++, 4);
            if (this.IsCancelled)
                return;

            stepName = "Add New Files";
            this.FireProcessStepStatus(stepName, false, stepIndex, 4);
            Stopwatch swatch = Stopwatch.StartNew();
            // The factory chooses a visitor for the folder; its per-file callback drives the
            // progress counters.
            var fpv = AFileProcessorTreeVisitor.Create(this.db, this.folder);
            this.currentVisitor = fpv;
            fpv.OnFileProcessed += new AFileProcessorTreeVisitor.OnFileProcessedCb(Processor_OnFileProcessed);
            this.treeRoot.Accept(fpv);
            swatch.Stop();
            Trace.TraceInformation("Add New Files FileProcessorTreeVisitor Stop ({0} elapsed)", swatch.Elapsed.ToString());
            this.FireProcessStepStatus(stepName, true, stepIndex++, 4);
        }

        void Processor_OnFileProcessed(TreeFileItem fileItem)
        {
            // processedFileCount is never reset, so it counts across the whole run against the
            // totalFileCount set in the listing step.
            this.processedFileCount++;
            if (OnFileProcessedProgress != null)
                this.OnFileProcessedProgress(this.processedFileCount, this.totalFileCount);

            // A non-null Tag on the item marks it as added; otherwise it is reported as skipped.
            var op = (fileItem.Tag != null ? FileOperation.Add : FileOperation.Skip);
            this.FireFileOperation(op, fileItem.Path);
        }

        #region internal counters
        int totalFileCount = 0;
        int processedFileCount = 0;
        #endregion

        void FireFileOperation(FileOperation operation, string path)
        {
            if (OnFileOperation != null)
                OnFileOperation(operation, path);
        }
        void FireProcessStepStatus(string name, bool stop, int index, int total)
        {
            if (OnProcessStepStatus != null)
                OnProcessStepStatus(name, stop, index, total);
        }
    }
}
