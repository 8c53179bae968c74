/*
 * Collects the file items of a tree into Files, depth first in the order of each folder's
 * children. After Cancel, further visits add nothing, so the list holds only the items reached
 * before it.
 */
using System.Collections.Generic;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    class FileListerTreeVisitor : ATreeVisitor
    {
        public List<TreeFileItem> Files
        {
            get;
            private set;
        }

        public FileListerTreeVisitor()
        {
            Files = new List<TreeFileItem>();
        }

        public override void Visit(TreeFileItem fileItem)
        {
            if (IsCancelled)
            {
                return;
            }
            Files.Add(fileItem);
        }

        public override void Visit(TreeFolderItem folderItem)
        {
            if (IsCancelled)
            {
                return;
            }
            folderItem.Children.ForEach(x => x.Accept(this));
        }
    }
}
