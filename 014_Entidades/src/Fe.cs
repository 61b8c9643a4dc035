/*
 * Reads and writes the electronic invoicing data: per-company emisor settings in
 * t_facturacionemisor, per-document state rows in t_facturacionestadodocto, and pending-document
 * lists drawn from viewOpsxFacturar. Most methods build a SQL string and hand it to a fresh
 * DBDatos, using DatosTabla or RegistroTabla to read and ActualizarTabla to write. Text values are
 * quoted through Escapar, while numeric arguments are concatenated as they are. The state update
 * methods address rows by d_claveAcceso. AgregarLog instead writes audit rows through a
 * parameterised procedure call that never lets its failures escape.
 */
using System;
using System.Data;
using DBAccess;


namespace Entidades
{
    /// <summary>
    /// Keeps no state between calls; each method creates its own DBDatos or connection.
    /// </summary>
    public class Fe
    {

        public Fe()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' literal, so O'Brien
        /// becomes O''Brien. A null result concatenates as an empty string, so a null argument ends
        /// up as ''.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }


        public DataTable ObtenerOperacion()
        {
            DBDatos objDatos = new DBDatos();
            // Only operation types with c_status = 1 are listed, with code and description.
            return objDatos.DatosTabla("SELECT c_tipooperacion,d_tipooperacion "
                                    + " FROM t_facturacionTipOps "
                                    + " WHERE c_status = 1");
        }




        public DataTable CboObtenerOperacion()
        {
            DBDatos objDatos = new DBDatos();
            // Same rows as ObtenerOperacion, but only the description, aliased TipoDoc.
            return objDatos.DatosTabla("SELECT d_tipooperacion as TipoDoc"
                                    + " FROM t_facturacionTipOps "
                                    + " WHERE c_status = 1");

        }

        public DataTable ObtenerPendientes(DateTime fechaini, DateTime fechafin, String SqlString,int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // The dates travel as text from DateTime.ToString(), which follows the current
            // culture, and set dateformat dmy makes SQL Server read them day first. The three
            // DATEADDs move @fechafin to 23:59:29 of its day, which smalldatetime rounds down to
            // 23:59. In envio, ISNULL(b_emailenviado,'') turns a missing state row into 0, because
            // '' converts to bit 0, so such documents show 'No enviado'.
            return objDatos.DatosTabla(" set dateformat dmy "
            +"declare @fechaini smalldatetime='"+fechaini.ToString()+"',  @fechafin smalldatetime ='"+fechafin.ToString()+"' "
            +" set @fechafin = DATEADD(hour,23,@fechafin) "
            +" set @fechafin = DATEADD(minute,59,@fechafin) "
            +" set @fechafin = DATEADD(SECOND,29,@fechafin) "
            +"SELECT DISTINCT viewOpsxFacturar.TipoOp, viewOpsxFacturar.IdDoc, fec, Numdoc, ruc, nombre, IVA, aux, Total, "
            +" d_tipoOp, "
            +" d_EstadoComprobante=isnull((select top 1 d_EstadoComprobante from t_facturacionestadodocto where iddoc=viewOpsxFacturar.iddoc and viewOpsxFacturar.TipoOp=t_facturacionestadodocto.TipoOp and codempresa=empresa),''), "
            +" Mensaje=isnull((select top 1 d_Mensaje from t_facturacionestadodocto where iddoc=viewOpsxFacturar.iddoc and viewOpsxFacturar.TipoOp=t_facturacionestadodocto.TipoOp and codempresa=empresa),'') , "
            +" envio= case when isnull((select top 1 b_emailenviado from t_facturacionestadodocto where iddoc=viewOpsxFacturar.iddoc and viewOpsxFacturar.TipoOp=t_facturacionestadodocto.TipoOp and codempresa=empresa),'') = 0 then 'No enviado' else 'Enviado' end, claveacceso as Clave "
            +" FROM viewOpsxFacturar"
            +" LEFT JOIN t_facturacionestadodocto "
            +" ON viewOpsxFacturar.IdDoc = t_facturacionestadodocto.IdDoc "
            +" AND viewOpsxFacturar.TipoOp = t_facturacionestadodocto.TipoOp "
            +" WHERE nombre <> '' AND ruc <> '' and numdoc<>'' "
            +" and empresa=" + codempresa+" " + SqlString + " order by viewOpsxFacturar.TipoOp, Numdoc ");
        }

