namespace Prototype.Business.Model.Transport
{
    public class UserAutherization
    {
        public UserAutherization(ResponseReader response)
        {
        }
        public bool IsAuthModeLdap { get; set; }
        public bool IsAuthModeDatabase { get; set; }
    }
}
