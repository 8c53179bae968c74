/*
 * Base node of a file-system tree walked by visitors; each node knows its parent and derives its
 * full path from the chain of parents.
 */
using System;
using System.IO;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    public abstract class ATreeItem
    {
        #region Props
        public string Name { get; set; }
        public object Tag { get; set; }
        public string Path
        {
            get
            {
                // Walks up to the root, prepending each name; a root "C:\Media", a folder "Films"
                // and a file "a.mkv" give "C:\Media\Films\a.mkv" on Windows.
                string path = this.Name;
                ATreeItem item = this;
                while ((item = item.Parent) != null)
                {
                    path = item.Name + System.IO.Path.DirectorySeparatorChar + path;
                }
                return path;
            }
        }
        public ATreeItem Parent { get; set; }
        #endregion
        #region Constructors
        public ATreeItem(string name)
        {
            Name = name;
        }
        #endregion

        #region Overrides    
        public abstract void Accept(ITreeVisitor visitor);

        /// <summary>
        /// Leaf nodes reject children; folders override this.
        /// </summary>
        public virtual void AddItem(ATreeItem item)
        {
            throw new NotSupportedException();
        }
        #endregion        
    }
}
