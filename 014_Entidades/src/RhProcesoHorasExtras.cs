/*
 * Drives one company's monthly overtime pipeline, from downloading clock punches to preparing
 * draft payroll rows, and exposes the later steps of resolving, approving and promoting jornadas.
 * DescargarYProcesar runs six stages in a fixed order and records each one as an RhProcesoEtapa
 * with a traffic-light colour inside an RhProcesoResultado. Whether punches go through routing or
 * through staging depends on whether the company allows a shared clock. Errors in download,
 * promotion, detection or calculation end the run early, diagnostic problems only warn, and a
 * preparation error marks the result not ok but still attaches the summary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhProcesoHorasExtras
    {
        /// <summary>
        /// Traffic-light values for stages. GRIS is what a stage holds from its constructor until
        /// Marcar is called.
        /// </summary>
        public const string SEM_VERDE = "VERDE";
        public const string SEM_AMARILLO = "AMARILLO";
        public const string SEM_ROJO = "ROJO";
        public const string SEM_GRIS = "GRIS";

        public DataTable Resumen(int codempresa, int mes, int anio)
        {
            DBDatos d = new DBDatos();
            string sql = "EXEC spRhProcesoHorasExtras_Resumen " +
                         "@codempresa=" + codempresa + ",@mes=" + mes + ",@anio=" + anio;
            return d.DatosTabla(sql);
        }

        public DataTable DiagnosticoAreas(int codempresa, int mes, int anio)
        {
            DBDatos d = new DBDatos();
            string sql = "EXEC spRhDiagnosticoAreasEmpleado " +
                         "@codempresa=" + codempresa + ",@mes=" + mes + ",@anio=" + anio;
            return d.DatosTabla(sql);
        }

        public bool EsCompartido(int codempresa)
        {
            return ConfigApiReloj.PermiteRelojCompartido(codempresa);
        }

        public RhProcesoResultado DescargarYProcesar(int codempresa, int mes, int anio, string usuario, string pc)
        {
            RhProcesoResultado r = new RhProcesoResultado();

            // Read once and reused by both download and promotion, so the two stages always follow
            // the same path within one run.
            bool compartido = ConfigApiReloj.PermiteRelojCompartido(codempresa);
            r.modo = compartido ? "COMPARTIDO" : "STAGING";

            // ---- Etapa 1: Descarga del reloj.
            RhProcesoEtapa e1 = r.NuevaEtapa("descarga", "Descarga del reloj");
            try
            {
                // Logs in and checks the configuration, and any exception here is reported in the
                // catch below as a download failure.
                ConfigApiReloj cfg = AsegurarAuth(codempresa);
                if (compartido)
                {
                    RhEnrutamientoImportResult r1 = new RhMarcacionEnrutamiento().TraerARutear(codempresa, cfg.codempresaCentral, mes, anio, usuario);
                    r.apiRecibidas = r1.recibidas;
                    r.apiNuevas = r1.insertadas;
                    r.apiDuplicadas = r1.duplicadas;
                    r.apiOmitidas = r1.omitidas;
                }
                else
                {
                    RhMarcacionImportResult r1 = new RhMarcacionReloj().TraerAStaging(codempresa, cfg.codempresaCentral, mes, anio);
                    r.apiRecibidas = r1.recibidas;
                    r.apiNuevas = r1.insertadas;
                    r.apiDuplicadas = r1.duplicadas;
                    r.apiOmitidas = r1.omitidas;
                }
                // The stage count is the number of newly inserted punches, not the number
                // received.
                e1.cantidad = r.apiNuevas;
                // For example, 120 received, 100 new and 20 duplicates give "Recibidas 120, nuevas
                // 100, duplicadas 20.", and the omitted count is appended only when it is above
                // zero.
                e1.Marcar(SEM_VERDE, "Recibidas " + r.apiRecibidas + ", nuevas " + r.apiNuevas +
                    ", duplicadas " + r.apiDuplicadas +
                    (r.apiOmitidas > 0 ? ", omitidas " + r.apiOmitidas : "") + ".");
            }
            catch (Exception ex)
            {
                e1.Marcar(SEM_ROJO, "No se pudo descargar del reloj: " + ex.Message);
                r.ok = false;
                // Each early exit still tries to attach the summary. ResumenSeguro returns null
                // instead of throwing, so the stage failure is what the caller sees.
                r.resumen = ResumenSeguro(codempresa, mes, anio);
                return r;
            }

            // ---- Etapa 2: Promocion.
            // En modo compartido, ANTES de promover se reprocesa el enrutamiento.
            RhProcesoEtapa e2 = r.NuevaEtapa("promocion", "Promocion a RhMarcacion");
            try
            {
                if (compartido)
                {
                    RhMarcacionEnrutamiento enr = new RhMarcacionEnrutamiento();
                    // Promover is reached only if this reprocessing returns without an exception,
                    // and the call passes 0 and "" as shown.
                    enr.Reprocesar(codempresa, 0, "", mes, anio);
                    RhEnrutamientoPromocionResult r2 = enr.Promover(codempresa, mes, anio, usuario);
                    e2.cantidad = r2.promovidas;
                    // Con pendientes de revision NO es error bloqueante: el resto ya se
                    // promovio y el diagnostico se calcula igual.
                    e2.Marcar(r2.bloqueadas > 0 ? SEM_AMARILLO : SEM_VERDE,
                              "Promovidas " + r2.promovidas + ", duplicadas " + r2.duplicadas +
                              (r2.bloqueadas > 0 ? ", pendientes " + r2.bloqueadas + " (no bloquean)" : "") + ".");
                }
                else
                {
                    RhMarcacionImportResult r2 = new RhMarcacionReloj().Promover(codempresa, mes, anio);
                    e2.cantidad = r2.insertadas;
                    e2.Marcar(SEM_VERDE, "Promovidas " + r2.insertadas + ", duplicadas " + r2.duplicadas + ".");
                }
            }
            catch (Exception ex)
            {
                e2.Marcar(SEM_ROJO, "Error al promover marcaciones: " + ex.Message);
                r.ok = false;
                r.resumen = ResumenSeguro(codempresa, mes, anio);
                return r;
            }

            // ---- Etapa 3: Diagnostico de vinculacion/configuracion.
            RhProcesoEtapa e3 = r.NuevaEtapa("diagnostico", "Diagnostico de vinculacion/configuracion");
            try
            {
                // The diagnostic table is kept on the result whatever its content, so callers can
                // list the incidents themselves.
                r.incidencias = DiagnosticoAreas(codempresa, mes, anio);
                int problemas = ContarProblemas(r.incidencias);
                e3.cantidad = problemas;
                e3.Marcar(problemas > 0 ? SEM_AMARILLO : SEM_VERDE,
                          problemas > 0
                            ? problemas + " incidencias reportadas (no bloquean el lote)."
                            : "Sin incidencias de vinculacion.");
            }
            catch (Exception ex)
            {
                // Si falla, solo se reporta.
                e3.Marcar(SEM_AMARILLO, "No se pudo calcular el diagnostico: " + ex.Message);
            }

            // ---- Etapa 4: Deteccion de jornadas.
            RhProcesoEtapa e4 = r.NuevaEtapa("deteccion", "Deteccion de jornadas");
            try
            {
                // Unlike the diagnostic, a failure here ends the run with ok set to false, so the
                // calculation and preparation stages are never added.
                new RhJornadaDetectada().DetectarPeriodo(codempresa, mes, anio, false, usuario, pc);
                e4.Marcar(SEM_VERDE, "Deteccion ejecutada.");
            }
            catch (Exception ex)
            {
                e4.Marcar(SEM_ROJO, "Error en la deteccion de jornadas: " + ex.Message);
                r.ok = false;
                r.resumen = ResumenSeguro(codempresa, mes, anio);
                return r;
            }

            // ---- Etapa 5: Calculo automatico.
            RhProcesoEtapa e5 = r.NuevaEtapa("calculo", "Calculo de jornadas resueltas");
            try
            {
                // Calcular runs with soloPreview 0, so this stage writes results rather than only
                // previewing them.
                new RhHorasExtrasDiarias().Calcular(codempresa, mes, anio, "", usuario, pc);
                e5.Marcar(SEM_VERDE, "Calculo ejecutado (jornadas resueltas).");
            }
            catch (Exception ex)
            {
                e5.Marcar(SEM_ROJO, "Error en el calculo: " + ex.Message);
                r.ok = false;
                r.resumen = ResumenSeguro(codempresa, mes, anio);
                return r;
            }

            // ---- Etapa 6: Preparacion de borradores aprobables.
            // DetectarPeriodo y Calcular ya se ejecutaron en este ciclo.
            RhProcesoEtapa e6 = r.NuevaEtapa("preparacion", "Preparacion de borradores");
            try
            {
                new RhJornadaNomina().Preparar(codempresa, mes, anio, false, usuario, pc);
                e6.Marcar(SEM_VERDE, "Borradores preparados (estado BORRADOR).");
            }
            catch (Exception ex)
            {
                // This is the only failure that does not return early, so the summary at the end
                // is still attached.
                e6.Marcar(SEM_ROJO, "Error al preparar borradores: " + ex.Message);
                r.ok = false;
            }

            // Reached after a full success and after a preparation error.
            r.resumen = ResumenSeguro(codempresa, mes, anio);
            return r;
        }

        /// <summary>Jornadas del periodo aun no resueltas.</summary>
        public DataTable JornadasPorResolver(int codempresa, int mes, int anio)
        {
            return new RhJornadaDetectada().ObtenerPeriodo(codempresa, mes, anio, "POR_RESOLVER");
        }

        public DataRow ResolverJornada(long idJornada, string turno, string motivo, string usuario, string pc,
                                       int codempresa, int mes, int anio)
        {
            // The resolved row is returned even if the recalculation fails, because that
            // recalculation's errors are swallowed.
            DataRow d = new RhJornadaDetectada().ResolverManual(idJornada, turno, motivo, usuario, pc);
            // Recalcula para que la jornada resuelta ya figure en horas.
            try { new RhHorasExtrasDiarias().Calcular(codempresa, mes, anio, "", usuario, pc); } catch { }
            return d;
        }

        /// <summary>
        /// Confirma una jornada incompleta con el tipo de incidencia y los minutos indicados.
        /// </summary>
        public DataRow ConfirmarJornadaIncompleta(long idJornada, string turno, string tipoIncidencia,
                                                  int minutosTrabajados, int minutosNoTrabajados,
                                                  string motivo, string usuario, string pc)
        {
            return new RhJornadaDetectada().ConfirmarIncompleta(idJornada, turno, tipoIncidencia,
                minutosTrabajados, minutosNoTrabajados, motivo, usuario, pc);
        }

        /// <summary>Jornadas del periodo en estado BORRADOR.</summary>
        public DataTable HorasPorAprobar(int codempresa, int mes, int anio)
        {
            // Drafts and approved rows come from the same Consultar call, differing only in the
            // state string, BORRADOR here and APROBADO in Aprobadas.
            return new RhJornadaNomina().Consultar(codempresa, mes, anio, "BORRADOR");
        }

        public DataRow GuardarClasificacion(long id, decimal horasE, decimal horasS, string usuario, string pc)
        {
            return new RhJornadaNomina().Guardar(id, horasE, horasS, usuario, pc);
        }

        public DataRow Aprobar(long id, string usuario, string pc)
        {
            return new RhJornadaNomina().Aprobar(id, usuario, pc);
        }

        public DataTable Aprobadas(int codempresa, int mes, int anio)
        {
            return new RhJornadaNomina().Consultar(codempresa, mes, anio, "APROBADO");
        }

        /// <summary>
        /// Preview and real promotion differ only in the boolean passed to Promover: true here and
        /// false in PromoverARhHoras.
        /// </summary>
        public DataTable PreviewPromocionRhHoras(int codempresa, int mes, int anio, string usuario, string pc)
        {
            return new RhJornadaNomina().Promover(codempresa, mes, anio, true, usuario, pc);
        }

        public DataTable PromoverARhHoras(int codempresa, int mes, int anio, string usuario, string pc)
        {
            return new RhJornadaNomina().Promover(codempresa, mes, anio, false, usuario, pc);
        }

        /// <summary>
        /// Turns any error from Resumen into null, so callers of DescargarYProcesar must accept a
        /// null resumen.
        /// </summary>
        private DataTable ResumenSeguro(int codempresa, int mes, int anio)
        {
            try { return Resumen(codempresa, mes, anio); }
            catch { return null; }
        }

        /// <summary>
        /// Counts rows whose estadoConfiguracion is not exactly "OK". A null table gives 0, and if
        /// the column is missing every row counts. For three rows holding OK, X and DBNull the
        /// result is 2, because DBNull converts to "".
        /// </summary>
        private static int ContarProblemas(DataTable dt)
        {
            if (dt == null) { return 0; }
            int problemas = 0;
            foreach (DataRow row in dt.Rows)
            {
                if (!dt.Columns.Contains("estadoConfiguracion") ||
                    Convert.ToString(row["estadoConfiguracion"]) != "OK")
                {
                    problemas++;
                }
            }
            return problemas;
        }

        /// <summary>Carga y valida credenciales antes de exigir el token.</summary>
        private static ConfigApiReloj AsegurarAuth(int codempresa)
        {
            // The order of checks is fixed: credentials first, then the base URL set before login,
            // and the central company code checked only after a successful login.
            ConfigApiReloj cfg = ConfigApiReloj.Obtener(codempresa);
            if (cfg == null || string.IsNullOrEmpty(cfg.clientId) || string.IsNullOrEmpty(cfg.secret))
            {
                throw new InvalidOperationException("Esta empresa no tiene clientId/secret configurados en ConfigApiReloj.");
            }
            if (!string.IsNullOrWhiteSpace(cfg.baseUrl))
            {
                // BaseUrl is static, so this value applies to every later request through
                // HttpFactoryReloj until it is set again.
                HttpFactoryReloj.BaseUrl = cfg.baseUrl;
            }
            if (!HttpFactoryReloj.LoginConApiKey(cfg.clientId, cfg.secret))
            {
                throw new InvalidOperationException("No se pudo autenticar con el reloj. Verifique las credenciales y la conexion.");
            }
            if (cfg.codempresaCentral <= 0)
            {
                throw new InvalidOperationException("Esta empresa no tiene codempresaCentral configurado en ConfigApiReloj.");
            }
            return cfg;
        }
    }

    /// <summary>
    /// One pipeline stage, holding a key, title, colour, message and count. The count means new
    /// punches, promoted rows or incidents depending on the stage, and stays 0 for detection,
    /// calculation and preparation.
    /// </summary>
    public class RhProcesoEtapa
    {
        public string clave { get; set; }
        public string titulo { get; set; }
        public string semaforo { get; set; }
        public string mensaje { get; set; }
        public int cantidad { get; set; }

        public RhProcesoEtapa()
        {
            clave = ""; titulo = ""; semaforo = RhProcesoHorasExtras.SEM_GRIS; mensaje = "";
            cantidad = 0;
        }

        /// <summary>
        /// Overwrites only colour and message, while the caller sets cantidad separately.
        /// </summary>
        public void Marcar(string sem, string msg)
        {
            semaforo = sem; mensaje = msg;
        }
    }

    /// <summary>
    /// Aggregates a pipeline run. ok starts true and DescargarYProcesar only ever sets it to false,
    /// while etapas grows in stage order through NuevaEtapa.
    /// </summary>
    public class RhProcesoResultado
    {
        public bool ok { get; set; }
        public string modo { get; set; }
        public int apiRecibidas { get; set; }
        public int apiNuevas { get; set; }
        public int apiDuplicadas { get; set; }
        public int apiOmitidas { get; set; }
        public List<RhProcesoEtapa> etapas { get; private set; }
        public DataTable resumen { get; set; }
        public DataTable incidencias { get; set; }

        public RhProcesoResultado()
        {
            ok = true;
            modo = "";
            etapas = new List<RhProcesoEtapa>();
        }

        /// <summary>
        /// Adds the stage to the list before it runs, so a stage that fails is already present when
        /// its error is recorded.
        /// </summary>
        public RhProcesoEtapa NuevaEtapa(string clave, string titulo)
        {
            RhProcesoEtapa e = new RhProcesoEtapa();
            e.clave = clave; e.titulo = titulo;
            etapas.Add(e);
            return e;
        }
    }
}
