// Replacement of the app's web service: one user account, as accounts.json keeps it.
namespace WebService
{
    /// <summary>
    /// One user of the service as accounts.json keeps it (keyed by phone number).
    /// </summary>
    public class Account
    {
        public string m_Nickname = "";
        public string m_Password = "";
    }
}