        // Variante via procedimiento almacenado con filtros tipados.
        public DataTable ObtenerPendientes(DateTime fechaini, DateTime fechafin,
                                            int codempresa, int? tipoOp,
                                            byte filtroEnvio, byte filtroAutorizacion,
                                            bool incluirConsumidorFinal)
        {
            DBDatos objDatos = new DBDatos();
            // Passes the typed filters straight to DBDatos.ObtenerPendientesSP; no SQL text is
            // built here.
            return objDatos.ObtenerPendientesSP(fechaini, fechafin, codempresa, tipoOp,
                                                  filtroEnvio, filtroAutorizacion, incluirConsumidorFinal);
        }

        public DataTable ObtenTipoOperacion(string pIdDoc,string psNoDoc,int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Can return several rows, or none, depending on how many operations of the company
            // match both IdDoc and Numdoc.
            return objDatos.DatosTabla(" SELECT TipoOp "
                                    + " FROM viewOpsxFacturar " 
                                    + " WHERE IdDoc = '" + Escapar(pIdDoc) + "' AND Numdoc='"+ Escapar(psNoDoc) + "' and empresa="+ codempresa);
        }

        public DataTable ObtenerDatos(int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // Empty table when the company has no emisor row.
            return objDatos.DatosTabla(" SELECT d_NombreRazonSoc,d_RUC,c_ambiente FROM t_facturacionemisor where codempresa=" + codempresa);
        }
        // Empresas cuyo emisor FE esta parametrizado.
        public DataTable ObtenerEmpresasFacturacion()
        {
            DBDatos objDatos = new DBDatos();
            // Rows with a NULL codempresa are skipped, and DISTINCT lists each company once, in
            // ascending order.
            return objDatos.DatosTabla("SELECT DISTINCT codempresa FROM t_facturacionemisor WHERE codempresa IS NOT NULL ORDER BY codempresa");
        }

