using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Entidades.Contracts.CajaChicaCircuitos;
using Entidades.Contracts.CajaChicaCircuitos.D;

namespace Entidades.Client.CajaChicaCircuitos.D
{
    // Adapters puros Dto -> DataTable para las grillas del panel de caja chica: el cliente WinForms presenta una tabla,
    // nunca un *Dto directo, y los importes se quedan como decimal (DBNull donde el valor no esta configurado).
    public static class CajaChicaPanelPresentacion
    {
        // Columnas de importe de la tabla de cajas, todas decimal.
        public static readonly string[] ColumnasImporte = new string[] { "MontoFondo", "LimitePorGasto", "UmbralAutorizacion", "Efectivo", "AutorizadoSinPagar", "PendienteSustento", "PendienteReposicionElegible", "ReposicionesSolicitadas", "DiferenciaFondo" };

        // Tabla de cajas del panel: codcaja, nombre, nivel, politica, importes, ultima reposicion, cierre, responsable y si
        // quien mira es autorizador. Fondo, limite, umbral y diferencia quedan en DBNull cuando no estan configurados.
        public static DataTable TablaCajas(System.Collections.Generic.IEnumerable<CajaChicaPanelFilaDto> filas)
        {
            DataTable t = new DataTable("CajasChica");
            t.Columns.Add("Codcaja", typeof(string));
            t.Columns.Add("Nombre", typeof(string));
            t.Columns.Add("Nivel", typeof(int));
            t.Columns.Add("NivelNombre", typeof(string));
            t.Columns.Add("Inactiva", typeof(bool));
            t.Columns.Add("PoliticaVersion", typeof(int));
            t.Columns.Add("EstadoConfiguracion", typeof(string));
            foreach (string colImporte in ColumnasImporte) t.Columns.Add(colImporte, typeof(decimal));
            t.Columns.Add("UltimaReposicion", typeof(DateTime));
            t.Columns.Add("EstadoCierre", typeof(string));
            t.Columns.Add("FechaUltimoCierre", typeof(DateTime));
            t.Columns.Add("Responsable", typeof(string));
            t.Columns.Add("ActorEsAutorizador", typeof(bool));
            foreach (CajaChicaPanelFilaDto f in filas ?? System.Linq.Enumerable.Empty<CajaChicaPanelFilaDto>())
            {
                DataRow r = t.NewRow();
                r["Codcaja"] = f.Codcaja ?? "";
                r["Nombre"] = f.Nombre ?? "";
                r["Nivel"] = f.Nivel;
                r["NivelNombre"] = f.NivelNombre ?? "";
                r["Inactiva"] = f.Inactiva;
                r["PoliticaVersion"] = f.PoliticaVersion;
                r["EstadoConfiguracion"] = f.EstadoConfiguracion ?? "";
                r["MontoFondo"] = Nulo(f.MontoFondo);
                r["LimitePorGasto"] = Nulo(f.LimitePorGasto);
                r["UmbralAutorizacion"] = Nulo(f.UmbralAutorizacion);
                r["Efectivo"] = f.Efectivo;
                r["AutorizadoSinPagar"] = f.AutorizadoSinPagar;
                r["PendienteSustento"] = f.PendienteSustento;
                r["PendienteReposicionElegible"] = f.PendienteReposicionElegible;
                r["ReposicionesSolicitadas"] = f.ReposicionesSolicitadas;
                r["DiferenciaFondo"] = Nulo(f.DiferenciaFondo);
                r["UltimaReposicion"] = f.UltimaReposicion.HasValue ? (object)f.UltimaReposicion.Value : DBNull.Value;
                r["EstadoCierre"] = f.EstadoCierre ?? "";
                r["FechaUltimoCierre"] = f.FechaUltimoCierre.HasValue ? (object)f.FechaUltimoCierre.Value : DBNull.Value;
                r["Responsable"] = f.Responsable ?? "";
                r["ActorEsAutorizador"] = f.ActorEsAutorizador;
                t.Rows.Add(r);
            }
            t.AcceptChanges();
            return t;
        }

        public static DataTable TablaPendientes(System.Collections.Generic.IEnumerable<CajaChicaAutorizacionPendienteDto> pendientes)
        {
            DataTable t = new DataTable("Pendientes");
            t.Columns.Add("DocumentoId", typeof(long));
            t.Columns.Add("DocumentoTipo", typeof(string));
            t.Columns.Add("Fecha", typeof(DateTime));
            t.Columns.Add("Codcaja", typeof(string));
            t.Columns.Add("Nivel", typeof(int));
            t.Columns.Add("PoliticaVersion", typeof(int));
            t.Columns.Add("Descripcion", typeof(string));
            t.Columns.Add("Beneficiario", typeof(string));
            t.Columns.Add("MontoBruto", typeof(decimal));
            t.Columns.Add("MontoRetencion", typeof(decimal));
            t.Columns.Add("MontoNeto", typeof(decimal));
            t.Columns.Add("Solicitante", typeof(string));
            t.Columns.Add("EstadoDocumento", typeof(string));
            t.Columns.Add("Condiciones", typeof(string));
            t.Columns.Add("HashCondiciones", typeof(string));
            t.Columns.Add("ActorPuedeAutorizar", typeof(bool));
            t.Columns.Add("MotivoNoPuedeAutorizar", typeof(string));
            foreach (CajaChicaAutorizacionPendienteDto p in pendientes ?? System.Linq.Enumerable.Empty<CajaChicaAutorizacionPendienteDto>())
            {
                t.Rows.Add(
                    p.DocumentoId,
                    p.DocumentoTipo ?? "",
                    p.Fecha,
                    p.Codcaja ?? "",
                    p.Nivel,
                    p.PoliticaVersion,
                    p.Descripcion ?? "",
                    (p.BeneficiarioCodigo + (string.IsNullOrWhiteSpace(p.BeneficiarioNombre) ? "" : " - " + p.BeneficiarioNombre)).Trim(),
                    p.MontoBruto,
                    p.MontoRetencion,
                    p.MontoNeto,
                    p.Solicitante ?? "",
                    p.EstadoDocumento ?? "",
                    p.Condiciones ?? "",
                    p.HashCondiciones ?? "",
                    p.ActorPuedeAutorizar,
                    p.MotivoNoPuedeAutorizar ?? "");
            }
            t.AcceptChanges();
            return t;
        }

