/*
 * The raw bytes of a file, tagged with that file's Id.
 */
namespace Galsator.Common.Rest.Model
{
    public class FileContent
    {
        public string FileId { get; set; }
        public byte[] Content { get; set; }
    }
}