        // Pendientes para el worker/CLI (NO para la UI):
        //   Incluye comprobantes ya AUTORIZADOS pero todavia sin enviar por email,
        //   para permitir que el worker complete la tarea si fallo el envio original.
        // Comparacion por DATE (no DATETIME) evita off-by-one por hora del comprobante.
        public DataTable ObtenerPendientesWorker(int codempresa, int lookbackDays)
        {
            // With lookbackDays 3 and today being the 10th, the date filter keeps documents dated
            // the 7th through the 10th, four calendar days inclusive; 0 keeps only today.
            DBDatos objDatos = new DBDatos();
            // OUTER APPLY picks one state row per document: AUTORIZADO first, then the row with
            // the email sent, then the highest d_claveAcceso. Example: rows DEVUELTA and
            // AUTORIZADO-unsent yield AUTORIZADO with EmailEnviado 0, which the second OR branch
            // keeps. A document with no state row gets estado '' and is kept by the first branch.
            return objDatos.DatosTabla(
                "SELECT DISTINCT " +
                "       v.empresa AS CodEmpresa, " +
                "       v.TipoOp, " +
                "       v.IdDoc, " +
                "       v.Fec AS FechaEmision, " +
                "       v.Numdoc, " +
                "       ISNULL(fe.d_EstadoComprobante, '') AS EstadoComprobante, " +
                "       CASE WHEN ISNULL(fe.b_emailenviado, 0) = 0 THEN 0 ELSE 1 END AS EmailEnviado " +
                "FROM viewOpsxFacturar v " +
                "OUTER APPLY ( " +
                "    SELECT TOP 1 f.d_EstadoComprobante, f.b_emailenviado " +
                "    FROM t_facturacionestadodocto f " +
                "    WHERE f.IdDoc = v.IdDoc " +
                "      AND f.TipoOp = v.TipoOp " +
                "      AND f.codempresa = v.empresa " +
                "    ORDER BY CASE WHEN f.d_EstadoComprobante = 'AUTORIZADO' THEN 0 ELSE 1 END, f.b_emailenviado DESC, f.d_claveAcceso DESC " +
                ") fe " +
                "WHERE v.empresa = " + codempresa + " " +
                "  AND v.TipoOp IN (1, 3, 4, 6) " +
                "  AND ISNULL(v.nombre, '') <> '' " +
                "  AND ISNULL(v.ruc, '') <> '' " +
                "  AND ISNULL(v.Numdoc, '') <> '' " +
                "  AND CAST(v.Fec AS date) >= CAST(DATEADD(day, -" + lookbackDays + ", GETDATE()) AS date) " +
                "  AND CAST(v.Fec AS date) <= CAST(GETDATE() AS date) " +
                "  AND ( " +
                "      ISNULL(fe.d_EstadoComprobante, '') IN ('', 'FIRMADO', 'DEVUELTA', 'ERROR', 'NO AUTORIZADO', 'PROCESANDOSE') " +
                "      OR (ISNULL(fe.d_EstadoComprobante, '') = 'AUTORIZADO' AND ISNULL(fe.b_emailenviado, 0) = 0) " +
                "  ) " +
                "ORDER BY v.Fec, v.TipoOp, v.Numdoc");
        }

        // Igual que ObtenerPendientesWorker pero limitado a documentos emitidos hoy
        // (lookbackDays no se usa).
        public DataTable ObtenerPendientesWorker_hoy(int codempresa, int lookbackDays)
        {
            DBDatos objDatos = new DBDatos();
            // DATEDIFF(day, Fec, GETDATE()) counts the midnights crossed, so 0 means the same
            // calendar day as the server clock. A document dated after today gives a negative
            // count and is left out. Row choice and state filter match ObtenerPendientesWorker.
            return objDatos.DatosTabla(
                "SELECT DISTINCT " +
                "       v.empresa AS CodEmpresa, " +
                "       v.TipoOp, " +
                "       v.IdDoc, " +
                "       v.Fec AS FechaEmision, " +
                "       v.Numdoc, " +
                "       ISNULL(fe.d_EstadoComprobante, '') AS EstadoComprobante, " +
                "       CASE WHEN ISNULL(fe.b_emailenviado, 0) = 0 THEN 0 ELSE 1 END AS EmailEnviado " +
                "FROM viewOpsxFacturar v " +
                "OUTER APPLY ( " +
                "    SELECT TOP 1 f.d_EstadoComprobante, f.b_emailenviado " +
                "    FROM t_facturacionestadodocto f " +
                "    WHERE f.IdDoc = v.IdDoc " +
                "      AND f.TipoOp = v.TipoOp " +
                "      AND f.codempresa = v.empresa " +
                "    ORDER BY CASE WHEN f.d_EstadoComprobante = 'AUTORIZADO' THEN 0 ELSE 1 END, f.b_emailenviado DESC, f.d_claveAcceso DESC " +
                ") fe " +
                "WHERE v.empresa = " + codempresa + " " +
                "  AND v.TipoOp IN (1, 3, 4, 6) " +
                "  AND ISNULL(v.nombre, '') <> '' " +
                "  AND ISNULL(v.ruc, '') <> '' " +
                "  AND ISNULL(v.Numdoc, '') <> '' " +
                "  AND DATEDIFF(day, v.Fec, GETDATE()) = 0 " +
                "  AND ( " +
                "      ISNULL(fe.d_EstadoComprobante, '') IN ('', 'FIRMADO', 'DEVUELTA', 'ERROR', 'NO AUTORIZADO', 'PROCESANDOSE') " +
                "      OR (ISNULL(fe.d_EstadoComprobante, '') = 'AUTORIZADO' AND ISNULL(fe.b_emailenviado, 0) = 0) " +
                "  ) " +
                "ORDER BY v.Fec, v.TipoOp, v.Numdoc");
        }

