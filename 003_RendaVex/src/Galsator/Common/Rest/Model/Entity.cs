/*
 * A server object's Id and Name, plus the Id of its folder.
 */
namespace Galsator.Common.Rest.Model
{
    public class Entity
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FolderId { get; set; }
    }
}
