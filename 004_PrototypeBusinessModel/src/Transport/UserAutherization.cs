using Prototype.Business.Model.Lib;

namespace Prototype.Business.Model.Transport
{
    /// <summary>
    /// How the signed-in user is authenticated, read from the sign-in response: by the directory
    /// (LDAP) or by the database.
    /// </summary>
    public class UserAutherization
    {
        // The sign-in response's LDAP flag (SpecialConfigCtr writes ResponseVars.P_USER_AUTH_LDAP
        // as YES or NO).
        private const string USER_AUTH_LDAP = "userAuthLdap";
        private const string YES = "YES";

        public UserAutherization(ResponseReader response)
        {
            if (response != null)
            {
                IsAuthModeLdap = TextOption.TextEquals(response.GetAttributeValue(USER_AUTH_LDAP), YES);
            }
            IsAuthModeDatabase = !IsAuthModeLdap;
        }

        public bool IsAuthModeLdap { get; private set; }

        public bool IsAuthModeDatabase { get; private set; }
    }
}
