/*
 * Matter type whose Id forms matterTypes request paths and cache keys.
 */
namespace Galsator.Common.Rest.Model
{
    public class MatterType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