        // Tabla del reporte de movimientos de caja chica. Egreso/Ingreso siempre salen numericos (un anulado queda en 0 y
        // con Estado "ANULADO"); Naturaleza vacia se muestra como SIN_CLASIFICAR, y EstadoSustento vacio tambien en los
        // egresos. Sin movimientos se devuelve la tabla VACIA, nunca null.
        public static DataTable TablaMovimientos(System.Collections.Generic.IEnumerable<CajaChicaMovimientoReporteDto> movimientos)
        {
            DataTable t = new DataTable("Movimientos");
            t.Columns.Add("Codcaja", typeof(string));
            t.Columns.Add("Codmovimiento", typeof(int));
            t.Columns.Add("Fecha", typeof(DateTime));
            t.Columns.Add("Tipo", typeof(string));
            t.Columns.Add("Origen", typeof(string));
            t.Columns.Add("Nroorigen", typeof(int));
            t.Columns.Add("Naturaleza", typeof(string));
            t.Columns.Add("Descripcion", typeof(string));
            t.Columns.Add("Documento", typeof(string));
            t.Columns.Add("Beneficiario", typeof(string));
            t.Columns.Add("Egreso", typeof(decimal));
            t.Columns.Add("Ingreso", typeof(decimal));
            t.Columns.Add("MontoRepuesto", typeof(decimal));
            t.Columns.Add("MontoPendiente", typeof(decimal));
            t.Columns.Add("EstadoSustento", typeof(string));
            t.Columns.Add("Estado", typeof(string));
            t.Columns.Add("Anulado", typeof(bool));
            foreach (CajaChicaMovimientoReporteDto m in movimientos ?? System.Linq.Enumerable.Empty<CajaChicaMovimientoReporteDto>())
            {
                decimal egreso = !m.Anulado && m.Operacion == "-" ? m.Monto : 0m;
                decimal ingreso = !m.Anulado && m.Operacion == "+" ? m.Monto : 0m;
                t.Rows.Add(
                    m.Codcaja ?? "",
                    m.Codmovimiento,
                    m.Fecha,
                    m.Codtipo + " " + m.Operacion,
                    m.Origen ?? "",
                    m.Nroorigen,
                    string.IsNullOrEmpty(m.Naturaleza) ? "SIN_CLASIFICAR" : m.Naturaleza,
                    m.Descripcion ?? "",
                    m.Documento ?? "",
                    m.Beneficiario ?? "",
                    egreso,
                    ingreso,
                    m.MontoRepuesto,
                    m.MontoPendiente,
                    string.IsNullOrEmpty(m.EstadoSustento) ? (m.Operacion == "-" ? "SIN_CLASIFICAR" : "") : m.EstadoSustento,
                    m.Anulado ? "ANULADO" : (m.EstadoMovimiento ?? ""),
                    m.Anulado);
            }
            t.AcceptChanges();
            return t;
        }

        // "<que>: <n> registro(s). | NO SE PUDO CONSULTAR - <detalle canonico> | sin datos." para la barra de estado. Una
        // consulta que fallo nunca se presenta como "sin datos": el detalle sale del mismo interprete HTTP de toda la superficie.
        public static string EstadoConsulta(string que, int filas, Exception error)
        {
            if (error != null)
            {
                CajaChicaErrorInterpretado err = CajaChicaErrorHttp.Interpretar(error);
                return que + ": NO SE PUDO CONSULTAR - " + err.Mensaje;
            }
            return que + ": " + (filas == 0 ? "sin datos." : filas.ToString(CultureInfo.InvariantCulture) + " registro(s).");
        }

        // Habilitador del boton Autorizar: hay una fila seleccionada que el backend marco como autorizable por quien mira,
        // con hash de condiciones, sobre una caja de nivel 2 o 3.
        public static bool PuedeAutorizar(int nivelCaja, bool haySeleccion, bool actorPuedeAutorizar, string hashCondiciones)
        {
            return haySeleccion
                && actorPuedeAutorizar
                && !string.IsNullOrWhiteSpace(hashCondiciones)
                && (nivelCaja == 2 || nivelCaja == 3);
        }

        private static object Nulo(decimal? valor)
        {
            return valor.HasValue ? (object)valor.Value : DBNull.Value;
        }
    }
}
