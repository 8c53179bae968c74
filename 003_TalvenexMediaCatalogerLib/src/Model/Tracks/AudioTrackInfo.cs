/*
 * Holds the audio stream details of a file, read from MediaInfo for the requested stream. Values
 * that fail to convert are stored as 0. The language resolves to a shared LanguageCode row, which
 * is created and saved at once if it is new.
 */
using System.Data.Entity;
using MediaInfoLib;
using System.ComponentModel.DataAnnotations;

namespace Talvenex.MediaCatalogerLib.Model.Tracks
{
    public class AudioTrackInfo : BasicTrackInfo
    {
        public int Id { get; set; }
        #region Media info
        public byte ChannelCount { get; set; }
        public int SamplingRate { get; set; }

        [Required]
        public virtual LanguageCode Language { get; set; }
        #endregion

        public AudioTrackInfo() 
        {
        }

        public AudioTrackInfo(MediaCatalog db, MediaInfo mi, int streamNumber) : base(mi, StreamKind.Audio, streamNumber)
        {
            ChannelCount = mi.Get(StreamKind.Audio, streamNumber, "Channel(s)").SafeConvertToByte();
            SamplingRate = mi.Get(StreamKind.Audio, streamNumber, "SamplingRate").SafeConvertToInt32();
            Language = db.GetLanguageCode(mi.Get(StreamKind.Audio, streamNumber, "Language"));
        }
    }
}
