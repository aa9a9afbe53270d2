/*
 * Tests build point-of-sale transactions as UTF-8 XML and encode them as Base64, pass them to
 * Service1.AutorizarTransaccion, and check its three out values: hash, msg and modeOff. Approval
 * is expected to return true with a 64-character lowercase hex hash, "APR" and "-". Rejection and
 * failure are expected to return false with an empty hash and "-". Hashes are only compared
 * between calls, never against fixed values, so the tests don't depend on the exact hash input.
 */
using System;
using System.Text;
using Xunit;

namespace PRIDAZO.WSControlVentas.Tests
{
    /// <summary>
    /// Calls the service as WCF does, with transactions as the point-of-sale sends them.
    /// </summary>
    public class Service1Tests
    {
        #region Helpers
        /// <summary>
        /// Contingencia is fixed to N. devolucion is inserted as raw text, so an unparsable value
        /// such as "Quizas" reaches the service.
        /// </summary>
        private static string transaccion(string devolucion, string items)
        {
            string xml = $"<Transaccion><Devolucion>{devolucion}</Devolucion><Contingencia>N</Contingencia><Items>{items}</Items></Transaccion>";
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
        }

        /// <summary>
        /// total is a string so the decimal text goes into the XML as written, e.g. "20.50".
        /// destinada sets the quantity of the only destination, and any value other than cantidad
        /// makes the destination sum mismatch.
        /// </summary>
        private static string item(string codigoBarras, int cantidad, string total, int destinada)
        {
            return $"<Item><CodigoBarras>{codigoBarras}</CodigoBarras><Descuento>0</Descuento><Cantidad>{cantidad}</Cantidad><Total>{total}</Total>"
                 + $"<Destinaciones><Destinacion><Cantidad>{destinada}</Cantidad><DestinacionId>24001IC04000001A</DestinacionId><NumItem>1</NumItem><NumSubItem>1</NumSubItem></Destinacion></Destinaciones></Item>";
        }

        /// <summary>
        /// Both lines are fully destined (2 of 2 and 1 of 1), so this set is expected to be
        /// approved.
        /// </summary>
        private static readonly string items = item("7790001", 2, "20.50", 2) + item("7790002", 1, "15.00", 1);

        /// <summary>
        /// A new Service1 is created for each call, so no test shares an instance with another.
        /// </summary>
        private static bool autorizar(string trx, out string hash, out string msg, out string modeOff)
        {
            return new Service1().AutorizarTransaccion(trx, out hash, out msg, out modeOff);
        }
        #endregion

        #region Operations
        [Fact]
        public void ComprobarServicioAduana()
        {
            Assert.True(new Service1().ComprobarServicioAduana());
        }

        [Fact]
        public void Venta()
        {
            Assert.True(autorizar(transaccion("false", items), out string hash, out string msg, out string modeOff));
            // A SHA-256 digest written as lowercase hex is exactly 64 characters.
            Assert.Matches("^[0-9a-f]{64}$", hash);
            Assert.Equal("APR", msg);
            Assert.Equal("-", modeOff);
        }

        [Fact]
        public void Devolucion()
        {
            autorizar(transaccion("false", items), out string hashVenta, out _, out _);

            // "True" is capitalized while the sale used "false", and both are expected to parse.
            // The differing hash shows that the return flag changes what is hashed.
            Assert.True(autorizar(transaccion("True", items), out string hash, out string msg, out _));
            Assert.Matches("^[0-9a-f]{64}$", hash);
            Assert.NotEqual(hashVenta, hash);
            Assert.Equal("APR", msg);
        }
        #endregion

        #region Rules
        [Fact]
        public void Rechazo()
        {
            // The item quantity is 3 but its destination carries 2, so the destination check
            // should reject it.
            Assert.False(autorizar(transaccion("false", item("7790003", 3, "9.00", 2)), out string hash, out string msg, out string modeOff));
            Assert.Equal(string.Empty, hash);
            Assert.StartsWith("RCHErrores: (", msg);
            Assert.Contains("7790003", msg);
            Assert.Equal("-", modeOff);
        }

        [Fact]
        public void ErroresDevuelvenElMensajeDeLaExcepcion()
        {
            string noBase64 = "no es base64!";
            Assert.False(autorizar(noBase64, out string hash, out string msg, out string modeOff));
            // The expected text comes from the same framework call, so the test doesn't depend on
            // the runtime's wording or language.
            Assert.Equal(Assert.Throws<FormatException>(() => Convert.FromBase64String(noBase64)).Message, msg);
            Assert.Equal(string.Empty, hash);
            Assert.Equal("-", modeOff);

            // This input is valid Base64 and XML, but its Devolucion fails Convert.ToBoolean,
            // whose exception message msg must match.
            Assert.False(autorizar(transaccion("Quizas", items), out hash, out msg, out modeOff));
            Assert.Equal(Assert.Throws<FormatException>(() => Convert.ToBoolean("Quizas")).Message, msg);
            Assert.Equal(string.Empty, hash);
            Assert.Equal("-", modeOff);
        }

        [Fact]
        public void ItemsRepetidosSeAutorizanComoUnaLinea()
        {
            // Two lines of one barcode (2 at 10.00 and 3 at 15.00) must hash like a single line of
            // 5 at 25.00. So repeated barcodes are expected to be merged by summing quantity and
            // total.
            autorizar(transaccion("false", item("7790001", 2, "10.00", 2) + item("7790001", 3, "15.00", 3)), out string hashRepetidos, out _, out _);
            autorizar(transaccion("false", item("7790001", 5, "25.00", 5)), out string hashUnaLinea, out _, out _);

            Assert.Matches("^[0-9a-f]{64}$", hashRepetidos);
            Assert.Equal(hashUnaLinea, hashRepetidos);
        }
        #endregion
    }
}
