/*
 * Reads settings from the application's appSettings section through static properties; each getter
 * returns the stored string, or null when the key is absent. Token, Sign and TokenDate also have
 * setters that write back to the web configuration through EditConfig. Controller uses them to
 * keep the authentication ticket between requests: it reads the three values, and after obtaining
 * a new ticket it assigns them here.
 */
using System;
using System.Configuration;
using System.Web.Configuration;

namespace PRIDAZO.WSControlVentas.Class
{
    public static class Config
    {
        #region Attributes
        public static string UrlLogin
        {
            get
            {
                return ConfigurationManager.AppSettings["UrlPRIDAZO"];
            }
        }

        public static string ServicioId
        {
            get
            {
                return ConfigurationManager.AppSettings["ServiceId"];
            }
        }

        public static string NodeSource
        {
            get
            {
                return ConfigurationManager.AppSettings["NodeSource"];
            }
        }

        public static string NodeDestination
        {
            get
            {
                return ConfigurationManager.AppSettings["NodeDestination"];
            }
        }

        public static string PathCert
        {
            get
            {
                return ConfigurationManager.AppSettings["PathCert"];
            }
        }

        public static string PassCert
        {
            get
            {
                return ConfigurationManager.AppSettings["PassCert"];
            }
        }

        public static string CUIT
        {
            get
            {
                return ConfigurationManager.AppSettings["CUIT"];
            }
        }

        public static string Token
        {
            get
            {
                return ConfigurationManager.AppSettings["Token"];
            }
            set
            {
                EditConfig("Token", value);
            }
        }

        public static string Sign
        {
            get
            {
                return ConfigurationManager.AppSettings["Sign"];
            }
            set
            {
                EditConfig("Sign", value);
            }
        }

        /// <summary>
        /// Stored as text with DateTime.ToString and parsed back with Convert.ToDateTime, both
        /// using the current culture. A missing or unparseable value yields DateTime.MinValue,
        /// which Controller treats as an expired ticket.
        /// </summary>
        public static DateTime TokenDate
        {
            get
            {
                try
                {
                    return Convert.ToDateTime(ConfigurationManager.AppSettings["TokenDate"]);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
            set
            {
                EditConfig("TokenDate", value.ToString());
            }
        }

        public static string Aduana
        {
            get
            {
                return ConfigurationManager.AppSettings["Aduana"];
            }
        }

        public static string Rol
        {
            get
            {
                return ConfigurationManager.AppSettings["Rol"];
            }
        }

        public static string TipoAgente
        {
            get
            {
                return ConfigurationManager.AppSettings["TipoAgente"];
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens the running web application's configuration by its virtual path, replaces the
        /// value of the appSettings entry and saves only modified sections. Every exception is
        /// swallowed, including one caused by a key with no entry, so the setters never throw and a
        /// failed write leaves the saved value unchanged.
        /// </summary>
        private static void EditConfig(string key, string value)
        {
            try
            {
                var configuration = WebConfigurationManager.OpenWebConfiguration(System.Web.Hosting.HostingEnvironment.ApplicationVirtualPath);

                configuration.AppSettings.Settings[key].Value = value;

                configuration.Save(ConfigurationSaveMode.Modified);
            }
            catch (Exception) { }
        }
        #endregion
    }
}
