/*
 * User record the server returns for GetCurrentUser's users/me request.
 */
namespace Galsator.Common.Rest.Model
{
    public class User
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
