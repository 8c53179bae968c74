/*
 * Leaf node for one file; Accept hands the node to the visitor's TreeFileItem overload, so
 * visitors handle files separately from folders.
 */
namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    public class TreeFileItem : ATreeItem
    {
        #region Constructors
        public TreeFileItem(string name)
            : base(name)
        {
        }
        #endregion

        #region Overrides
        public override void Accept(ITreeVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
