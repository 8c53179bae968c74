/*
 * Lets a running job be asked to stop, and reports whether it was.
 */
namespace Talvenex.MediaCatalogerLib.TreeProcess
{
    public interface ICancelable
    {
        bool IsCancelled { get; }

        void Cancel();
    }
}
