/*
 * Matter record deserialized from the server's JSON pages that GetMatters returns.
 */
namespace Galsator.Common.Rest.Model
{
    public class Matter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TypeId { get; set; }
        public string FolderId { get; set; }
    }
}
