// Stand-in for the maker's PRIDAZO.ControlVentas.Models: the members the service uses.
// Transaccion is read with XmlSerializer, so element names are member names.
using System.Collections.Generic;

namespace PRIDAZO.ControlVentas.Models
{
    /// <summary>
    /// Plain data classes for a transaction, its items and their destination splits, the
    /// credentials, and the authorization reply with its errors; every list starts empty rather
    /// than null.
    /// </summary>
    public class Transaccion
    {
        public string Devolucion { get; set; }
        public string Contingencia { get; set; }
        public List<Item> Items { get; set; } = new List<Item>();
    }

    public class Item
    {
        public string CodigoBarras { get; set; }
        public decimal Descuento { get; set; }
        public int Cantidad { get; set; }
        public decimal Total { get; set; }
        public List<Destinacion> Destinaciones { get; set; } = new List<Destinacion>();
    }

    public class Destinacion
    {
        public int Cantidad { get; set; }
        public string DestinacionId { get; set; }
        public int NumItem { get; set; }
        public int NumSubItem { get; set; }
    }

    public class Cliente
    {
        public string TipoDocumento { get; set; }
        public string NumeroDocumento { get; set; }
        public string Nacionalidad { get; set; }
        public string MontoFranquicia { get; set; }
        public bool Residente { get; set; }
        public bool AcumulaFranquicia { get; set; }
        public bool AfectaFranquicia { get; set; }
        public bool MayorDeEdad { get; set; }
    }

    public class Autenticacion
    {
        public string Aduana { get; set; }
        public string CUIT { get; set; }
        public string Rol { get; set; }
        public string TipoAgente { get; set; }
        public string Token { get; set; }
        public string Sign { get; set; }
    }

    public class Respuesta
    {
        public string Estado { get; set; }
        public string Hash { get; set; }
        public List<Error> Errores { get; set; } = new List<Error>();
    }

    public class Error
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
    }
}
