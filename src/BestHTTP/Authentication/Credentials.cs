/*
 * Holds a user name, password and authentication type, all fixed at construction. The two-argument
 * constructor sets the type to Unknown.
 */
namespace BestHTTP.Authentication
{
    public sealed class Credentials
    {
        public Credentials(string userName, string password)
            : this(AuthenticationTypes.Unknown, userName, password)
        { }

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }


        public AuthenticationTypes Type { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }
    }
}
