/*
 * Folder record from the server's JSON; readOnly is null when omitted.
 */
namespace Galsator.Common.Rest.Model
{
    public class FolderObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }
        public bool? readOnly { get; set; }
    }
}