        public void UpFirmaClave(string rutafirma,string clave,string logo,int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sqlstring;

            // Overwrites signature path, password and logo on every emisor row of the company, and
            // updates nothing when none exists. The argument order here differs from
            // Insertar(clave, logo, firma).
            sqlstring = "UPDATE t_facturacionemisor SET d_RutaFirma='" + Escapar(rutafirma) + "',d_pwdfirma='" + Escapar(clave) + "',d_logo ='"+ Escapar(logo) + "' where codempresa=" + codempresa;

            objDatos.ActualizarTabla(sqlstring);
        }



        public void Agregar(
                            string piDocto,
                            int piTipoOp,
                            string psClaveAcceso,
                            string psComprobanteId,
                            int piEmailEnviado,
                            string psEstadoCom,
                            string psMsg,
                            string psNoAutorizacion,
                            string psNoComprobante,
                            string psFechaAutorizacion,
                            int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sqlstring;
            // Arguments are positional, so their order must match the procedure's parameter list.
            // piDocto goes in without quotes and must already be numeric text: "123" gives EXEC
            // sp_FacturacionEstadoDocto_Agregar 123,... The other strings are quoted through
            // Escapar.
            sqlstring = "EXEC sp_FacturacionEstadoDocto_Agregar " + piDocto + "," + piTipoOp + ",'" + Escapar(psClaveAcceso) + "','" + Escapar(psComprobanteId) + "'," + piEmailEnviado + ",'" + Escapar(psEstadoCom) + "','" + Escapar(psMsg) + "','" + Escapar(psNoAutorizacion) + "','" + Escapar(psNoComprobante) + "','" + Escapar(psFechaAutorizacion) + "'," + codempresa;
            objDatos.ActualizarTabla(sqlstring);
        }

        public void Eliminar(string piDocto, int piTipoOp, int codempresa)
        {
        }

        public string ObtenerEstadoDoc(string clave)
        {
            DBDatos objdatos = new DBDatos();
            DataRow precord = objdatos.RegistroTabla("select d_EstadoComprobante from t_facturacionestadodocto where d_claveAcceso='" + Escapar(clave) + "'"); ;
            // Returns the string "0" when no state row has this access key, so callers compare
            // with "0" rather than null. Otherwise it returns the first column of the row
            // RegistroTabla returned.
            if (precord == null)
            {
                return "0";
            }
            else
            {
                return precord[0].ToString();
            }
        }

        public void ActualizarEstadoEnvio(string clave, int resultado)
        {
            DBDatos objdatos = new DBDatos();
            // Sets the flag on every state row with this access key. The pending queries read 0 as
            // not sent and any other value as sent.
            string sqlstring = "update t_facturacionestadodocto set b_emailenviado=" + resultado + " where d_claveAcceso='" + Escapar(clave) + "'";
            objdatos.ActualizarTabla(sqlstring);
        }

        public void ActualizarEstado(string clave, string resultado)
        {
            DBDatos objdatos = new DBDatos();
            // The worker queries keep a document only for the state texts they list, or AUTORIZADO
            // with no email sent, so any other text drops it from their pending lists.
            string sqlstring = "update t_facturacionestadodocto set d_EstadoComprobante='" + Escapar(resultado) + "' where d_claveAcceso='" + Escapar(clave) + "'";
            objdatos.ActualizarTabla(sqlstring);
        }

