/*
 * Base for tree visitors. It declares the file and folder Visit overloads and a cancel flag that
 * Cancel sets; nothing here resets it. Subclasses check IsCancelled to stop visiting.
 */
using System;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    abstract class ATreeVisitor : ITreeVisitor, ICancelable
    {
        protected Boolean cancelled = false;

        #region ITreeVisitor Members

        public abstract void Visit(TreeFileItem fileItem);

        public abstract void Visit(TreeFolderItem folderItem);

        #endregion

        #region ICancelable Members

        public Boolean IsCancelled
        {
            get
            {
                return cancelled;
            }
        }

        public void Cancel()
        {
            cancelled = true;
        }

        #endregion
    }

}
