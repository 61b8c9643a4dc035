/*
 * Client-side document entity whose public properties form the shared state of the class. Fill
 * writes that state from a Documcp2Dto, and ToDto reads it back for Agregar and Modificar. The
 * keyed constructors and every synchronous method block on the async ServiceLocator.Documcp2 calls
 * with GetAwaiter().GetResult(). Table-shaped results become DataTables through ToDt. Unwrap
 * converts System.Text.Json elements into plain CLR values so that cells hold ordinary objects.
 */
using System;
using System.Data;
using System.Text.Json;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public partial class Documcp2
    {
        // Campos existentes
        public string tipodoc { get; set; }
        public string codproveedor { get; set; }
        public int numero { get; set; }
        /// <summary>
        /// Both dates start at a fixed early default rather than DateTime.MinValue. An instance
        /// that was never filled sends that value through ToDto.
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 1, 1);
        public DateTime fecvenc { get; set; } = new DateTime(1901, 1, 1);
        public string status { get; set; }
        public string tipodocaso { get; set; }
        public int numerodocaso { get; set; }
        public string numerocontrol { get; set; }
        public string numerodocprov { get; set; }
        public string numerocomp { get; set; }
        public string descripcion { get; set; }
        public string codimp { get; set; }
        public double totalexento { get; set; }
        public double totalimponible { get; set; }
        public double porcimp { get; set; }
        public double totalimpuesto { get; set; }
        public double totalneto { get; set; }
        /// <summary>
        /// Changing saldo here reaches the server only through Agregar or Modificar, because
        /// ActualizarSaldo takes its own saldo argument.
        /// </summary>
        public double saldo { get; set; }
        public string numeroplanillaimp { get; set; }
        // alias de compatibilidad
        public string numeroplanillaexp { get => numeroplanillaimp; set => numeroplanillaimp = value; }
        public string numeroexpedienteimp { get; set; }
        /// <summary>
        /// Fill overwrites this only when the DTO carries a nonzero company. For example, with
        /// codempresa 5 and a DTO value of 0, it stays 5.
        /// </summary>
        public int codempresa { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }

        /// <summary>
        /// Sets every string property to empty so a new instance never exposes null strings.
        /// Numbers start at 0 and the dates at their initializer value.
        /// </summary>
        public Documcp2()
        {
            tipodoc = ""; codproveedor = ""; status = ""; tipodocaso = "";
            numerocontrol = ""; numerodocprov = ""; numerocomp = "";
            descripcion = ""; codimp = ""; numeroplanillaimp = "";
            numeroexpedienteimp = ""; nroautorizacion = ""; codcorrelativo = "";
        }

        /// <summary>
        /// Blocks the calling thread until the lookup finishes. If no record matches, only
        /// codempresa is set, and tipodoc and numero stay empty and 0 rather than taking the
        /// arguments.
        /// </summary>
        public Documcp2(string tipodoc, int numero, int codempresa) : this()
        {
            this.codempresa = codempresa;
            var t = ServiceLocator.Documcp2.Top1ByTipoNumero(tipodoc, numero, codempresa).GetAwaiter().GetResult();
            if (t != null) Fill(t);
        }

        /// <summary>
        /// Unlike the three-argument constructor, tipodoc comes last here. The first two arguments
        /// identify the associated document.
        /// </summary>
        public Documcp2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc) : this()
        {
            this.codempresa = codempresa;
            var t = ServiceLocator.Documcp2.Top1ByAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).GetAwaiter().GetResult();
            if (t != null) Fill(t);
        }

        /// <summary>
        /// Maps a DTO onto the properties, replacing null strings with empty ones. Only status is
        /// trimmed: a padded value such as "A  " becomes "A", while other strings keep their
        /// spaces. Numbers and dates are copied as they are.
        /// </summary>
        private void Fill(Documcp2Dto d)
        {
            tipodoc = d.tipodoc ?? ""; codproveedor = d.codproveedor ?? ""; numero = d.numero;
            fecemis = d.fecemis; fecvenc = d.fecvenc;
            status = (d.status ?? "").Trim(); tipodocaso = d.tipodocaso ?? ""; numerodocaso = d.numerodocaso;
            numerocontrol = d.numerocontrol ?? ""; numerodocprov = d.numerodocprov ?? ""; numerocomp = d.numerocomp ?? "";
            descripcion = d.descripcion ?? ""; codimp = d.codimp ?? "";
            totalexento = d.totalexento; totalimponible = d.totalimponible; porcimp = d.porcimp;
            totalimpuesto = d.totalimpuesto; totalneto = d.totalneto; saldo = d.saldo;
            numeroplanillaimp = d.numeroplanillaimp ?? ""; numeroexpedienteimp = d.numeroexpedienteimp ?? "";
            codempresa = d.codempresa != 0 ? d.codempresa : codempresa;
            nroautorizacion = d.nroautorizacion ?? ""; codcorrelativo = d.codcorrelativo ?? "";
        }

        // ============ Metodos síncronos ============
        public int CantReg(int codempresa)
            => ServiceLocator.Documcp2.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The page size is passed to the service, which computes both positions. The two out
        /// values are assigned only after the call returns, so an exception leaves neither
        /// assigned.
        /// </summary>
        public void ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina,
            out int pagina, out int fila)
        {
            var r = ServiceLocator.Documcp2.ObtenerPosicion(tipodoc, numero, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = r.Pagina; fila = r.Fila;
        }

        /// <summary>
        /// A null response gives an empty DataTable rather than null, through ToDt.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosTipoDoc(string tipo, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerTodosTipoDoc(tipo, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientes(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesPlacaTransporte(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesCajaChica(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesSinFactura(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesISLR(codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesISLR2(codretencion, codcompra, codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesISLR3(codretencion, codcompra, codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesRIMUN(codrimun, codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa)
            => ToDt(ServiceLocator.Documcp2.ObtenerDocumentosPendientesRIVA(codriva, codproveedor, codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(string tipodoc, int numero, int codempresa)
            => ServiceLocator.Documcp2.ExisteReg(tipodoc, numero, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// ToDto replaces null strings with empty ones and copies numbers and dates unchanged. The
        /// alias numeroplanillaexp is not sent separately. Nothing from the call is written back,
        /// so numero keeps whatever value it had.
        /// </summary>
        public void Agregar() => ServiceLocator.Documcp2.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(string tipodoc, int codempresa)
            => ServiceLocator.Documcp2.ObtenerNumero(tipodoc, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Sends the same snapshot as Agregar. The instance is identified only by what its
        /// properties hold at the time of the call.
        /// </summary>
        public void Modificar() => ServiceLocator.Documcp2.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(string tipodoc, int numero, int codempresa)
            => ServiceLocator.Documcp2.Eliminar(tipodoc, numero, codempresa).GetAwaiter().GetResult();

        public int EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
            => ServiceLocator.Documcp2.EstaRepetido(codcompra, tipo, nrodoc, codproveedor, codempresa).GetAwaiter().GetResult();

        public int EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
            => ServiceLocator.Documcp2.EstaRepetido_10(codcompra, tipo, nrodoc, codproveedor, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Sends the given values in an input DTO, and this instance's saldo property is left
        /// untouched.
        /// </summary>
        public void ActualizarSaldo(double saldo, string tipodoc, int numero, int codempresa)
            => ServiceLocator.Documcp2.ActualizarSaldo(new Documcp2ActualizarSaldoInputDto
            { saldo = saldo, tipodoc = tipodoc, numero = numero, codempresa = codempresa })
                .GetAwaiter().GetResult();

        public string CodigoImpuestoExento()
            => ServiceLocator.Documcp2.CodigoImpuestoExento().GetAwaiter().GetResult();

        public bool ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcp2.ExisteRegAsociado(tipodocaso, numerodocaso, codempresa, tipodoc)
                .GetAwaiter().GetResult();

        public bool ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcp2.ExisteRegAsociado2(tipodocaso, numerodocaso, codempresa, tipodoc)
                .GetAwaiter().GetResult();

        public void AnularDocumcc(string tipodoc, int numerodoc, int codempresa)
            => ServiceLocator.Documcp2.AnularDocumcc(tipodoc, numerodoc, codempresa).GetAwaiter().GetResult();

        public void ActivarDocumcc(string tipodoc, int numerodoc, int codempresa)
            => ServiceLocator.Documcp2.ActivarDocumcc(tipodoc, numerodoc, codempresa).GetAwaiter().GetResult();

        public void AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcp2.AnularDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc)
                .GetAwaiter().GetResult();

        public void ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
            => ServiceLocator.Documcp2.ActivarDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc)
                .GetAwaiter().GetResult();

        /// <summary>
        /// The service result is read through its Resultado member, and a null Resultado becomes an
        /// empty string. The out parameter is therefore never null once the call returns.
        /// </summary>
        public void spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa, out string resultado)
        {
            var r = ServiceLocator.Documcp2.spCrearRetencioncxp(tipodoc, coddoc, codempresa).GetAwaiter().GetResult();
            resultado = r.Resultado ?? "";
        }

        public int ObtenerNumeroAdelanto(int codpago, int codempresa)
            => ServiceLocator.Documcp2.ObtenerNumeroAdelanto(codpago, codempresa).GetAwaiter().GetResult();

        // ============ Helpers ============
        private Documcp2Dto ToDto() => new Documcp2Dto
        {
            tipodoc = tipodoc ?? "", codproveedor = codproveedor ?? "", numero = numero,
            fecemis = fecemis, fecvenc = fecvenc,
            status = status ?? "", tipodocaso = tipodocaso ?? "", numerodocaso = numerodocaso,
            numerocontrol = numerocontrol ?? "", numerodocprov = numerodocprov ?? "", numerocomp = numerocomp ?? "",
            descripcion = descripcion ?? "", codimp = codimp ?? "",
            totalexento = totalexento, totalimponible = totalimponible, porcimp = porcimp,
            totalimpuesto = totalimpuesto, totalneto = totalneto, saldo = saldo,
            numeroplanillaimp = numeroplanillaimp ?? "", numeroexpedienteimp = numeroexpedienteimp ?? "",
            codempresa = codempresa, nroautorizacion = nroautorizacion ?? "", codcorrelativo = codcorrelativo ?? ""
        };

        /// <summary>
        /// Builds a table with one column per entry in Columnas, each typed as object so any
        /// unwrapped value fits. A null source gives an empty table with no columns.
        /// </summary>
        private static DataTable ToDt(Documcp2TablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in src.Filas)
            {
                var row = dt.NewRow();
                // Cells are matched to columns by position and bounded by both counts. With 3
                // columns, a 4-value row drops its fourth value, and a 2-value row leaves the
                // third cell at the column default, DBNull.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every loaded row as Unchanged, so change tracking on the returned table
            // reports nothing from the load itself.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Values deserialized into object by System.Text.Json arrive as JsonElement, and this
        /// converts them to CLR values. Anything else, including values that are already plain
        /// objects, is returned as is.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        // A string that TryGetDateTime accepts in ISO 8601 form becomes a
                        // DateTime, and any other string stays a string. One column can therefore
                        // hold both types.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return je.GetString();
                    case JsonValueKind.Number:
                        // Tries the narrowest numeric type first: 42 becomes int, 3000000000
                        // becomes long because it exceeds Int32, and 1.5 becomes decimal. Double
                        // is used only when decimal fails, as with 1e300.
                        if (je.TryGetInt32(out var i)) return i;
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        return je.GetDouble();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind come back as their text through
                    // JsonElement.ToString, so nested JSON reaches the table as a string.
                    default: return je.ToString();
                }
            }
            return v;
        }
    }
}
