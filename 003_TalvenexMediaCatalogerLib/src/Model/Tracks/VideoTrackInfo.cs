/*
 * Complex type holding the size of the first video stream, stored in its owner's table, with a
 * quality class derived from the width or height.
 */
using System;
using System.Data.Entity;
using MediaInfoLib;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Talvenex.MediaCatalogerLib.Model.Tracks
{
    [ComplexType]
    public class VideoTrackInfo : BasicTrackInfo
    {
        #region Media Info
        public Int16 Width { get; set; }
        public Int16 Height { get; set; }

        [NotMapped]
        public VideoQualityType Quality
        {
            get
            {
                VideoQualityType res = VideoQualityType.QT480p;
                // Either dimension is enough. 1920x800 gives QT1080p, 1280x536 gives QT720p and
                // 720x576 gives QT576p. 640x480, or 0x0 when values are missing, falls back to
                // QT480p.
                if (Width >= 1880 || Height >= 1080)
                    res = VideoQualityType.QT1080p;
                else if (Width >= 1200 || Height >= 720)
                    res = VideoQualityType.QT720p;
                else if (Width >= 704 || Height >= 576)
                    res = VideoQualityType.QT576p;
                return res;
            }
        }
        #endregion

        public VideoTrackInfo() 
        {
        }

        public VideoTrackInfo(MediaInfo mi) : base(mi, StreamKind.Video, 0)
        {
            Width = mi.Get(StreamKind.Video, 0, "Width").SafeConvertToInt16();
            Height = mi.Get(StreamKind.Video, 0, "Height").SafeConvertToInt16();
        }
    }
}
