/*
 * A stored person record with a numeric key and a name of at most 128 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Talvenex.MediaCatalogerLib.Model.Meta
{
    public class VideoPerson
    {
        public int Id { get; set; }
        [MaxLength(128)]
        public string Name { get; set; }
    }
}
