/*
 * Visitor over a tree, with one callback for files and one for folders.
 */
namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    public interface ITreeVisitor
    {
        void Visit(TreeFileItem fileItem);

        void Visit(TreeFolderItem folderItem);
    }
}
