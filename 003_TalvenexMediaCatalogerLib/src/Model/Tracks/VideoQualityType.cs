/*
 * Quality classes named by vertical resolution, declared from lowest to highest.
 */
namespace Talvenex.MediaCatalogerLib.Model.Tracks
{
    public enum VideoQualityType
    {
        QT480p,
        QT576p,
        QT720p,
        QT1080p,
    }
}