        public void ActualizarFechaAu(string clave, string resultado)
        {
            DBDatos objdatos = new DBDatos();
            // The date is sent as a quoted string, so its format must be one the FechaAutorizacion
            // column accepts under the session's date settings.
            string sqlstring = "update t_facturacionestadodocto set FechaAutorizacion='" + Escapar(resultado) + "' where d_claveAcceso='" + Escapar(clave) + "'";
            objdatos.ActualizarTabla(sqlstring);
        }

        public void ActualizarFechaAu_Estado(string clave, string Estado, string resultado)
        {
            DBDatos objdatos = new DBDatos();
            // Date and state change in one UPDATE, so each matching row gets both together.
            string sqlstring = "update t_facturacionestadodocto set FechaAutorizacion='" + Escapar(resultado) + "',d_EstadoComprobante='" + Escapar(Estado) + "' where d_claveAcceso='" + Escapar(clave) + "'";
            objdatos.ActualizarTabla(sqlstring);
        }

        public void MarcarSftpAutorizadoSubido(string clave)
        {
            // A null, empty or blank key returns without touching the database; the Replace below
            // quotes the same way Escapar does.
            if (string.IsNullOrWhiteSpace(clave)) return;
            DBDatos objdatos = new DBDatos();
            string safe = clave.Replace("'", "''");
            string sqlstring = "update t_facturacionestadodocto set SftpAutorizadoOk=1 where d_claveAcceso='" + safe + "'";
            objdatos.ActualizarTabla(sqlstring);
        }




        // Auditoria del evento SRI via dbo.sp_FacturacionLog_Agregar.
        // Best-effort: cualquier error se registra y no se propaga.
        public void AgregarLog(int idDoc, int tipoOp, int codEmpresa, string logSRI)
        {
            // Supplies the same defaults the long overload would apply to nulls: INFO severity,
            // CLI origin, and no phase, SRI code or access key.
            AgregarLog(idDoc, tipoOp, codEmpresa, logSRI, null, "INFO", null, "CLI", null);
        }

        // Variante enriquecida (Fase/Severidad/CodigoSri/Origen/ClaveAcceso). Los nulos
        // se envian como NULL, salvo Severidad (INFO) y Origen (CLI).
        public void AgregarLog(int idDoc, int tipoOp, int codEmpresa, string logSRI,
                               string fase, string severidad, string codigoSri,
                               string origen, string claveAcceso)
        {
            // Every failure, including a command that runs past the 15-second timeout, is caught
            // below and passed to Logger. A failure of Logger itself is swallowed too, so this
            // method never throws.
            try
            {
                string cs = DBAccess.DBDatos.ObtenerCadenaConexion();
                // Without a connection string nothing is logged and nothing is reported.
                if (String.IsNullOrEmpty(cs)) return;
                using (System.Data.SqlClient.SqlConnection cnn = new System.Data.SqlClient.SqlConnection(cs))
                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.sp_FacturacionLog_Agregar", cnn))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandTimeout = 15;
                    cmd.Parameters.Add("@IdDoc", System.Data.SqlDbType.Int).Value = idDoc;
                    cmd.Parameters.Add("@TipoOp", System.Data.SqlDbType.Int).Value = tipoOp;
                    cmd.Parameters.Add("@CodEmpresa", System.Data.SqlDbType.Int).Value = codEmpresa;
                    // Size -1 maps to nvarchar(max), so the whole SRI text is sent; a null log
                    // goes as DBNull.
                    cmd.Parameters.Add("@LogSRI", System.Data.SqlDbType.NVarChar, -1).Value = (object)logSRI ?? System.DBNull.Value;
                    cmd.Parameters.Add("@Fase", System.Data.SqlDbType.VarChar, 20).Value = (object)fase ?? System.DBNull.Value;
                    // Unlike the other optional values, a null severity or origin is replaced by a
                    // default rather than DBNull; "CLI" fills Char(3) exactly.
                    cmd.Parameters.Add("@Severidad", System.Data.SqlDbType.VarChar, 10).Value = (object)severidad ?? "INFO";
                    cmd.Parameters.Add("@CodigoSri", System.Data.SqlDbType.VarChar, 10).Value = (object)codigoSri ?? System.DBNull.Value;
                    cmd.Parameters.Add("@Origen", System.Data.SqlDbType.Char, 3).Value = (object)origen ?? "CLI";
                    cmd.Parameters.Add("@ClaveAcceso", System.Data.SqlDbType.VarChar, 50).Value = (object)claveAcceso ?? System.DBNull.Value;
                    // The using blocks close the connection whether the call succeeds or throws.
                    cnn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                // No propagar al flujo principal.
                try { DBAccess.Logger.Log("AgregarLog", ex, null); } catch { }
            }
        }

