/*
 * Check-in payload: the new content of a file, plus comments.
 */
namespace Galsator.Common.Rest.Model
{
    public class FileCheckIn
    {
        public FileContent Content { get; set; }
        public string Comments { get; set; }
    }
}
