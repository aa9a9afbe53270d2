// Small working replacement of the maker's customs client PRIDAZO.ControlVentas.Aduana: it checks
// and authorizes in-process instead of calling the customs service, and never answers 9000.
using PRIDAZO.ControlVentas.Models;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PRIDAZO.ControlVentas
{
    public static class Aduana
    {
        #region Methods
        public static Respuesta AutorizarVenta(Transaccion trx, Autenticacion auth)
        {
            return autorizar(trx, auth, false);
        }

        public static Respuesta AutorizarDevolucion(Transaccion trx, Autenticacion auth)
        {
            return autorizar(trx, auth, true);
        }

        /// <summary>
        /// The in-process replacement is always reachable.
        /// </summary>
        public static bool ComprobarServicio()
        {
            return true;
        }

        /// <summary>
        /// Any error rejects ("RECH", no Hash); else the Hash is the SHA-256 of what was authorized.
        /// </summary>
        private static Respuesta autorizar(Transaccion trx, Autenticacion auth, bool devolucion)
        {
            Respuesta respuesta = new Respuesta();

            if (string.IsNullOrEmpty(auth.Token) || string.IsNullOrEmpty(auth.Sign))
                respuesta.Errores.Add(new Error() { Codigo = 1001, Descripcion = "Ticket de acceso inexistente" });

            foreach (Item item in trx.Items.Where(w => w.Destinaciones.Sum(s => s.Cantidad) != w.Cantidad))
                respuesta.Errores.Add(new Error() { Codigo = 1002, Descripcion = "Las destinaciones no suman la cantidad del item " + item.CodigoBarras });

            if (respuesta.Errores.Count > 0)
            {
                respuesta.Estado = "RECH";
                return respuesta;
            }

            StringBuilder autorizado = new StringBuilder(auth.CUIT).Append(devolucion ? "|DEV" : "|VTA");

            foreach (Item item in trx.Items)
            {
                autorizado.Append(string.Format(CultureInfo.InvariantCulture, "|{0};{1};{2}", item.CodigoBarras, item.Cantidad, item.Total));
                item.Destinaciones.ForEach(d => autorizado.Append(string.Format(";{0}:{1}:{2}:{3}", d.DestinacionId, d.NumItem, d.NumSubItem, d.Cantidad)));
            }

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(autorizado.ToString()));
                respuesta.Hash = string.Concat(hash.Select(b => b.ToString("x2")));
            }

            respuesta.Estado = "APROBADA";
            return respuesta;
        }
        #endregion
    }
}
