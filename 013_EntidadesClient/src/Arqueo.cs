/*
 * Wraps the arqueo service reached through ServiceLocator.Arqueo in a blocking client. Each method
 * turns its arguments into a request DTO or an argument list, then waits on the returned task with
 * GetAwaiter().GetResult() and hands back the result. Null strings become empty strings, or a
 * fixed code such as "C" or "A" for some status fields, and monetary doubles pass through
 * ImporteArqueo to become decimals before they are sent. Table results are turned into DataTable
 * by TablaToDt, and scalar results are wrapped in one-row tables. The instance properties hold one
 * arqueo record: the (codarqueo, codempresa) constructor or CreateAsync fill them, and they are
 * read back only when the Agregar request is built. The static *Atomico methods send a whole
 * operation, detail lists included, as one request.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente del Arqueo (cajas/administracion): metodos sincronos y asincronos hacia la API de delegacion.
    /// Las consultas se devuelven como DataTable.
    /// </summary>
    public partial class Arqueo
    {
        #region Constructor

        /// <summary>
        /// Sets every string property to "" and the three DateTime properties to one fixed date
        /// instead of the DateTime default. Numeric properties keep 0, so an instance that is never
        /// loaded still has non-null text.
        /// </summary>
        public Arqueo()
        {
            this.usuario = "";
            this.codcaja = "";
            this.observacion = "";
            this.equipo = "";
            this.sucursal = "";
            this.vendedor = "";
            this.estado = "";
            this.supervisor = "";
            // fecha, fechaini and fechafin all start from this same value and keep it unless a
            // load succeeds or the caller assigns them.
            this.fecha = new DateTime(1901, 1, 1);
            this.fechaini = new DateTime(1901, 1, 1);
            this.fechafin = new DateTime(1901, 1, 1);
        }

        /// <summary>
        /// : this() runs first, so every property starts from the defaults before the service is
        /// asked for the record identified by codarqueo and codempresa.
        /// </summary>
        public Arqueo(int codarqueo, int codempresa) : this()
        {
            // GetAwaiter().GetResult() blocks the calling thread until Top1 finishes. A failed
            // call rethrows its original exception from this constructor, not an
            // AggregateException.
            Entidades.Contracts.Dtos.ArqueoDto p = ServiceLocator.Arqueo.Top1(codarqueo, codempresa).GetAwaiter().GetResult();
            // Properties are assigned only for a non-null DTO whose existe is true. Otherwise the
            // object keeps its defaults, including codarqueo and codempresa of 0 rather than the
            // requested keys.
            if (p != null && p.existe)
            {
                this.codarqueo = p.codarqueo;
                this.fecha = p.fecha;
                // Nullable text from the DTO is coalesced to "", so the empty-string rule set by
                // the parameterless constructor still holds after loading.
                this.estado = p.estado ?? "";
                this.usuario = p.usuario ?? "";
                this.codcaja = p.codcaja ?? "";
                this.turno = p.turno;
                // Amounts are cast to double here. ImporteArqueo converts them back to decimal
                // when they are sent, so each stored amount makes a round trip through double.
                this.montotarjeta = (double)p.montotarjeta;
                this.montocheque = (double)p.montocheque;
                this.montocaja = (double)p.montocaja;
                this.montorecuento = (double)p.montorecuento;
                this.diferencia = (double)p.diferencia;
                this.total = (double)p.total;
                this.montotrans = (double)p.montotrans;
                this.valorDeposito = (double)p.valorDeposito;
                this.OtrosIngresos = (double)p.OtrosIngresos;
                this.RetirosEfectivo = (double)p.RetirosEfectivo;
                this.Casino = (double)p.Casino;
                // basefinal is filled from the DTO member spelled BaseFinal; the casing differs
                // between the class and the DTO.
                this.basefinal = (double)p.BaseFinal;
                // fechaini and fechafin replace the placeholder date with whatever the service
                // sends, without any check.
                this.fechaini = p.fechaini;
                this.fechafin = p.fechafin;
                this.apertura = (double)p.apertura;
                this.codempresa = p.codempresa;
                this.observacion = p.observacion ?? "";
                this.equipo = p.equipo ?? "";
                this.sucursal = p.sucursal ?? "";
                this.vendedor = p.vendedor ?? "";
                this.montoTransferencia = (double)p.montoTransferencia;
                this.montoDeposito = (double)p.montoDeposito;
                this.montoegreso = (double)p.montoegreso;
                // Apertura, which differs from apertura only by letter case, is filled from the
                // DTO's Apertura2, while apertura above comes from the DTO's apertura.
                this.Apertura = (double)p.Apertura2;
                this.Cierre = (double)p.Cierre;
                this.supervisor = p.supervisor ?? "";
                // The four review fields are plain ints copied as the service sends them, with no
                // null handling because they are not strings.
                this.revisadoS = p.revisadoS;
                this.EnviadoS = p.EnviadoS;
                this.RecibidoG = p.RecibidoG;
                this.AprobadoG = p.AprobadoG;
            }
        }

        /// <summary>
        /// Awaitable copy of the loading constructor, with the same field mapping line for line. A
        /// field added to one mapping must be added to the other, or the two ways of loading start
        /// to differ.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codarqueo, int codempresa)
        {
            Entidades.Contracts.Dtos.ArqueoDto p = await ServiceLocator.Arqueo.Top1(codarqueo, codempresa).ConfigureAwait(false);
            if (p != null && p.existe)
            {
                this.codarqueo = p.codarqueo;
                this.fecha = p.fecha;
                this.estado = p.estado ?? "";
                this.usuario = p.usuario ?? "";
                this.codcaja = p.codcaja ?? "";
                this.turno = p.turno;
                this.montotarjeta = (double)p.montotarjeta;
                this.montocheque = (double)p.montocheque;
                this.montocaja = (double)p.montocaja;
                this.montorecuento = (double)p.montorecuento;
                this.diferencia = (double)p.diferencia;
                this.total = (double)p.total;
                this.montotrans = (double)p.montotrans;
                this.valorDeposito = (double)p.valorDeposito;
                this.OtrosIngresos = (double)p.OtrosIngresos;
                this.RetirosEfectivo = (double)p.RetirosEfectivo;
                this.Casino = (double)p.Casino;
                this.basefinal = (double)p.BaseFinal;
                this.fechaini = p.fechaini;
                this.fechafin = p.fechafin;
                this.apertura = (double)p.apertura;
                this.codempresa = p.codempresa;
                this.observacion = p.observacion ?? "";
                this.equipo = p.equipo ?? "";
                this.sucursal = p.sucursal ?? "";
                this.vendedor = p.vendedor ?? "";
                this.montoTransferencia = (double)p.montoTransferencia;
                this.montoDeposito = (double)p.montoDeposito;
                this.montoegreso = (double)p.montoegreso;
                this.Apertura = (double)p.Apertura2;
                this.Cierre = (double)p.Cierre;
                this.supervisor = p.supervisor ?? "";
                this.revisadoS = p.revisadoS;
                this.EnviadoS = p.EnviadoS;
                this.RecibidoG = p.RecibidoG;
                this.AprobadoG = p.AprobadoG;
            }
        }

        /// <summary>
        /// Constructors cannot await, so this factory builds a default instance first and then
        /// awaits the load. A missing record gives an instance with defaults, just like the
        /// blocking constructor, never null.
        /// </summary>
        public static async Task<Arqueo> CreateAsync(int codarqueo, int codempresa)
        {
            var instance = new Arqueo();
            // ConfigureAwait(false) lets the property assignments run without the caller's
            // synchronization context. The instance is only returned after all of them are done.
            await instance.InitializeFromApiAsync1(codarqueo, codempresa).ConfigureAwait(false);
            return instance;
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// codarqueo and codempresa are the pair passed to Top1 when loading; after a failed load
        /// both stay 0.
        /// </summary>
        public int codarqueo { get; set; }
        public DateTime fecha { get; set; }
        public string usuario { get; set; }
        public string codcaja { get; set; }
        public double montotarjeta { get; set; }
        public double montocheque { get; set; }
        public double montocaja { get; set; }
        public double montorecuento { get; set; }
        public double diferencia { get; set; }
        /// <summary>
        /// apertura is filled from the DTO's apertura. It is not part of the insert request built
        /// by ToAgregarInputDto.
        /// </summary>
        public double apertura { get; set; }
        public double total { get; set; }
        public double montotrans { get; set; }
        public double basefinal { get; set; }
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }
        public int codempresa { get; set; }
        public string observacion { get; set; }
        public string equipo { get; set; }
        public string sucursal { get; set; }
        public string vendedor { get; set; }
        public double montoTransferencia { get; set; }
        public double montoDeposito { get; set; }
        public double valorDeposito { get; set; }
        public double montoegreso { get; set; }
        /// <summary>
        /// Apertura is a property separate from apertura. Neither of them is sent by
        /// ToAgregarInputDto.
        /// </summary>
        public double Apertura { get; set; }
        public double Cierre { get; set; }
        public double Casino { get; set; }
        public double OtrosIngresos { get; set; }
        public double RetirosEfectivo { get; set; }
        public string estado { get; set; }
        public int turno { get; set; }
        public string supervisor { get; set; }
        /// <summary>
        /// revisadoS, EnviadoS, RecibidoG and AprobadoG are only filled by a load. RecorrerArqueos
        /// takes its own int filters as arguments and does not read these properties.
        /// </summary>
        public int revisadoS { get; set; }
        public int EnviadoS { get; set; }
        public int RecibidoG { get; set; }
        public int AprobadoG { get; set; }

        #endregion

        #region Agregar

        /// <summary>
        /// Sends the current properties as an insert and blocks until the call ends. It passes
        /// this.codarqueo, so an instance left at its defaults sends 0 for both codarqueo and
        /// codempresa.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Arqueo.Agregar(ToAgregarInputDto(this.codarqueo)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the insert request from a subset of the properties; estado, supervisor, total,
        /// apertura, basefinal, montotrans and the review fields are among those not sent. The
        /// codarqueo argument goes into the DTO instead of the property, so a caller can insert
        /// under another number without changing the object. Strings are coalesced again because
        /// the public setters accept null after construction.
        /// </summary>
        public Entidades.Contracts.Dtos.ArqueoAgregarInputDto ToAgregarInputDto(int codarqueo)
        {
            return new Entidades.Contracts.Dtos.ArqueoAgregarInputDto
            {
                codarqueo = codarqueo,
                fecha = this.fecha,
                sucursal = this.sucursal ?? "",
                usuario = this.usuario ?? "",
                codcaja = this.codcaja ?? "",
                montotarjeta = ImporteArqueo(this.montotarjeta),
                montocheque = ImporteArqueo(this.montocheque),
                turno = this.turno,
                montocaja = ImporteArqueo(this.montocaja),
                montorecuento = ImporteArqueo(this.montorecuento),
                diferencia = ImporteArqueo(this.diferencia),
                fechaini = this.fechaini,
                fechafin = this.fechafin,
                codempresa = this.codempresa,
                observacion = this.observacion ?? "",
                vendedor = this.vendedor ?? "",
                equipo = this.equipo ?? ""
            };
        }

        #endregion

        #region Actualizaciones del cierre / correccion

        /// <summary>
        /// Single conversion point from this class's double amounts to the decimal fields of the
        /// request DTOs. Changing ImportesArqueo.Decimal2 changes every amount sent through it.
        /// </summary>
        private static decimal ImporteArqueo(double valor)
        {
            return ImportesArqueo.Decimal2(valor);
        }

        #endregion

        /// <summary>
        /// Uses no instance state: the arqueo is chosen by parcodarqueo and parcodempresa, and all
        /// eighteen values come from the parameters. Many neighbouring parameters share the type
        /// double or int, so arguments given in the wrong order still compile.
        /// </summary>
        public void ActualizarObservacionMontos(string estado, string supervisor, string parobservacion, double parmontotarjeta, double parmontocheque, double montoTransferencia, double montoDeposito, double montocaja, double RetirosEfectivo, double otrosingresos, double total, System.DateTime parfechafin, int parcodarqueo, int corregido, int parcodempresa, double casino, double ventaNegativa, double BaseFinal)
        {
            // Parameter names such as estado, montocaja and total hide the properties with the
            // same names, so these bare identifiers read the arguments and never the loaded
            // values. Null strings go out as "", and ventaNegativa has no matching property at
            // all.
            ServiceLocator.Arqueo.ActualizarObservacionMontos(new Entidades.Contracts.Dtos.ArqueoActualizarObservacionMontosInputDto
            {
                estado = estado ?? "", supervisor = supervisor ?? "", observacion = parobservacion ?? "",
                montotarjeta = ImporteArqueo(parmontotarjeta), montocheque = ImporteArqueo(parmontocheque),
                montoTransferencia = ImporteArqueo(montoTransferencia), montoDeposito = ImporteArqueo(montoDeposito), montocaja = ImporteArqueo(montocaja),
                RetirosEfectivo = ImporteArqueo(RetirosEfectivo), otrosingresos = ImporteArqueo(otrosingresos), total = ImporteArqueo(total),
                fechafin = parfechafin, codarqueo = parcodarqueo, corregido = corregido, codempresa = parcodempresa,
                casino = ImporteArqueo(casino), ventaNegativa = ImporteArqueo(ventaNegativa), BaseFinal = ImporteArqueo(BaseFinal)
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same request shape as ActualizarObservacionMontos but without supervisor or observacion,
        /// sent to the correction call. A null estado becomes "" here, not "C" as in
        /// CerrarArqueoAtomico.
        /// </summary>
        public void ActualizarObservacionMontos_Correccion(string estado, double parmontotarjeta, double parmontocheque, double montoTransferencia, double montoDeposito, double montocaja, double RetirosEfectivo, double otrosingresos, double total, System.DateTime parfechafin, int parcodarqueo, int corregido, int parcodempresa, double casino, double ventaNegativa, double BaseFinal)
        {
            ServiceLocator.Arqueo.ActualizarObservacionMontosCorreccion(new Entidades.Contracts.Dtos.ArqueoActualizarObservacionMontosCorreccionInputDto
            {
                estado = estado ?? "",
                montotarjeta = ImporteArqueo(parmontotarjeta), montocheque = ImporteArqueo(parmontocheque), montoTransferencia = ImporteArqueo(montoTransferencia),
                montoDeposito = ImporteArqueo(montoDeposito), montocaja = ImporteArqueo(montocaja), RetirosEfectivo = ImporteArqueo(RetirosEfectivo),
                otrosingresos = ImporteArqueo(otrosingresos), total = ImporteArqueo(total), fechafin = parfechafin, codarqueo = parcodarqueo,
                corregido = corregido, codempresa = parcodempresa, casino = ImporteArqueo(casino), ventaNegativa = ImporteArqueo(ventaNegativa), BaseFinal = ImporteArqueo(BaseFinal)
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A null sucursalP is sent as "". The object itself is not updated, so sucursal keeps its
        /// loaded value.
        /// </summary>
        public void ActualizaSucursalPrestamo(string sucursalP, int parcodarqueo, int parcodempresa)
        {
            ServiceLocator.Arqueo.ActualizaSucursalPrestamo(sucursalP ?? "", parcodarqueo, parcodempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Only the two keys are sent; the call blocks until the service returns.
        /// </summary>
        public void ActualizaSucursalPrestamo_Devuelto(int parcodarqueo, int parcodempresa)
        {
            ServiceLocator.Arqueo.ActualizaSucursalPrestamoDevuelto(parcodarqueo, parcodempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// valija is an int forwarded unchanged alongside the arqueo key.
        /// </summary>
        public void ActualizaValija(int valija, int parcodarqueo, int parcodempresa)
        {
            ServiceLocator.Arqueo.ActualizaValija(valija, parcodarqueo, parcodempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// efectivo is the only amount and goes through ImporteArqueo. The vendedor, turno and
        /// sucursal parameters hide the properties, so the object's own values are not used.
        /// </summary>
        public void ActualizarObservacion(string parobservacion, int parcodarqueo, double efectivo, int parcodempresa, string vendedor, int turno, string sucursal)
        {
            ServiceLocator.Arqueo.ActualizarObservacion(new Entidades.Contracts.Dtos.ArqueoActualizarObservacionInputDto
            {
                observacion = parobservacion ?? "", codarqueo = parcodarqueo, efectivo = ImporteArqueo(efectivo), codempresa = parcodempresa,
                vendedor = vendedor ?? "", turno = turno, sucursal = sucursal ?? ""
            }).GetAwaiter().GetResult();
        }

        #region Calculos de apertura/cierre y comprobantes

        /// <summary>
        /// Returns the service's int as it comes. Nothing here stores it in codarqueo, so using it
        /// for an insert means passing it to ToAgregarInputDto or assigning the property.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.Arqueo.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Nothing comes back and no property changes, so the outcome can only be seen by loading
        /// or querying again afterwards.
        /// </summary>
        public void CalcularArqueo(int codarqueo, int codempresa)
        {
            ServiceLocator.Arqueo.CalcularArqueo(codarqueo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Static, so no loaded instance is needed. The closing totals and detail lines are packed
        /// into one request, with estado defaulting to "C" and observacion to "", and the method
        /// blocks on a single call.
        /// </summary>
        public static void CerrarArqueoAtomico(int codarqueo, int codempresa, string estado, string observacion,
            double montotarjeta, double montocheque, double montoTransferencia, double montoDeposito, double montocaja,
            double RetirosEfectivo, double otrosingresos, double total, System.DateTime fechafin, int corregido,
            double casino, double ventaNegativa, double BaseFinal, System.Collections.Generic.List<DetalleArqueo> detalles)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoCerrarAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                estado = estado ?? "C",
                observacion = observacion ?? "",
                montotarjeta = ImporteArqueo(montotarjeta),
                montocheque = ImporteArqueo(montocheque),
                montoTransferencia = ImporteArqueo(montoTransferencia),
                montoDeposito = ImporteArqueo(montoDeposito),
                montocaja = ImporteArqueo(montocaja),
                RetirosEfectivo = ImporteArqueo(RetirosEfectivo),
                otrosingresos = ImporteArqueo(otrosingresos),
                total = ImporteArqueo(total),
                fechafin = fechafin,
                corregido = corregido,
                casino = ImporteArqueo(casino),
                ventaNegativa = ImporteArqueo(ventaNegativa),
                BaseFinal = ImporteArqueo(BaseFinal),
                detalles = new System.Collections.Generic.List<Entidades.Contracts.Dtos.DetalleArqueoDto>()
            };
            // A null detalles list is sent as the empty list created above, never as null. Each
            // DetalleArqueo is converted with BuildDto in list order, and, unlike
            // GuardarInicialAtomico, an empty tipo is left as it comes.
            if (detalles != null)
            {
                foreach (var d in detalles) input.detalles.Add(d.BuildDto());
            }
            ServiceLocator.Arqueo.CerrarArqueoAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The time comes from the service call, not from the local clock. It is returned as the
        /// service sends it.
        /// </summary>
        public System.DateTime FechaServidor()
        {
            return ServiceLocator.Arqueo.FechaServidor().GetAwaiter().GetResult();
        }

        /// <summary>
        /// The single decimal is wrapped in a new table with one row and one decimal column named
        /// saldoBase, so callers read rows[0]["saldoBase"]. There is always exactly one row, even
        /// when the service returns 0.
        /// </summary>
        public System.Data.DataTable SaldoBaseAnterior(string sucursal, System.DateTime fecha, int codempresa)
        {
            decimal v = ServiceLocator.Arqueo.SaldoBaseAnterior(sucursal ?? "", fecha, codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("saldoBase", typeof(decimal));
            t.Rows.Add(v);
            return t;
        }

        /// <summary>
        /// Columns and their order come from the backend's table DTO. TablaToDt types every column
        /// as object, so callers convert the cell values themselves.
        /// </summary>
        public System.Data.DataTable Obtener100ultimos(int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.Obtener100ultimos(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// A null sucursal is sent as ""; fecha is forwarded with its time part.
        /// </summary>
        public System.Data.DataTable ArqueosDiarios(string sucursal, System.DateTime fecha, int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.ArqueosDiarios(sucursal ?? "", fecha, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Only usuario is coalesced; the date and company go through unchanged.
        /// </summary>
        public System.Data.DataTable EstadoArqueo(System.DateTime fecha, string usuario, int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.EstadoArqueo(fecha, usuario ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// All nine arguments are forwarded in this order, including the spellings resividoG and
        /// aprovadoG. Only the two strings have null replaced by "".
        /// </summary>
        public System.Data.DataTable RecorrerArqueos(System.DateTime fecha, System.DateTime fecha1, string supervisor, int revisadoS, int enviadoS, int resividoG, int aprovadoG, int codempresa, string sucursal)
        {
            return TablaToDt(ServiceLocator.Arqueo.RecorrerArqueos(fecha, fecha1, supervisor ?? "", revisadoS, enviadoS, resividoG, aprovadoG, codempresa, sucursal ?? "")
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// sucursal and sucursal2 are both coalesced to "", and saldos is forwarded as an int
        /// without change.
        /// </summary>
        public System.Data.DataTable CuentasPendientes(System.DateTime fecha1, System.DateTime fecha2, int codempresa, string sucursal, string sucursal2, int saldos)
        {
            return TablaToDt(ServiceLocator.Arqueo.CuentasPendientes(fecha1, fecha2, codempresa, sucursal ?? "", sucursal2 ?? "", saldos).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Same argument pattern as Diferencias below: two dates, the company and a coalesced
        /// sucursal.
        /// </summary>
        public System.Data.DataTable Provisiones(System.DateTime fecha1, System.DateTime fecha2, int codempresa, string sucursal)
        {
            return TablaToDt(ServiceLocator.Arqueo.Provisiones(fecha1, fecha2, codempresa, sucursal ?? "").GetAwaiter().GetResult());
        }

        public System.Data.DataTable Diferencias(System.DateTime fecha1, System.DateTime fecha2, int codempresa, string sucursal)
        {
            return TablaToDt(ServiceLocator.Arqueo.Diferencias(fecha1, fecha2, codempresa, sucursal ?? "").GetAwaiter().GetResult());
        }

        /// <summary>Devuelve el resultado en la columna 'c'.</summary>
        public System.Data.DataTable UltimoArqueoReportado(int codempresa)
        {
            // The service returns a plain int, which is placed in a one-row table with an int
            // column so the result has the same DataTable shape as the other queries.
            int n = ServiceLocator.Arqueo.UltimoArqueoReportado(codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("c", typeof(int));
            t.Rows.Add(n);
            return t;
        }

        /// <summary>Devuelve el resultado en la columna 'c'.</summary>
        public System.Data.DataTable UltimoArqueoPrestamo(int codempresa)
        {
            // Same one-column, one-row wrapping as UltimoArqueoReportado; the table is never
            // empty, even when the service returns 0.
            int n = ServiceLocator.Arqueo.UltimoArqueoPrestamo(codempresa).GetAwaiter().GetResult();
            var t = new DataTable();
            t.Columns.AddDedup("c", typeof(int));
            t.Rows.Add(n);
            return t;
        }

        /// <summary>
        /// Every amount, including the three provision values and depositoBase, goes through
        /// ImporteArqueo. Both the parameter and the DTO field are spelled supervidor, and the
        /// initializer only compiles against that field name.
        /// </summary>
        public void AgregarReportado(int codrevision, int codarqueo, int codempresa, System.DateTime fecha, string codsucursal, double monto, string supervidor, int corregido, double provisionIVA, double provisionArriendo, double provisionPrestamo, double depositoBase)
        {
            ServiceLocator.Arqueo.AgregarReportado(new Entidades.Contracts.Dtos.ArqueoAgregarReportadoInputDto
            {
                codrevision = codrevision, codarqueo = codarqueo, codempresa = codempresa, fecha = fecha, codsucursal = codsucursal ?? "",
                monto = ImporteArqueo(monto), supervidor = supervidor ?? "", corregido = corregido, provisionIVA = ImporteArqueo(provisionIVA), provisionArriendo = ImporteArqueo(provisionArriendo),
                provisionPrestamo = ImporteArqueo(provisionPrestamo), depositoBase = ImporteArqueo(depositoBase)
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Estado here is an int, unlike the string estado property. It is forwarded unchanged
        /// together with the coalesced supervisor name.
        /// </summary>
        public void AprobarArqueo(string supervisor, int Estado, int codarqueo, int codempresa)
        {
            ServiceLocator.Arqueo.AprobarArqueo(supervisor ?? "", Estado, codarqueo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Takes the same int Estado and arqueo key as AprobarArqueo but sends no supervisor;
        /// nothing local changes.
        /// </summary>
        public void Arqueo_AnularporRobo(int Estado, int codarqueo, int codempresa)
        {
            ServiceLocator.Arqueo.AnularPorRobo(Estado, codarqueo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// depositado is an int forwarded unchanged; only supervisor has null replaced.
        /// </summary>
        public void ActualizarDepositoBase(string supervisor, int depositado, int codarqueo, int codempresa)
        {
            ServiceLocator.Arqueo.ActualizarDepositoBase(supervisor ?? "", depositado, codarqueo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Both branch codes are coalesced to "" before the blocking call.
        /// </summary>
        public void MovimientoCaja_Prestamo(int transaccion, int codempresa, string sucursalOrigen, string sucursalDestino)
        {
            ServiceLocator.Arqueo.MovimientoCajaPrestamo(transaccion, codempresa, sucursalOrigen ?? "", sucursalDestino ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// arqueo is the arqueo number and comes second here, after codempresa, unlike most methods
        /// in this class.
        /// </summary>
        public void MovimientoCaja_RestarDeducibles(int codempresa, int arqueo, string tipo1)
        {
            ServiceLocator.Arqueo.MovimientoCajaRestarDeducibles(codempresa, arqueo, tipo1 ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Takes codrevision rather than an arqueo number; both ints are forwarded unchanged.
        /// </summary>
        public void AgregarSobresAdministracion(int codrevision, int codempresa)
        {
            ServiceLocator.Arqueo.AgregarSobresAdministracion(codrevision, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Both amounts are converted separately through ImporteArqueo. The method and the service
        /// member it calls both keep the spelling Cacino.
        /// </summary>
        public void AgregarPrestamoCacino(int arqueo, int codempresa, double prestamo, double casino_negativo)
        {
            ServiceLocator.Arqueo.AgregarPrestamoCacino(arqueo, codempresa, ImporteArqueo(prestamo), ImporteArqueo(casino_negativo)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Null cuenta, referencia and tipo are sent as "", valor is converted, and codmov and
        /// arqueo go through unchanged.
        /// </summary>
        public void AgregarReferenciaDeposito(int arqueo, int codempresa, string cuenta, string referencia, double valor, string tipo, int codmov)
        {
            ServiceLocator.Arqueo.AgregarReferenciaDeposito(new Entidades.Contracts.Dtos.ArqueoAgregarReferenciaDepositoInputDto
            {
                arqueo = arqueo, codempresa = codempresa, cuenta = cuenta ?? "", referencia = referencia ?? "", valor = ImporteArqueo(valor),
                tipo = tipo ?? "", codmov = codmov
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the backend's reply as a table. A null reply gives an empty table with no
        /// columns, so reading a column by name needs a check first.
        /// </summary>
        public System.Data.DataTable BorrarMovimientos(int movimiento, int codempresa, string origen, int nroorigen)
        {
            return TablaToDt(ServiceLocator.Arqueo.BorrarMovimientos(movimiento, codempresa, origen ?? "", nroorigen).GetAwaiter().GetResult());
        }

        /// <summary>
        /// This overload takes (caja, codempresa) and returns the backend's table. The overload
        /// further down takes (codempresa, caja), returns nothing and calls
        /// ActualizarSaldoCajaVoid, so argument order alone decides which request is sent.
        /// </summary>
        public System.Data.DataTable ActualizarSaldoCaja(string caja, int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.ActualizarSaldoCaja(caja ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// A read-only query with the same (caja, codempresa) argument order as the table-returning
        /// ActualizarSaldoCaja.
        /// </summary>
        public System.Data.DataTable ConsultarSaldoCaja(string caja, int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.ConsultarSaldoCaja(caja ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Only sucursalOrigen is coalesced; this variant carries no amount.
        /// </summary>
        public void MovimientoCaja_Deposito_A_Base(int transaccion, int codempresa, string sucursalOrigen)
        {
            ServiceLocator.Arqueo.MovimientoCajaDepositoABase(transaccion, codempresa, sucursalOrigen ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same as the method above plus an amount, which is converted with ImporteArqueo.
        /// </summary>
        public void MovimientoCaja_Deposito_A_Base_Administracion(int transaccion, int codempresa, string sucursalOrigen, double valor)
        {
            ServiceLocator.Arqueo.MovimientoCajaDepositoABaseAdministracion(transaccion, codempresa, sucursalOrigen ?? "", ImporteArqueo(valor)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The method name is spelled DepositoVEnta, while the service member is
        /// MovimientoCajaDepositoVentaAdministracion; only valor is converted.
        /// </summary>
        public void MovimientoCaja_DepositoVEnta_A_Administracion(int transaccion, int codempresa, string sucursalOrigen, double valor)
        {
            ServiceLocator.Arqueo.MovimientoCajaDepositoVentaAdministracion(transaccion, codempresa, sucursalOrigen ?? "", ImporteArqueo(valor)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// fecha is forwarded with its time part, unlike the day-not-registered methods, which cut
        /// dates to .Date first.
        /// </summary>
        public System.Data.DataTable CalcularBaseMultiTurno3(System.DateTime fecha, int codempresa, string sucursal)
        {
            return TablaToDt(ServiceLocator.Arqueo.CalcularBaseMultiTurno3(fecha, codempresa, sucursal ?? "").GetAwaiter().GetResult());
        }

        /// <summary>
        /// Same argument order as CalcularBaseMultiTurno3: date, company, coalesced sucursal.
        /// </summary>
        public System.Data.DataTable Respuestas(System.DateTime fecha, int codempresa, string sucursal)
        {
            return TablaToDt(ServiceLocator.Arqueo.Respuestas(fecha, codempresa, sucursal ?? "").GetAwaiter().GetResult());
        }

        /// <summary>
        /// All four amounts pass through ImporteArqueo. tipo and tipo2 are separate strings, and
        /// both are coalesced to "".
        /// </summary>
        public void AgregarDeducible(int codarqueo, int codempresa, string codigo, string tipo, string sucursal, double valor, double recarga, double saldoAnterior, double total, string tipo2)
        {
            ServiceLocator.Arqueo.AgregarDeducible(new Entidades.Contracts.Dtos.ArqueoAgregarDeducibleInputDto
            {
                codarqueo = codarqueo, codempresa = codempresa, codigo = codigo ?? "", tipo = tipo ?? "", sucursal = sucursal ?? "",
                valor = ImporteArqueo(valor), recarga = ImporteArqueo(recarga), saldoAnterior = ImporteArqueo(saldoAnterior), total = ImporteArqueo(total), tipo2 = tipo2 ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The tipo2_inicio_o_final string is forwarded after null becomes ""; only saldo is
        /// converted.
        /// </summary>
        public void ModificarDeducible(int codarqueo, int codempresa, string codigo, string tipo2_inicio_o_final, double saldo)
        {
            ServiceLocator.Arqueo.ModificarDeducible(codarqueo, codempresa, codigo ?? "", tipo2_inicio_o_final ?? "", ImporteArqueo(saldo)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Four-argument form; the wider ObtenerDeducible below adds sucursal and tipo1.
        /// </summary>
        public System.Data.DataTable ObtenerDeducibleOLD(string tipoA, string tipo, int codarqueo, int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.ObtenerDeducibleOLD(tipoA ?? "", tipo ?? "", codarqueo, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// The six filters are forwarded in the order tipoA, tipo, codarqueo, codempresa, sucursal,
        /// tipo1, with every string coalesced. The platform and initial-deductible queries below
        /// use the same order.
        /// </summary>
        public System.Data.DataTable ObtenerDeducible(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(ServiceLocator.Arqueo.ObtenerDeducible(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "")
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Same six filters as ObtenerDeducible, sent to the platform query.
        /// </summary>
        public System.Data.DataTable ObtenerPlataformas(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(ServiceLocator.Arqueo.ObtenerPlataformas(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "").GetAwaiter().GetResult());
        }

        /// <summary>
        /// Identical arguments to ObtenerPlataformas, sent to a separate service member.
        /// </summary>
        public System.Data.DataTable ObtenerPlataformasCorrijeAdmin(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(ServiceLocator.Arqueo.ObtenerPlataformasCorrijeAdmin(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "")
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Same six-argument pattern, sent to ObtenerDeducibleInicial.
        /// </summary>
        public System.Data.DataTable ObtenerDeducible_Inicial(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            return TablaToDt(ServiceLocator.Arqueo.ObtenerDeducibleInicial(tipoA ?? "", tipo ?? "", codarqueo, codempresa, sucursal ?? "", tipo1 ?? "")
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Puts sucursal first and takes no arqueo number, unlike the other deductible queries.
        /// </summary>
        public System.Data.DataTable ObtenerDeducibleN(string sucursal, string tipoA, int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.ObtenerDeducibleN(sucursal ?? "", tipoA ?? "", codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// efectivo is an int here and is not converted; only valor and saldo pass through
        /// ImporteArqueo, and fecha keeps its time part.
        /// </summary>
        public void AgregarPrestamo(int codtransaccion, string codsucursalOrigen, string codsucursalDestino, int codempresa, int codarqueo, int efectivo, double valor, double saldo, string supervisor, System.DateTime fecha)
        {
            ServiceLocator.Arqueo.AgregarPrestamo(new Entidades.Contracts.Dtos.ArqueoAgregarPrestamoInputDto
            {
                codtransaccion = codtransaccion, codsucursalOrigen = codsucursalOrigen ?? "", codsucursalDestino = codsucursalDestino ?? "", codempresa = codempresa,
                codarqueo = codarqueo, efectivo = efectivo, valor = ImporteArqueo(valor), saldo = ImporteArqueo(saldo), supervisor = supervisor ?? "", fecha = fecha
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// tipo and tipo2 narrow what is removed for the arqueo; both are coalesced to "".
        /// </summary>
        public void BorrarDetallesAux(string tipo, string tipo2, int codarqueo, int codempresa)
        {
            ServiceLocator.Arqueo.BorrarDetallesAux(tipo ?? "", tipo2 ?? "", codarqueo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Takes only the arqueo key, with no type filters.
        /// </summary>
        public void BorrarDetallesAux3(int codarqueo, int codempresa)
        {
            ServiceLocator.Arqueo.BorrarDetallesAux3(codarqueo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// codempresa comes first here, then codarqueo.
        /// </summary>
        public void EliminaMovimientosCajaDeducibles(int codempresa, int codarqueo)
        {
            ServiceLocator.Arqueo.EliminaMovimientosCajaDeducibles(codempresa, codarqueo).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The int-first argument order selects this overload, which calls ActualizarSaldoCajaVoid
        /// and returns nothing, unlike ActualizarSaldoCaja(string, int) above.
        /// </summary>
        public void ActualizarSaldoCaja(int codempresa, string caja)
        {
            ServiceLocator.Arqueo.ActualizarSaldoCajaVoid(codempresa, caja ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the backend's table; a null sucursal is sent as "".
        /// </summary>
        public System.Data.DataTable Venta_Deposito(string sucursal, int codempresa)
        {
            return TablaToDt(ServiceLocator.Arqueo.VentaDeposito(sucursal ?? "", codempresa).GetAwaiter().GetResult());
        }

        #endregion

        #region Operaciones atómicas de Arqueo

        /// <summary>
        /// Static; it returns the service's result DTO unchanged. A null detalles list is sent as
        /// an empty one.
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoGuardarInicialAtomicoResultDto GuardarInicialAtomico(int codarqueo, int codempresa, string observacion, double apertura, string vendedor, string sucursal, System.Collections.Generic.List<DetalleArqueo> detalles)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoGuardarInicialAtomicoInputDto
            {
                codarqueo = codarqueo, codempresa = codempresa, observacion = observacion ?? "", apertura = ImporteArqueo(apertura),
                vendedor = vendedor ?? "", sucursal = sucursal ?? "", detalles = new System.Collections.Generic.List<Entidades.Contracts.Dtos.DetalleArqueoDto>()
            };
            if (detalles != null)
            {
                foreach (var d in detalles)
                {
                    var dto = d.BuildDto();
                    // A detail with a null or empty tipo is sent as "I"; a detail that already has
                    // a tipo keeps it.
                    if (string.IsNullOrEmpty(dto.tipo)) dto.tipo = "I";
                    input.detalles.Add(dto);
                }
            }
            return ServiceLocator.Arqueo.GuardarInicialAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Static. A null plataformas is sent as an empty list, cajaStatus defaults to "A" and the
        /// other caja strings to "". The caja fields are filled whether or not modificarCaja is
        /// true, and the flag itself is forwarded as given.
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoAperturaPlataformaAtomicoResultDto AperturaPlataformaAtomico(int codarqueo, int codempresa, bool editar, string observacion, string vendedor, string sucursal, double apertura, System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoAgregarDeducibleInputDto> plataformas, bool modificarCaja, string cajaUsuario, string cajaStatus, string cajaCodcaja, string cajaVendedor)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoAperturaPlataformaAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                editar = editar,
                observacion = observacion ?? "",
                vendedor = vendedor ?? "",
                sucursal = sucursal ?? "",
                apertura = ImporteArqueo(apertura),
                plataformas = plataformas ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoAgregarDeducibleInputDto>(),
                modificarCaja = modificarCaja,
                cajaUsuario = cajaUsuario ?? "",
                cajaStatus = cajaStatus ?? "A",
                cajaCodcaja = cajaCodcaja ?? "",
                cajaVendedor = cajaVendedor ?? ""
            };
            // Every platform item is overwritten with this call's codarqueo and codempresa. When
            // the caller passed a list, these are the caller's own objects, so they change too: an
            // item built with codarqueo 0 for arqueo 57 holds 57 afterwards, both in the request
            // and in the caller's list.
            foreach (var p in input.plataformas)
            {
                p.codarqueo = codarqueo;
                p.codempresa = codempresa;
            }
            return ServiceLocator.Arqueo.AperturaPlataformaAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Static. reabrirCaja and the caja strings travel together, cajaStatus defaults to "A"
        /// when null, and fechafin keeps its time part.
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoEliminarCierreAtomicoResultDto EliminarCierreAtomico(int codarqueo, int codempresa, System.DateTime fechafin, bool reabrirCaja, string cajaUsuario, string cajaCodcaja, string cajaStatus, string cajaVendedor)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoEliminarCierreAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                fechafin = fechafin,
                reabrirCaja = reabrirCaja,
                cajaUsuario = cajaUsuario ?? "",
                cajaCodcaja = cajaCodcaja ?? "",
                cajaStatus = cajaStatus ?? "A",
                cajaVendedor = cajaVendedor ?? ""
            };
            return ServiceLocator.Arqueo.EliminarCierreAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// totalVenta is the only amount. A null sucursal, supervisor, bank account, documento or
        /// descripcion is sent as "".
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoDepositoDiarioAtomicoResultDto DepositoDiarioAtomico(int codarqueo, int codempresa, System.DateTime fecha, string sucursal, double totalVenta, string supervisor, string codcuentabancaria, string documento, string descripcion)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoDepositoDiarioAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                fecha = fecha,
                sucursal = sucursal ?? "",
                totalVenta = ImporteArqueo(totalVenta),
                supervisor = supervisor ?? "",
                codcuentabancaria = codcuentabancaria ?? "",
                documento = documento ?? "",
                descripcion = descripcion ?? ""
            };
            return ServiceLocator.Arqueo.DepositoDiarioAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// items is forwarded as given, or as an empty list when null. Unlike plataformas
        /// elsewhere, its entries are not stamped with a key, so any per-item identifiers come from
        /// the caller.
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoReportarAtomicoResultDto ReportarAtomico(int codempresa, System.DateTime fecha, string supervisor, double provisionIVA, double provisionArriendo, double provisionPrestamo, double depositoBase, string sucursalMov, System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoReportarAtomicoItemDto> items)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoReportarAtomicoInputDto
            {
                codempresa = codempresa,
                fecha = fecha,
                supervisor = supervisor ?? "",
                provisionIVA = ImporteArqueo(provisionIVA),
                provisionArriendo = ImporteArqueo(provisionArriendo),
                provisionPrestamo = ImporteArqueo(provisionPrestamo),
                depositoBase = ImporteArqueo(depositoBase),
                sucursalMov = sucursalMov ?? "",
                items = items ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoReportarAtomicoItemDto>()
            };
            return ServiceLocator.Arqueo.ReportarAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// esEfectivo is an int forwarded unchanged, and items is never null in the request;
        /// entries are not stamped.
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoPrestamoAtomicoResultDto PrestamoAtomico(int codempresa, string sucursalOrigen, string sucursalDestino, int esEfectivo, string supervisor, System.DateTime fecha, System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoPrestamoAtomicoItemDto> items)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoPrestamoAtomicoInputDto
            {
                codempresa = codempresa,
                sucursalOrigen = sucursalOrigen ?? "",
                sucursalDestino = sucursalDestino ?? "",
                esEfectivo = esEfectivo,
                supervisor = supervisor ?? "",
                fecha = fecha,
                items = items ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoPrestamoAtomicoItemDto>()
            };
            return ServiceLocator.Arqueo.PrestamoAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Smallest atomic request: company, coalesced supervisor and the items list, with null
        /// replaced by an empty list.
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoDepositoBaseAtomicoResultDto DepositoBaseAtomico(int codempresa, string supervisor, System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoDepositoBaseAtomicoItemDto> items)
        {
            var input = new Entidades.Contracts.Dtos.ArqueoDepositoBaseAtomicoInputDto
            {
                codempresa = codempresa,
                supervisor = supervisor ?? "",
                items = items ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoDepositoBaseAtomicoItemDto>()
            };
            return ServiceLocator.Arqueo.DepositoBaseAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// One request carries the closing totals, the platform and deductible lines, agregar012
        /// with valor012, prestamoOtrosIngresos, the deposits and an optional cash-box close.
        /// estado defaults to "C" and codcaja to "", while esCorreccion and cerrarCaja are
        /// forwarded unchanged.
        /// </summary>
        public static Entidades.Contracts.Dtos.ArqueoCierrePronosticoAtomicoResultDto GuardarCierrePronosticoAtomico(
            int codarqueo,
            int codempresa,
            bool esCorreccion,
            string sucursal,
            string estado,
            string observacion,
            double montotarjeta,
            double montocheque,
            double montoTransferencia,
            double montoDeposito,
            double montocaja,
            double RetirosEfectivo,
            double otrosingresos,
            double total,
            int corregido,
            double casino,
            double ventaNegativa,
            double BaseFinal,
            System.DateTime fechafin,
            System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoAgregarDeducibleInputDto> plataformas,
            System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoAgregarDeducibleInputDto> deducibles,
            bool agregar012,
            double valor012,
            double prestamoOtrosIngresos,
            System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoCierrePronosticoDepositoDto> depositos,
            bool cerrarCaja,
            string codcaja)
        {
            // Every double parameter, including valor012 and prestamoOtrosIngresos, is converted
            // with ImporteArqueo. The three lists are replaced by empty ones when null.
            var input = new Entidades.Contracts.Dtos.ArqueoCierrePronosticoAtomicoInputDto
            {
                codarqueo = codarqueo,
                codempresa = codempresa,
                esCorreccion = esCorreccion,
                sucursal = sucursal ?? "",
                estado = estado ?? "C",
                observacion = observacion ?? "",
                montotarjeta = ImporteArqueo(montotarjeta),
                montocheque = ImporteArqueo(montocheque),
                montoTransferencia = ImporteArqueo(montoTransferencia),
                montoDeposito = ImporteArqueo(montoDeposito),
                montocaja = ImporteArqueo(montocaja),
                RetirosEfectivo = ImporteArqueo(RetirosEfectivo),
                otrosingresos = ImporteArqueo(otrosingresos),
                total = ImporteArqueo(total),
                corregido = corregido,
                casino = ImporteArqueo(casino),
                ventaNegativa = ImporteArqueo(ventaNegativa),
                BaseFinal = ImporteArqueo(BaseFinal),
                fechafin = fechafin,
                plataformas = plataformas ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoAgregarDeducibleInputDto>(),
                deducibles = deducibles ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoAgregarDeducibleInputDto>(),
                agregar012 = agregar012,
                valor012 = ImporteArqueo(valor012),
                prestamoOtrosIngresos = ImporteArqueo(prestamoOtrosIngresos),
                depositos = depositos ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.ArqueoCierrePronosticoDepositoDto>(),
                cerrarCaja = cerrarCaja,
                codcaja = codcaja ?? ""
            };
            // plataformas and deducibles items are both stamped with this call's key, which
            // changes the caller's objects when lists were passed in. Entries in depositos are
            // left untouched.
            foreach (var p in input.plataformas)
            {
                p.codarqueo = codarqueo;
                p.codempresa = codempresa;
            }
            foreach (var d in input.deducibles)
            {
                d.codarqueo = codarqueo;
                d.codempresa = codempresa;
            }
            // The result DTO is returned as the service sends it, after blocking on the call.
            return ServiceLocator.Arqueo.GuardarCierrePronosticoAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>Confirma que una operacion atomica ya se aplico, para que un reintento no la duplique. Devuelve false si el servicio no es el cliente de la API.</summary>
        public static bool ConfirmarOperacionAtomicaAplicada(string idempotencyKey)
        {
            // The type pattern binds ac only when the registered service is an ArqueoApiClient.
            // Otherwise && stops early and MarkAtomicOperationApplied is never called.
            return ServiceLocator.Arqueo is ArqueoApiClient ac && ac.MarkAtomicOperationApplied(idempotencyKey);
        }

        #endregion
    }
}
