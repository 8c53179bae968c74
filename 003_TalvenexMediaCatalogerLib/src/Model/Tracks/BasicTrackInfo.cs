/*
 * Base for per-stream track details, reading bitrate, format and stream size for one stream kind
 * and index from an open MediaInfo.
 */
using MediaInfoLib;
using System.ComponentModel.DataAnnotations;

namespace Talvenex.MediaCatalogerLib.Model.Tracks
{
    public abstract class BasicTrackInfo
    {
        public int Bitrate { get; set; }
        [MaxLength(32)]
        public string Format { get; set; }
        public long Size { get; set; }
        public BasicTrackInfo()
        {

        }
        /// <summary>
        /// Numeric values go through the SafeConvert helpers, while Format is kept as MediaInfo's
        /// raw text.
        /// </summary>
        public BasicTrackInfo(MediaInfoLib.MediaInfo mi, StreamKind streamKind, int streamNumber)
        {
            this.Bitrate = mi.Get(streamKind, streamNumber, "BitRate").SafeConvertToInt32();
            this.Format = mi.Get(streamKind, streamNumber, "Format");
            this.Size = mi.Get(streamKind, streamNumber, "StreamSize").SafeConvertToInt64();
        }
    }
}
