/*
 * Implements the WCF contract by delegating both operations to Controller and turning any
 * exception into a false result, so a caller gets a value back instead of a fault.
 */
using PRIDAZO.WSControlVentas.Class;
using System;

namespace PRIDAZO.WSControlVentas
{
    public class Service1 : IWSAduana
    {
        #region Methods
        public bool ComprobarServicioAduana()
        {
            try
            {
                return Controller.ComprobarEstadoAduana();
            }
            catch (Exception)
            {
                // A failed status check reports the customs service as unavailable.
                return false;
            }
        }

        /// <summary>
        /// If ObtenerHash throws, Msg is replaced by the exception text, and Hash and ModeOff keep
        /// whatever was set before the failure.
        /// </summary>
        public bool AutorizarTransaccion(string Trx, out string Hash, out string Msg, out string ModeOff)
        {
            Hash = string.Empty;
            Msg = string.Empty;
            ModeOff = "-";

            try
            {
                return Controller.ObtenerHash(Trx, out Hash, out Msg, out ModeOff);
            }
            catch (Exception e)
            {
                Msg = e.Message;
                return false;
            }
        }
        #endregion
    }
}
