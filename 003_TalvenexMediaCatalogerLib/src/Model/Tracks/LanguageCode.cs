/*
 * Entity holding a two-letter ISO 639-1 language code with its numeric id.
 */
using System.ComponentModel.DataAnnotations;

namespace Talvenex.MediaCatalogerLib.Model.Tracks
{
    public class LanguageCode
    {
        public int Id { get; set; }

        [MaxLength(2)]
        public string ISO639_1_Code { get; set; }
    }
}
