/*
 * Subclass of ListView that turns on double buffering when it is created.
 */
namespace Talvenex.MediaCataloger
{
    internal class DoubleBufferedListView : System.Windows.Forms.ListView
    {
        public DoubleBufferedListView()
        {
            this.DoubleBuffered = true;
        }
    }
}
