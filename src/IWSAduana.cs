/*
 * WCF contract with a status-check operation and an authorization returning hash, message and mode
 * through out parameters.
 */
using System.ServiceModel;

namespace PRIDAZO.WSControlVentas
{
    [ServiceContract]
    public interface IWSAduana
    {
        [OperationContract]
        bool ComprobarServicioAduana();

        [OperationContract]
        bool AutorizarTransaccion(string Trx, out string Hash, out string Msg, out string ModeOff);
    }
}
