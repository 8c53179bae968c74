/*
 * Fills a tree from the file system. For a folder item, it adds a child folder item for each
 * subdirectory and recurses into it. It then adds file items for the files matching each
 * configured extension. File visits do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    class PopulateTreeVisitor : ATreeVisitor
    {
        private String[] extensions = new String[0];

        public PopulateTreeVisitor(String[] extensions)
        {
            this.extensions = extensions;
        }

        #region ITreeVisitor Members

        public override void Visit(TreeFileItem fileItem)
        {
            // do nothing
        }

        public override void Visit(TreeFolderItem folderItem)
        {
            String folderStr = folderItem.Path;
            // A missing directory leaves the folder item without children.
            if (!Directory.Exists(folderStr))
            {
                return;
            }

            String[] folders = Directory.GetDirectories(folderStr);

            foreach (String folder in folders)
            {
                // Cancellation is checked before each subfolder and each extension; returning here
                // skips adding this folder's files.
                if (IsCancelled)
                {
                    return;
                }

                DirectoryInfo dInfo = new DirectoryInfo(folder);
                TreeFolderItem tItem = new TreeFolderItem(dInfo.Name);
                folderItem.AddItem(tItem);
                tItem.Accept(this);
            }

            List<String> files = new List<String>();
            foreach (String extension in extensions)
            {
                if (IsCancelled)
                {
                    return;
                }

                // Dots and spaces are trimmed from the extension, so ".mp3 " becomes the pattern
                // "*.mp3".
                String searchExt = String.Format("*.{0}", extension.Trim(new Char[] {'.', ' '}));
                files.AddRange(Directory.GetFiles(folderStr, searchExt));
            }
            files.ForEach(x => folderItem.AddItem(new TreeFileItem(Path.GetFileName(x))));
        }

        #endregion
    }

}
