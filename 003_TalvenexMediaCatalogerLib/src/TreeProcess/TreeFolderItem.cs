/*
 * Folder node holding child nodes; Accept passes the folder to the visitor's folder overload and
 * leaves descent into the children to the visitor.
 */
using System.Collections.Generic;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    public class TreeFolderItem: ATreeItem
    {
        #region Props
        public List<ATreeItem> Children { get { return children; } }
        #endregion

        #region Constructors
        public TreeFolderItem(string name)
            : base(name)
        {
        }
        #endregion
        #region Overrides
        public override void Accept(ITreeVisitor visitor)
        {
             visitor.Visit(this);
        }

        public override void AddItem(ATreeItem item)
        {
            // Parent is set before adding so the child's Path resolves through this folder; items
            // added directly to Children get no Parent.
            item.Parent = this;
            children.Add(item);
        }
        #endregion

        #region Internals
        private List<ATreeItem> children = new List<ATreeItem>();
        #endregion
    }
}