        /// <summary>
        /// Copies the company row into a new emisor row. ruc goes to d_RUC, titulotributario1 to
        /// d_NombreRazonSoc, nombre to d_nombreComercial and direccion to d_dirmatriz, with empty
        /// strings for the establishment fields. firma goes into d_RutaFirma and clave into
        /// d_pwdfirma. With no empresa row for codempresa the SELECT yields nothing and no row is
        /// inserted.
        /// </summary>
        public void Insertar(string clave, string logo, string firma ,int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            // With no EmpresaTrib row, d_numeroespecial becomes '' and b_obligadoconta 0, since
            // the NULL comparison with 'SI' falls to ELSE. Only exactly 'SI' gives 1.
            String sqlstring = "INSERT INTO[dbo].[t_facturacionemisor] " +
            "          ([d_RUC] " +
            "          ,[d_NombreRazonSoc] " +
            "          ,[d_nombreComercial] " +
            "          ,[d_dirmatriz] " +
            "          ,[d_direstablecimiento] " +
            "          ,[d_codestablecimiento] " +
            "          ,[d_codptoemision] " +
            "          ,[b_contribuyenteesp] " +
            "          ,[d_numeroespecial] " +
            "          ,[b_obligadoconta] " +
            "          ,[d_logo] " +
            "          ,[n_tiempomaxespera]  " +
            "          ,[d_RutaFirma] " +
            "          ,[d_pwdfirma] " +
            "          ,[f_emision] " +
            "          ,[c_ambiente] " +
            "          ,[codempresa]) " +
            "          select ruc, titulotributario1, nombre, direccion ," + "'','','',0,isnull((select nroContribuyente from EmpresaTrib where codempresa=" + codempresa + "),''), " +
            "          (case when (select ObligadoContabilidad from EmpresaTrib where codempresa= " + codempresa + ")='SI' then 1 else 0 end) ,'" + Escapar(logo) + "',5, " +
            "		   '" + Escapar(firma) + "','" + Escapar(clave) + "', getdate(),2," + codempresa + " from empresa where codempresa=" + codempresa;

            objdatos.ActualizarTabla(sqlstring);
        }

        public void EliminarDatosTrib(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string SqlString;
            // Removes every emisor row of the company. Afterwards ObtenerInfo returns only its
            // blank row and UpFirmaClave updates nothing.
            SqlString = "DELETE FROM t_facturacionemisor WHERE codempresa=" + codempresa;
            objdatos.ActualizarTabla(SqlString);
        }

        public DataTable ObtenerInfo(int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            // UNION ALL adds a row of three empty strings, so the table is never empty. A company
            // without an emisor row gets only that row; one with it gets its row plus the blank
            // one, in an order the query does not fix.
            return objDatos.DatosTabla(" SELECT d_logo,d_RutaFirma,d_pwdfirma FROM t_facturacionemisor where codempresa=" + codempresa + " union all SELECT '' as d_logo,'' as d_RutaFirma, '' as d_pwdfirma ");
        }



    }
}
