/*
 * Authorizes a sale or return transaction and reports the outcome through out parameters.
 * ObtenerHash decodes the Base64 text into XML, deserializes it into a Transaccion and merges
 * lines that share a barcode. It makes sure a ticket younger than 11 hours is available,
 * requesting and persisting a new one through Config otherwise, and then calls
 * Aduana.AutorizarVenta or Aduana.AutorizarDevolucion. Each step logs to a daily file, and
 * exceptions are logged and rethrown for Service1 to turn into a false result.
 */
using PRIDAZO.Authentication;
using PRIDAZO.ControlVentas;
using PRIDAZO.ControlVentas.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace PRIDAZO.WSControlVentas.Class
{
    public static class Controller
    {
        #region Methods
        /// <summary>
        /// Appends one tab-separated line (timestamp, type, message) to a file whose name holds the
        /// current date as yyyyMMdd, so each day gets a new file. Any I/O failure is swallowed, so
        /// logging never interrupts an authorization.
        /// </summary>
        private static void writeLog(string type, string msg)
        {
            try
            {
                string fileName = "Aduana_" + DateTime.Now.ToString("yyyyMMdd") + ".log";

                using (StreamWriter sw = new StreamWriter(@"C:\VELDALIX\Log\" + fileName, true))
                {
                    sw.WriteLine(string.Format("{0}\t{1}\t{2}", DateTime.Now, type, msg));
                }
            }
            catch (Exception)
            {
            }
        }

        public static bool ObtenerHash(string xmlTrx, out string Hash, out string Msg, out string ModeOff)
        {
            Respuesta respuesta = null;
            Hash = string.Empty;
            Msg = string.Empty;
            ModeOff = "-";
            List<string> lErr = new List<string>();

            writeLog("INF", "ObtenerHash.Begin");

            try
            {
                writeLog("INF", $"Base64={xmlTrx}");
                // The input arrives as Base64 and is decoded as UTF-8 before it is logged and
                // deserialized.
                byte[] encodedDataAsBytes = Convert.FromBase64String(xmlTrx);
                xmlTrx = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
                writeLog("INF", xmlTrx);

                AuthRequest request = new AuthRequest()
                {
                    UrlWS = Config.UrlLogin,
                    NodeSource = Config.NodeSource,
                    NodeDestination = Config.NodeDestination,
                    ServiceId = Config.ServicioId,
                    PathCert = Config.PathCert,
                    PassCert = Config.PassCert
                };

                // Starts from the stored ticket. The Autenticacion below takes Token and Sign from
                // response, not from Config, so a fresh ticket is used even if saving it fails.
                AuthResponse response = new AuthResponse()
                {
                    CUIT = Config.CUIT,
                    Sign = Config.Sign,
                    Token = Config.Token,
                    TokenDate = Config.TokenDate
                };

                // A ticket is reused for 11 hours after TokenDate. With TokenDate at 08:00, a call
                // at 18:59 reuses it and a call at 19:01 requests a new one. MinValue always
                // triggers a request.
                if (Config.TokenDate.AddHours(11) < DateTime.Now)
                {
                    Login.GetTicketAuthentication(request, ref response);
                    Config.Sign = response.Sign;
                    Config.Token = response.Token;
                    Config.TokenDate = response.TokenDate;
                }

                Autenticacion auth = new Autenticacion()
                {
                    Aduana = Config.Aduana,
                    CUIT = Config.CUIT,
                    Rol = Config.Rol,
                    TipoAgente = Config.TipoAgente,
                    Token = response.Token,
                    Sign = response.Sign
                };

                var trx = convertXmlToTransaccion(xmlTrx);

                trx = groupItemsTransaction(trx);

                if (!Convert.ToBoolean(trx.Devolucion))
                    respuesta = Aduana.AutorizarVenta(trx, auth);
                else
                    respuesta = Aduana.AutorizarDevolucion(trx, auth);

                // ModeOff becomes X only when Contingencia is "N" and the response holds error
                // 9000; otherwise it stays "-".
                if (trx.Contingencia == "N")
                    ModeOff = respuesta.Errores.Count(c => c.Codigo == 9000) > 0 ? "X" : "-";

                string sErr = string.Empty;

                // Each error is formatted as (Codigo)Descripcion and followed by a newline. With
                // no errors, lErr is null and sErr stays empty.
                lErr = respuesta.Errores.Count > 0 ? respuesta.Errores.Select(s => string.Format("({0}){1}", s.Codigo, s.Descripcion)).ToList() : null;
                lErr?.ForEach(e => sErr += e + "\n");

                Msg = respuesta.Errores.Count > 0 ? "Errores: " + sErr + " \n" : string.Empty;

                writeLog("INF", $"Estado={respuesta.Estado}");
                if (!string.IsNullOrEmpty(Msg)) writeLog("INF", $"Errores={Msg}");

                // Example: Estado RECH with one error 101 gives Msg "RCHErrores: (101)..." plus
                // the trailing newlines. Any other Estado contributes its first three characters;
                // a shorter Estado makes Substring throw.
                string state = respuesta.Estado == "RECH" ? "RCH" : respuesta.Estado.Substring(0, 3);

                Msg = state + Msg;

                // Only RECH returns false; every other state returns true with the response Hash.
                if (respuesta.Estado == "RECH")
                    return false;

                Hash = respuesta.Hash;
                writeLog("INF", $"Hash={Hash}");

                return true;
            }
            catch (Exception e)
            {
                writeLog("ERR", $"Exception={e.Message}");
                throw;
            }
            finally
            {
                writeLog("INF", "ObtenerHash.End");
            }
        }

        private static Transaccion convertXmlToTransaccion(string data)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Transaccion));
                // The text is written with the StreamWriter's default UTF-8 encoding. Position is
                // reset to 0 so that Deserialize reads from the start instead of from the end of
                // the written data.
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);

                streamWriter.Write(data);
                streamWriter.Flush();
                memoryStream.Position = 0;

                return (Transaccion)serializer.Deserialize(memoryStream);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Merges items with the same CodigoBarras into their first occurrence and keeps first-seen
        /// order. Descuento, Cantidad and Total are summed, and destinations are regrouped by
        /// DestinacionId, NumItem and NumSubItem with their Cantidad summed. For example, two lines
        /// with barcode A, quantities 2 and 3, each with destination (D1, 1, 0) of 2 and 3, become
        /// one line of 5 with a single destination of 5.
        /// </summary>
        private static Transaccion groupItemsTransaction(Transaccion trx)
        {
            writeLog("INF", "groupItemsTransaction.Begin");

            List<Item> lItems = new List<Item>();

            try
            {
                List<string> lItemsDuplicados = trx.Items.GroupBy(g => g.CodigoBarras).Where(w => w.Count() > 1).Select(s => s.Key).ToList();

                if (lItemsDuplicados.Count == 0)
                    return trx;

                foreach (Item nIt in trx.Items)
                {
                    if (lItems.Count(c => c.CodigoBarras == nIt.CodigoBarras) == 0)
                        lItems.Add(nIt);
                    else
                    {
                        // The first occurrence is mutated in place, so the merged item is the same
                        // object taken from trx.Items.
                        Item currItem = lItems.FirstOrDefault(w => w.CodigoBarras == nIt.CodigoBarras);
                        currItem.Descuento += nIt.Descuento;
                        currItem.Cantidad += nIt.Cantidad;
                        currItem.Total += nIt.Total;
                        currItem.Destinaciones.AddRange(nIt.Destinaciones);

                        currItem.Destinaciones = currItem.Destinaciones
                                                         .GroupBy(g => new { g.DestinacionId, g.NumItem, g.NumSubItem })
                                                         .Select(s => new Destinacion() { Cantidad = s.Sum(r => r.Cantidad), DestinacionId = s.Key.DestinacionId, NumItem = s.Key.NumItem, NumSubItem = s.Key.NumSubItem }).ToList();
                    }
                }

                trx.Items = lItems;

                return trx;
            }
            catch (Exception e)
            {
                writeLog("ERR", "Exception=" + e.Message);
                throw;
            }
            finally
            {
                writeLog("INF", "groupItemsTransaction.End");
            }
        }

        /// <summary>
        /// Each node must contain all eight Cliente child elements, because a missing one makes
        /// InnerText throw on null. Flags are true only for the exact text "S".
        /// </summary>
        private static List<Cliente> getClientesFromXml(XmlNodeList xmlClientes)
        {
            try
            {
                List<Cliente> clientes = new List<Cliente>();

                foreach (var c in xmlClientes)
                {
                    var cliente = (XmlElement)c;

                    clientes.Add(new Cliente()
                    {
                        TipoDocumento = cliente.SelectSingleNode("Cliente/TipoDocumento").InnerText,
                        NumeroDocumento = cliente.SelectSingleNode("Cliente/NumeroDocumento").InnerText,
                        Nacionalidad = cliente.SelectSingleNode("Cliente/Nacionalidad").InnerText,
                        MontoFranquicia = cliente.SelectSingleNode("Cliente/MontoFranquicia").InnerText,
                        Residente = cliente.SelectSingleNode("Cliente/Residente").InnerText == "S",
                        AcumulaFranquicia = cliente.SelectSingleNode("Cliente/AcumulaFranquicia").InnerText == "S",
                        AfectaFranquicia = cliente.SelectSingleNode("Cliente/AfectaFranquicia").InnerText == "S",
                        MayorDeEdad = cliente.SelectSingleNode("Cliente/MayorDeEdad").InnerText == "S"
                    });
                }

                return clientes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true when any returned error code is in the fixed list below, and also when the
        /// check itself throws.
        /// </summary>
        private static bool checkErrorResponse(Respuesta resp)
        {
            List<int> ErrAduana = new List<int>();

            try
            {
                ErrAduana = new List<int>() { 6005, 6006, 6007, 6008, 6009, 7000, 7001, 7006, 7008, 7013, 7015, 7016, 7017, 42034, 3022, 10083, 27200, 27202, 27203, 27204, 27205, 27206, 27207, 27208, 27209, 27210, 27211, 27212, 27213, 27214, 27215, 27216, 27217, 27218, 27219, 27220, 27221, 27222, 27223, 27224, 27225, 27226, 27227, 27228, 27229, 27230, 27231, 27232, 27233, 27234, 27235, 27236, 27237, 27238, 27239, 27240, 27250, 27300, 27301, 27304, 27305, 27306, 27308, 27309, 27310, 27311, 27316, 31341, 12637 };
                return resp.Errores.Count(w => ErrAduana.Contains(w.Codigo)) > 0;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public static bool ComprobarEstadoAduana()
        {
            try
            {
                // Exceptions reach Service1, which maps them to false.
                return Aduana.ComprobarServicio();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
