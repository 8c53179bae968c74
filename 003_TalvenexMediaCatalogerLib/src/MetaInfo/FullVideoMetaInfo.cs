/*
 * Extends a search result with rating, director, running time, cast, genres and synopsis, and
 * renders them as a multi-line text block.
 */
using System.Linq;
using System.IO;

namespace Talvenex.MediaCatalogerLib.MetaInfo
{
    public class FullVideoMetaInfo : BasicVideoMetaInfo
    {
        public float Rating { get; set; }
        public string Director { get; set; }
        public int DurationMinutes { get; set; }
        public string[] Actors { get; set; }
        public string[] Genres { get; set; }
        public string Synopsis { get; set; }

        public FullVideoMetaInfo()
            : base()
        { }
        public FullVideoMetaInfo(Provider.VideoMetaInfoProviderEnum provider, string url)
            : base(provider, url)
        { }

        /// <summary>
        /// Starts with the base "Title (Year)" line and a rule, then writes only the fields that
        /// are set: a zero duration or rating, and empty text or arrays, are left out.
        /// </summary>
        public override string ToString()
        {
            StringWriter sw = new StringWriter();
            sw.WriteLine(base.ToString());
            sw.WriteLine("----------------------------------------------------------");
            if (this.DurationMinutes > 0) sw.WriteLine("# Duration: {0} min.", this.DurationMinutes);
            if (this.Rating > 0) sw.WriteLine("# Rating: {0}", this.Rating);
            if (!string.IsNullOrEmpty(this.Director)) sw.WriteLine("# Director: {0}", Director);
            // The length checks matter because Aggregate throws on an empty array; Genres
            // {"Drama", "War"} gives "# Genres: Drama, War".
            if (this.Genres != null && this.Genres.Length> 0) { sw.Write("# Genres: "); sw.WriteLine(this.Genres.Aggregate((result,next) => result + ", " + next)); }
            if (this.Actors != null && this.Actors.Length > 0) { sw.Write("# Actors: "); sw.WriteLine(this.Actors.Aggregate((result, next) => result + ", " + next)); }
            // The synopsis goes on its own line, indented four spaces.
            if (!string.IsNullOrEmpty(this.Synopsis)) { sw.WriteLine("# Synopsis:"); sw.WriteLine("    {0}", this.Synopsis.NormalizeNewLines()); }

            return sw.ToString();
        }
    }
}
