/*
 * Plain data holders for OAuth token responses, entitlement check results and signed-in user
 * details, with auto-properties only and no logic. Any serializer that maps by property name
 * expects keys spelled exactly as written, mixed casing included.
 */
using System.Runtime.Serialization.Json;
using System.Windows;

namespace Scheme_Manager
{
    public class OAuthResult
    {
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
        public string oauth_user_name { get; set; }
        public string oauth_user_guid { get; set; }
        public string scope { get; set; }
        public string oauth_problem { get; set; }
        public string oauth_error_message { get; set; }
        public string sessionHandle { get; set; }
    }

    public class EntitlementResult
    {
        public string UserId { get; set; }
        public string AppId { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }

    public class UserInfo
    {
        public LoginType UserType { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public bool IsLoggedIn { get; set; }
    }
}
