/*
 * Billing view of one house shipment: counts of letters, packages and houses, weights in pounds
 * and kilograms, a set of charge amounts and a total, and the dates of the house and its master
 * waybill. Every money and weight value is a double and every date is non-nullable, so an unset
 * date reads as DateTime.MinValue.
 */
using System;

namespace Entidades.Contracts.Dtos
{
   public class GuiaHouseFactDto
    {
        public int Id { get; set; }
        public int IdAgencia { get; set; }
        public int codempresa { get; set; }
        public string AgenciaOrigen { get; set; }
        public int Cartas { get; set; }
        public int Pqtes { get; set; }
        public int Houses { get; set; }
        public string Empty { get; set; }
        public double MinLbs { get; set; }
        public double PesoLbs { get; set; }
        public double PesoKgs { get; set; }
        /// <summary>
        /// The Cx charge fields, IVA and Total are stored as given; nothing here sums the charges
        /// into Total or applies IVA, so the producer has to keep them consistent.
        /// </summary>
        public double CxLbs { get; set; }
        public double CxPesoSi { get; set; }
        public double IVA { get; set; }
        public double CxPesoCi { get; set; }
        public double CxHouses { get; set; }
        public double CxRetransportacion { get; set; }
        public double CxImpuestos { get; set; }
        public double CxSeguro { get; set; }
        public double CxDomicilio { get; set; }
        public double Total { get; set; }
        public string Factura { get; set; }
        public string Observaciones { get; set; }
        public string AWB { get; set; }
        public DateTime FechaHouse { get; set; }
        public DateTime FechaAWB { get; set; }
        public DateTime FechaCloseAWB { get; set; }
        public string AWBCountryDestiny { get; set; }
        /// <summary>
        /// InsuredValue, ValorDeclarado and PercentSecure are independent doubles; no insurance
        /// charge is computed from them here.
        /// </summary>
        public double InsuredValue { get; set; }
        public double ValorDeclarado { get; set; }
        public double PercentSecure { get; set; }
        public double CxVariosCed { get; set; }
        public double CxVariosTar { get; set; }
        public double CxOtros { get; set; }
        public int iddestino { get; set; }
    }
}
