// Stand-in for the maker's sign-in library PRIDAZO.Authentication: it issues a fresh ticket on
// each call instead of asking the sign-in service.
using System;

namespace PRIDAZO.Authentication
{
    public class AuthRequest
    {
        public string UrlWS { get; set; }
        public string NodeSource { get; set; }
        public string NodeDestination { get; set; }
        public string ServiceId { get; set; }
        public string PathCert { get; set; }
        public string PassCert { get; set; }
    }

    public class AuthResponse
    {
        public string CUIT { get; set; }
        public string Sign { get; set; }
        public string Token { get; set; }
        public DateTime TokenDate { get; set; }
    }

    public static class Login
    {
        #region Methods
        public static void GetTicketAuthentication(AuthRequest request, ref AuthResponse response)
        {
            response.Token = Guid.NewGuid().ToString("N");
            response.Sign = Guid.NewGuid().ToString("N");
            response.TokenDate = DateTime.Now;
        }
        #endregion
    }
}
