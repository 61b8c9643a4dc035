/*
 * Keeps supplier payment plans for purchase documents and provisions: PlanCxP writes plan headers,
 * lists documents that still have a saldo next to plans already saved, runs the planned-payment
 * stored procedures and records a status text. PlanCxPdetalle loads or inserts a single cuota row.
 * PlanCxPCronogramaService splits a saldo into 1 to 8 monthly cuotas, exact to the cent, and
 * checks a cuota list. Every database method creates its own DBDatos and builds its SQL by string
 * concatenation, passing text through Texto and doubles through a comma-to-dot swap. The tables
 * are linked by tipo, codcompra and codempresa.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Header of a payment plan, one row of the PlanCxP table; its fields map one to one onto the
    /// columns that Agregar inserts.
    /// </summary>
    public class PlanCxP
    {
        // Propiedades privadas
        private string ptipo;
        private int pcodcompra;
        private string pcodproveedor;
        private int pcodempresa;
        private DateTime pfechaCompra;
        private int pplazo;
        private string pfactura;

        /// <summary>
        /// Retencion and Ncredito hold amounts; for documents that have no plan yet,
        /// ObtenerTodosGrupo computes them from RetencionP and DevolucionCompra.
        /// </summary>
        private double pRetencion;
        private double pNcredito;
        private double ptotalfactura;
        private double psaldofactura;
        /// <summary>
        /// ObtenerTodosGrupo reports 0 here for documents that have not been planned yet.
        /// </summary>
        private int pnCuotas;
        private string pcomentario;

        // Propiedades públicas
        public string tipo { get => ptipo; set => ptipo = value; }
        public int codcompra { get => pcodcompra; set => pcodcompra = value; }
        public string codproveedor { get => pcodproveedor; set => pcodproveedor = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public DateTime fechaCompra { get => pfechaCompra; set => pfechaCompra = value; }
        public int plazo { get => pplazo; set => pplazo = value; }
        public string factura { get => pfactura; set => pfactura = value; }
        public double Retencion { get => pRetencion; set => pRetencion = value; }
        public double Ncredito { get => pNcredito; set => pNcredito = value; }
        public double totalfactura { get => ptotalfactura; set => ptotalfactura = value; }
        public double saldofactura { get => psaldofactura; set => psaldofactura = value; }
        public int nCuotas { get => pnCuotas; set => pnCuotas = value; }
        public string comentario { get => pcomentario; set => pcomentario = value; }

        // Constructores
        public PlanCxP()
        {
        }

        /// <summary>
        /// Returns null for null, otherwise doubles every apostrophe so the value can sit inside a
        /// single-quoted SQL literal, e.g. O'Neil becomes O''Neil; a null concatenated into the
        /// query text becomes an empty string, giving ''.
        /// </summary>
        internal static string Texto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        //********************Agregar********************
        public void Agregar()
        {
            DBDatos MiData = new DBDatos();
            // Dates are written as yyyyMMdd, so the literal does not depend on the culture. Each
            // double goes through ToString and then has its commas swapped for dots, so under a
            // comma-decimal culture 1234,5 reaches SQL as 1234.5.
            string scon = "INSERT INTO PlanCxP (tipo,codcompra,codproveedor,codempresa,fechaCompra,factura,plazo,Retencion,Ncredito,totalfactura,saldofactura,nCuotas,comentario) " +
                          "VALUES ('" + Texto(ptipo) + "'," +
                                   pcodcompra.ToString() + ",'" +
                                   Texto(pcodproveedor) + "', " +
                                   pcodempresa.ToString() + ",'" +
                                   pfechaCompra.ToString("yyyyMMdd") + "','" +
                                   Texto(pfactura) + "'," +
                                   pplazo.ToString()  + "," +
                                   pRetencion.ToString().Replace(",",".") + ", " +
                                   pNcredito.ToString().Replace(",", ".") + ", " +
                                   ptotalfactura.ToString().Replace(",", ".") + "," +
                                   psaldofactura.ToString().Replace(",", ".") + "," +
                                   pnCuotas.ToString() + ",'" +
                                   Texto(pcomentario) + "')";
            MiData.ActualizarTabla(scon);
        }

        //********************ObtenerTodos********************    
        public DataTable ObtenerTodosGrupo(int codempresa, string codproveedor)
        {
            // Returns three row sets joined with union all: purchases (tipo 'C') and provisions
            // (tipo 'P') with saldo > 0, not annulled and not yet in PlanCxP, both marked
            // calculado 0 with nCuotas 0; then the plans already saved, marked calculado 1. An
            // empty codproveedor matches every supplier through the @codproveedor='' test. Dates
            // come out as dd/mm/yyyy text through convert style 103.
            DBDatos MiData = new DBDatos();
            // Factura is built as serie-nrodoc, and that same string is matched against
            // DevolucionCompra.factura to sum the credit notes, so both sides must use the same
            // format.
            return MiData.DatosTabla(
                        " declare @codproveedor varchar(6)= '" + Texto(codproveedor) + "'" +
                        " Select 'C' as Tipo,codcompra,codproveedor,(select nombre from proveedor where codempresa=compra.codempresa and codproveedor=compra.codproveedor) as Proveedor, " +
                        " compra.serie + '-' + compra.nrodoc as Factura, " +
                        " convert(varchar,CONVERT (char(10), fecemis, 103)) as fechaCompra,condpago as Plazo " +
                        ",isnull((select total from RetencionP where codempresa = compra.codempresa and codRetencion = retencion and[status] <> 'ANU'), 0) as Retencion " +
                        ",isnull((select sum(Total) from DevolucionCompra where codempresa = compra.codempresa and DevolucionCompra.factura = compra.serie + '-' + compra.nrodoc and DevolucionCompra.[status] <> 'ANU'),0) as Ncredito " +
                        ",total,saldo,0 as nCuotas,0 as calculado,'' as comentario " +
                        " from compra where codempresa = " + codempresa.ToString() +
                        " and saldo> 0" +
                        " and[status] <> 'ANU' and  (codproveedor=@codproveedor or @codproveedor='')" +
                        " and codcompra not in (select codcompra from PlanCxP where codempresa=compra.codempresa and tipo='C') " +
                        " union all " +
                        " Select 'P' as Tipo,codprovision as codcompra,codproveedor,(select top 1 nombre from proveedor where codempresa=Provision.codempresa and codproveedor=Provision.codproveedor) as Proveedor , " +
                        " Provision.serie + '-' + Provision.nrodoc as Factura, " +
                        " convert(varchar, CONVERT(char(10), fecemis, 103)) as fechaCompra, condpago as Plazo " +
                        ",isnull((select top 1 total from RetencionP where codempresa = Provision.codempresa and codRetencion = Provision.codretencion and[status] <> 'ANU'), 0) as Retencion " +
                        ",isnull((select sum(Total) from DevolucionCompra where codempresa = Provision.codempresa and DevolucionCompra.factura = Provision.serie + '-' + Provision.nrodoc and DevolucionCompra.[status] <> 'ANU'),0) as Ncredito " +
                        ",total,saldo ,0 as nCuotas ,0 as calculado,'' as comentario " +
                        " from Provision where codempresa = " + codempresa.ToString() +
                        " and saldo> 0 and[status] <> 'ANU' and  (codproveedor = @codproveedor or @codproveedor = '') " +
                        " and codprovision not in (select codcompra from PlanCxP where codempresa = Provision.codempresa and tipo='P') " +
                        " union all " +
                        " select Tipo,codcompra, codproveedor,(select nombre from proveedor where codempresa = PlanCxP.codempresa and codproveedor = PlanCxP.codproveedor) as Proveedor, factura, " +
                        " convert(varchar,CONVERT (char(10), fechaCompra, 103)) as fechaCompra, plazo " +
                        "   ,Retencion,Ncredito,totalfactura,saldofactura,ncuotas,1 as calculado,comentario " +
                        "  from PlanCxP where codempresa = " + codempresa.ToString() +
                        " and (codproveedor=@codproveedor or @codproveedor='')");
        }
        //********************Pago********************
        public void PagoPlanificado(String tipodoc, double cuota, int codpago, int codcompra, int codpagoDet, int codempresa)
        {
            // The procedure receives its arguments in a different order from this method: empresa,
            // tipodoc, codcompra, cuota, codpago, codpagoDet.
            DBDatos MiData = new DBDatos();
            string sqry = "exec dbo.spPagoPlanificado " + codempresa.ToString() + ",'" + Texto(tipodoc) + "'," + codcompra.ToString() + "," + cuota.ToString().Replace(",", ".") + "," + codpago.ToString() + "," + codpagoDet.ToString();
            MiData.RegistroTabla(sqry);
        }

        //********************PagoConTrans********************
        public void PagoPlanificadoConTrans(String tipodoc, double cuota, int codpago, int codcompra, int codpagoDet, int codempresa)
        {
            // Same statement as PagoPlanificado; the only difference is that it runs through
            // ActualizarTablaTransaccion instead of RegistroTabla.
            DBDatos MiData = new DBDatos();
            string sqry = "exec dbo.spPagoPlanificado " + codempresa.ToString() + ",'" + Texto(tipodoc) + "'," + codcompra.ToString() + "," + cuota.ToString().Replace(",", ".") + "," + codpago.ToString() + "," + codpagoDet.ToString();
            MiData.ActualizarTablaTransaccion(sqry);
        }

        //********************Pago********************
        public void PagoPlanificadoEdit(int codempresa, int codpago)
        {
            DBDatos MiData = new DBDatos();
            // Calls the edit procedure with only the company and the payment code; no cuota or
            // document is passed.
            string sqry = "exec dbo.spPagoPlanificadoEdit " + codempresa.ToString() + "," + codpago.ToString();
            MiData.RegistroTabla(sqry);
        }

        //********************Anular********************
        public void Anular(String estado ,String tipo,int compra,int codempresa)
        {
            DBDatos MiData = new DBDatos();
            // Nothing is deleted: the given estado text replaces comentario on the single header
            // matched by codcompra, tipo and codempresa.
            string sqry = "update PlanCxP set comentario='" + Texto(estado) + "' where codcompra=" + compra.ToString()+" and tipo='"+Texto(tipo)+ "' and codempresa=" +codempresa.ToString();
            MiData.ActualizarTabla(sqry);
        }
    }
    /// <summary>
    /// One cuota of a plan, a row of PlanCxPdetalle keyed by tipo, codcompra, nCuota and
    /// codempresa. It carries three groups of pago, pagoDet and pagoFor columns, which the keyed
    /// constructor reads.
    /// </summary>
    public class PlanCxPdetalle
    {
        // Propiedades privadas
        private string ptipo;
        private int pcodcompra;
        private int pnCuota;
        private double pcuota;
        private DateTime pfecha;
        private int ppago;
        private int ppagoDet;
        private int ppagoFor;
        private int ppago2;
        private int ppagoDet2;
        private int ppagoFor2;
        private int ppago3;
        private int ppagoDet3;
        private int ppagoFor3;
        private double psaldo;
        private string pcomentario;
        private int pcodempresa;

        // Propiedades públicas
        public string tipo { get => ptipo; set => ptipo = value; }
        public int codcompra { get => pcodcompra; set => pcodcompra = value; }
        public int nCuota { get => pnCuota; set => pnCuota = value; }
        public double cuota { get => pcuota; set => pcuota = value; }
        public DateTime fecha { get => pfecha; set => pfecha = value; }
        public int pago { get => ppago; set => ppago = value; }
        public int pagoDet { get => ppagoDet; set => ppagoDet = value; }
        public int pagoFor { get => ppagoFor; set => ppagoFor = value; }
        public int pago2 { get => ppago2; set => ppago2 = value; }
        public int pagoDet2 { get => ppagoDet2; set => ppagoDet2 = value; }
        public int pagoFor2 { get => ppagoFor2; set => ppagoFor2 = value; }
        public int pago3 { get => ppago3; set => ppago3 = value; }
        public int pagoDet3 { get => ppagoDet3; set => ppagoDet3 = value; }
        public int pagoFor3 { get => ppagoFor3; set => ppagoFor3 = value; }
        public double saldo { get => psaldo; set => psaldo = value; }
        public string comentario { get => pcomentario; set => pcomentario = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }

        // Constructores
        public PlanCxPdetalle()
        {
        }

        //********************CargarDatos********************
        public PlanCxPdetalle(String tipo, int codcompra, int nCuota, int codempresa)
        {
            DBDatos MiData = new DBDatos();
            // Loads one cuota by its full key. Numbers are parsed with double.Parse and int.Parse
            // on the column text, so any null numeric column (which gives "") would throw.
            DataRow MiRegistro = MiData.RegistroTabla("select tipo,codcompra,nCuota,cuota,fecha,pago,pagoDet,pagoFor,pago2,pagoDet2,pagoFor2,pago3,pagoDet3,pagoFor3,saldo,comentario " +
                "  FROM PlanCxPdetalle where tipo = '" + PlanCxP.Texto(tipo) + "' and codcompra=" + codcompra.ToString() + " and nCuota=" + nCuota.ToString() + " and codempresa=" + codempresa.ToString());
            if (MiRegistro != null)
            {
                ptipo = tipo;                   //tipo documento C: compras, P: provisiones
                pcodcompra = codcompra;
                pnCuota = nCuota;
                pcuota = double.Parse(MiRegistro["cuota"].ToString());
                // A null fecha turns into "" through ToString, and is then replaced by 01/01/1901
                // as a fixed empty-date value; since day and month are both 1, the text parses the
                // same whichever order the culture uses.
                if (MiRegistro["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(MiRegistro["fecha"].ToString());
                }
                ppago = int.Parse(MiRegistro["pago"].ToString());
                ppagoDet = int.Parse(MiRegistro["pagoDet"].ToString());
                ppagoFor = int.Parse(MiRegistro["pagoFor"].ToString());
                ppago2 = int.Parse(MiRegistro["pago2"].ToString());
                ppagoDet2 = int.Parse(MiRegistro["pagoDet2"].ToString());
                ppagoFor2 = int.Parse(MiRegistro["pagoFor2"].ToString());
                ppago3 = int.Parse(MiRegistro["pago3"].ToString());
                ppagoDet3 = int.Parse(MiRegistro["pagoDet3"].ToString());
                ppagoFor3 = int.Parse(MiRegistro["pagoFor3"].ToString());
                psaldo = double.Parse(MiRegistro["saldo"].ToString());
                pcomentario = MiRegistro["comentario"].ToString();
            }
            else
            {
                // When no row matches, every field is reset to an empty or zero value and fecha to
                // the same 1901 value, so callers must check the fields rather than expect an
                // exception.
                ptipo = "";
                pcodcompra = 0;
                pnCuota = 0;
                pcuota = 0;
                pfecha = Convert.ToDateTime("01/01/1901");
                ppago = 0;
                ppagoDet = 0;
                ppagoFor = 0;
                ppago2 = 0;
                ppagoDet2 = 0;
                ppagoFor2 = 0;
                ppago3 = 0;
                ppagoDet3 = 0;
                ppagoFor3 = 0;
                psaldo = 0;
                pcomentario = "";
            }
        }

        //********************Agregar********************
        public void Agregar()
        {
            DBDatos MiData = new DBDatos();
            // Writes only the schedule columns; the three pago groups are not part of this insert.
            // Saldo and cuota get the same comma-to-dot swap as in PlanCxP.Agregar.
            string scon = "insert into PlanCxPdetalle(tipo,codcompra,nCuota,fecha,saldo,cuota,codempresa,comentario) " +
                " values ('" + PlanCxP.Texto(ptipo) + "'," + pcodcompra.ToString() + "," + pnCuota.ToString() +
                ",'" + pfecha.ToString("yyyyMMdd") + "'," + psaldo.ToString().Replace(",", ".") + "," +
                pcuota.ToString().Replace(",", ".")+ "," + pcodempresa.ToString() + ",'" + PlanCxP.Texto(pcomentario) + "')";
            MiData.ActualizarTabla(scon);
        }
    }

    /// <summary>
    /// One scheduled cuota in memory. Construir sets FechaOriginal equal to Fecha and Saldo equal
    /// to Cuota, and Validar checks Numero, Fecha, Cuota and Saldo.
    /// </summary>
    public sealed class PlanCxPCuotaProgramada
    {
        public int Numero { get; set; }
        public DateTime Fecha { get; set; }
        public DateTime FechaOriginal { get; set; }
        public decimal Cuota { get; set; }
        public decimal Saldo { get; set; }
        public string Comentario { get; set; }
        public string ComentarioOriginal { get; set; }
        public bool Pagada { get; set; }
    }

    public sealed class PlanCxPCabeceraGuardar
    {
        public string Tipo { get; set; }
        public int CodCompra { get; set; }
        public string CodProveedor { get; set; }
        public int CodEmpresa { get; set; }
        public DateTime FechaCompra { get; set; }
        public int Plazo { get; set; }
        public string Factura { get; set; }
        public decimal Retencion { get; set; }
        public decimal NotaCredito { get; set; }
        public decimal TotalFactura { get; set; }
        public decimal SaldoFactura { get; set; }
        public int NumeroCuotas { get; set; }
        public string Comentario { get; set; }
    }

    public sealed class PlanCxPResultado
    {
        public int Codigo { get; set; }
        public string Estado { get; set; }
        public string Mensaje { get; set; }
        public decimal MontoAplicado { get; set; }
        public decimal MontoNoAplicado { get; set; }
    }

    public sealed class PlanCxPEdicion
    {
        public string Tipo { get; set; }
        public int CodCompra { get; set; }
        public int CodEmpresa { get; set; }
        public string Proveedor { get; set; }
        public string Factura { get; set; }
        public decimal SaldoFactura { get; set; }
        public int NumeroCuotas { get; set; }
        public string Comentario { get; set; }
        public string ComentarioOriginal { get; set; }
        public List<PlanCxPCuotaProgramada> Cuotas { get; set; }
    }

    public static class PlanCxPCronogramaService
    {
        /// <summary>
        /// Checks the inputs, then works in whole cents: it divides the saldo evenly and puts any
        /// leftover cents on the last cuotas. The cuotas are spaced one calendar month apart,
        /// starting plazo days after the purchase. The result is checked by Validar before it is
        /// returned.
        /// </summary>
        public static List<PlanCxPCuotaProgramada> Construir(
            decimal saldo,
            int numeroCuotas,
            DateTime fechaCompra,
            int plazo)
        {
            if (saldo <= 0M)
                throw new InvalidOperationException("El saldo a planificar debe ser mayor a cero.");
            if (numeroCuotas < 1 || numeroCuotas > 8)
                throw new InvalidOperationException("El número de cuotas debe estar entre 1 y 8.");
            if (plazo < 0)
                throw new InvalidOperationException("El plazo no puede ser negativo.");

            saldo = Math.Round(saldo, 2, MidpointRounding.AwayFromZero);
            // The cent count must fit in an int: a saldo above about 21.4 million makes
            // Convert.ToInt32 throw OverflowException.
            int saldoCentavos = Convert.ToInt32(Math.Round(saldo * 100M, 0, MidpointRounding.AwayFromZero));
            // Every cuota needs at least one cent, e.g. 0.05 over 8 cuotas is rejected because it
            // is only 5 cents.
            if (saldoCentavos < numeroCuotas)
                throw new InvalidOperationException("El saldo es demasiado pequeño para generar " +
                    numeroCuotas.ToString(CultureInfo.InvariantCulture) + " cuotas mayores a cero.");

            // Example: 100.00 in 3 cuotas is 10000 cents, which gives a base of 3333 with 1 cent
            // left over.
            int cuotaBaseCentavos = saldoCentavos / numeroCuotas;
            int centavosExtra = saldoCentavos % numeroCuotas;
            // The time of day is dropped; with a plazo of 30, the first cuota falls 30 days after
            // the purchase date.
            DateTime primeraFecha = fechaCompra.Date.AddDays(plazo);
            List<PlanCxPCuotaProgramada> cuotas = new List<PlanCxPCuotaProgramada>();

            for (int i = 1; i <= numeroCuotas; i++)
            {
                int cuotaCentavos = cuotaBaseCentavos;
                // The leftover cents go one each to the last centavosExtra cuotas; in the example
                // above, only i = 3 qualifies, giving 33.33, 33.33 and 33.34, which sum to 100.00.
                if (centavosExtra > 0 && i > numeroCuotas - centavosExtra)
                    cuotaCentavos += 1;

                decimal cuota = (decimal)cuotaCentavos / 100M;
                if (cuota <= 0M)
                    throw new InvalidOperationException("El cálculo produjo una cuota menor o igual a cero.");

                cuotas.Add(new PlanCxPCuotaProgramada
                {
                    Numero = i,
                    Fecha = primeraFecha.AddMonths(i - 1),
                    FechaOriginal = primeraFecha.AddMonths(i - 1),
                    Cuota = cuota,
                    Saldo = cuota,
                    Comentario = "",
                    Pagada = false
                });
            }

            Validar(saldo, numeroCuotas, cuotas);
            return cuotas;
        }

        public static void Validar(
            decimal saldo,
            int numeroCuotas,
            IList<PlanCxPCuotaProgramada> cuotas)
        {
            // A null list and a list whose size differs from numeroCuotas fail the same way.
            if (cuotas == null || cuotas.Count != numeroCuotas)
                throw new InvalidOperationException("La cantidad de detalles no coincide con el número de cuotas.");

            decimal suma = 0M;
            DateTime? fechaAnterior = null;
            HashSet<int> numerosVistos = new HashSet<int>();

            foreach (PlanCxPCuotaProgramada cuota in cuotas)
            {
                // Numbers must be 1 to 8 and unique, but their order in the list is not checked;
                // only the dates must be in order.
                if (cuota.Numero < 1 ||
                    cuota.Numero > 8 ||
                    !numerosVistos.Add(cuota.Numero))
                    throw new InvalidOperationException("La numeración de cuotas es inválida o está duplicada.");

                if (cuota.Cuota <= 0M || cuota.Saldo <= 0M)
                    throw new InvalidOperationException("Todas las cuotas deben ser mayores a cero.");

                if (cuota.Fecha == DateTime.MinValue)
                    throw new InvalidOperationException("Todas las cuotas requieren una fecha.");

                // Dates are compared without the time of day and may repeat; only a date earlier
                // than the one before it fails.
                if (fechaAnterior.HasValue && cuota.Fecha.Date < fechaAnterior.Value.Date)
                    throw new InvalidOperationException("Las fechas de las cuotas deben estar ordenadas.");

                // Each cuota is rounded to 2 decimals before it is added, so the total is compared
                // in cents against the rounded saldo; a one-cent difference fails the check.
                suma += Math.Round(cuota.Cuota, 2, MidpointRounding.AwayFromZero);
                fechaAnterior = cuota.Fecha.Date;
            }

            if (Math.Round(suma, 2, MidpointRounding.AwayFromZero) !=
                Math.Round(saldo, 2, MidpointRounding.AwayFromZero))
                throw new InvalidOperationException("La suma de las cuotas no coincide con el saldo planificado.");
        }
    }
}
