/*
 * Maps one row of the MovimientoBanco table for a company, keyed by codmovimiento plus codempresa,
 * and wraps the SQL that reads, inserts, updates, cancels and reconciles those rows. Each database
 * method creates its own DBAccess.DBDatos and sends a text command or a stored procedure call
 * through it, so this class keeps no connection between calls. The loading constructor fills the
 * private fields from one row, and Agregar, AgregarSp, Agregar2 and Modificar read those same
 * fields to build their statements, so a caller sets the properties or loads an instance before
 * calling them. Methods ending in ConTransaccion send the same text as their plain twins through
 * ActualizarTablaTransaccion instead of ActualizarTabla or DatosTabla. The reversal lookups join
 * the Comprobante table on origen 'BAN' and nroorigen to pair a movement with the voucher that
 * reversed it.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Data;
namespace Entidades
{
    public class MovimientoBanco
    {
        #region Atributos
        /// <summary>
        /// Backing fields for the properties below. The loading constructor writes them from a
        /// database row, and the insert and update methods read them directly when building SQL, so
        /// a value set through a property is exactly what gets written.
        /// </summary>
        private int pcodmovimiento;
        private string pcodcuentabancaria;
        private string pcodtipo;
        /// <summary>
        /// Movement date. The insert and update methods write it as yyyyMMdd, and it holds the
        /// constructor's placeholder date when the column was empty or NULL.
        /// </summary>
        private DateTime pfecha;
        /// <summary>
        /// Read by the loading constructor, but not written by Agregar, Agregar2 or Modificar.
        /// </summary>
        private DateTime pfechainc;
        private string pdescripcion;
        private string pdocumento;
        /// <summary>
        /// Amount. Before it goes into SQL text, any comma in its ToString output is turned into a
        /// dot. For example, 1250,75 under a comma-decimal culture becomes the literal 1250.75.
        /// </summary>
        private double pmonto;
        /// <summary>
        /// 'BAN' is the value the reversal lookups filter on in Comprobante and that
        /// ObtenerMovimientosRealizados filters on in this table.
        /// </summary>
        private string porigen;
        /// <summary>
        /// Paired with porigen to name the source document. The reversal queries match
        /// Comprobante.nroorigen against codmovimiento, not against this field.
        /// </summary>
        private int pnroorigen;
        /// <summary>
        /// Written into SQL like pmonto, with commas swapped for dots.
        /// </summary>
        private double pitf;
        private int pcodempresa;
        private string pcodcuentaingresoegreso;
        /// <summary>
        /// Integer flag. ObtenerMovimiento shows it as 'ANU' when it equals 1. Agregar writes it on
        /// insert and Modificar leaves it as it is in the table.
        /// </summary>
        private int panulado;
        /// <summary>
        /// Written by Agregar and by ModificarConciliado. ObtenerMovimiento labels this column 'C.
        /// Borrador'.
        /// </summary>
        private int pconciliado;
        /// <summary>
        /// Changed only by ModificarConciliado2, which always writes it together with
        /// fechaconciliado.
        /// </summary>
        private int pconciliado2;
        private DateTime pfechaconciliado;
        private DateTime pfechaRegistro;
        /// <summary>
        /// These five fields have default private access. Unlike the other string fields, they go
        /// through EscaparSql when written, so a null value is stored as an empty string.
        /// </summary>
        string pdui;
        string pgasto;
        string pcentro;
        string pcodsucursal;
        string paux;
        #endregion

        #region Propiedades
        /// <summary>
        /// Each property reads and writes its p-prefixed field with no validation. Nothing reaches
        /// the database until one of the Agregar or Modificar methods runs.
        /// </summary>
        public int codmovimiento
        {
            get { return pcodmovimiento; }
            set { pcodmovimiento = value; }
        }
        public string codcuentabancaria
        {
            get { return pcodcuentabancaria; }
            set { pcodcuentabancaria = value; }
        }
        public string codtipo
        {
            get { return pcodtipo; }
            set { pcodtipo = value; }
        }
        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }
        public DateTime fechainc
        {
            get { return pfechainc; }
            set { pfechainc = value; }
        }
        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        public string documento
        {
            get { return pdocumento; }
            set { pdocumento = value; }
        }
        public double monto
        {
            get { return pmonto; }
            set { pmonto = value; }
        }
        public string origen
        {
            get { return porigen; }
            set { porigen = value; }
        }
        public int nroorigen
        {
            get { return pnroorigen; }
            set { pnroorigen = value; }
        }
        public double itf
        {
            get { return pitf; }
            set { pitf = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string codcuentaingresoegreso
        {
            get { return pcodcuentaingresoegreso; }
            set { pcodcuentaingresoegreso = value; }
        }
        public int anulado
        {
            get { return panulado; }
            set { panulado = value; }
        }
        public int conciliado
        {
            get { return pconciliado; }
            set { pconciliado = value; }
        }
        public int conciliado2
        {
            get { return pconciliado2; }
            set { pconciliado2 = value; }
        }
        public DateTime fechaconciliado
        {
            get { return pfechaconciliado; }
            set { pfechaconciliado = value; }
        }
        public DateTime fechaRegistro
        {
            get { return pfechaRegistro; }
            set { pfechaRegistro = value; }
        }
        public string dui
        {
            get { return pdui; }
            set { pdui = value; }
        }
        public string gasto
        {
            get { return pgasto; }
            set { pgasto = value; }
        }
        public string centro
        {
            get { return pcentro; }
            set { pcentro = value; }
        }
        public string codsucursal
        {
            get { return pcodsucursal; }
            set { pcodsucursal = value; }
        }
        public string aux
        {
            get { return paux; }
            set { paux = value; }
        }
        #endregion

        #region Constructores

        /// <summary>
        /// Leaves every field at its CLR default: null strings, zero numbers and DateTime.MinValue.
        /// </summary>
        public MovimientoBanco()
        {
            //No hago nada
        }
        /// <summary>
        /// Loads the row for the given movement and company. If found, each column is copied:
        /// numeric columns are parsed from their text form, and empty date columns get the
        /// placeholder date. If not found, fields are reset to empty strings, zeros and the
        /// placeholder date, so codmovimiento reading 0 tells the caller nothing was found.
        /// </summary>
        public MovimientoBanco(Int32 codmovimiento, Int32 codempresa)
        {

            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            System.Data.DataRow row = datos.RegistroTabla("SELECT codmovimiento,codcuentabancaria,codtipo,fecha,fechainc,descripcion,documento,monto,origen,nroorigen,itf,codempresa,codcuentaingresoegreso,anulado,conciliado,conciliado2,fechaconciliado,DUI,gasto,fechaRegistro,centro ,codsucursal,aux FROM MovimientoBanco where codmovimiento='" + codmovimiento.ToString() + "' and codempresa=" + codempresa.ToString());

            // RegistroTabla gives null when the query returns no row, which sends control to the
            // reset branch.
            if (row != null)
            {
                this.pcodmovimiento = Int32.Parse(row["codmovimiento"].ToString());
                this.pcodcuentabancaria = row["codcuentabancaria"].ToString();
                this.pcodtipo = row["codtipo"].ToString();
                // DBNull.ToString() returns an empty string. This check therefore catches NULL
                // dates as well as empty ones and swaps in the placeholder date instead of handing
                // empty text to Convert.ToDateTime.
                if (row["fecha"].ToString() == "")
                    this.pfecha = Convert.ToDateTime("01/01/1901");
                else
                    this.pfecha = Convert.ToDateTime(row["fecha"].ToString());
                if (row["fechainc"].ToString() == "")
                    this.pfechainc = Convert.ToDateTime("01/01/1901");
                else
                    this.pfechainc = Convert.ToDateTime(row["fechainc"].ToString());
                // Same empty-to-placeholder rule for fechaRegistro, which the text inserts fill
                // with getdate() on the server.
                if (row["fechaRegistro"].ToString() == "")
                    this.pfechaRegistro = Convert.ToDateTime("01/01/1901");
                else
                    this.pfechaRegistro = Convert.ToDateTime(row["fechaRegistro"].ToString());
                this.pdescripcion = row["descripcion"].ToString();
                this.pdocumento = row["documento"].ToString();
                // The value is turned to text and parsed back with double.Parse, both under the
                // current culture, so the round trip stays within one culture.
                this.pmonto = double.Parse(row["monto"].ToString());
                this.porigen = row["origen"].ToString();
                this.pnroorigen = Int32.Parse(row["nroorigen"].ToString());
                this.pitf = double.Parse(row["itf"].ToString());
                this.pcodempresa = Int32.Parse(row["codempresa"].ToString());
                this.pcodcuentaingresoegreso = row["codcuentaingresoegreso"].ToString();
                this.panulado = Int32.Parse(row["anulado"].ToString());
                this.pconciliado = Int32.Parse(row["conciliado"].ToString());
                this.pconciliado2 = Int32.Parse(row["conciliado2"].ToString());
                if (row["fechaconciliado"].ToString() == "")
                    this.pfechaconciliado = Convert.ToDateTime("01/01/1901");
                else
                    this.pfechaconciliado = Convert.ToDateTime(row["fechaconciliado"].ToString());
                this.pdui = row["DUI"].ToString();
                this.pgasto = row["gasto"].ToString();
                this.pcentro = row["centro"].ToString();
                this.pcodsucursal = row["codsucursal"].ToString();
                this.paux = row["aux"].ToString();
            }
            else
            {
                // No matching row: every field gets a neutral value, with 0 for the code and the
                // same placeholder date used for empty date columns.
                this.pcodmovimiento = 0;
                this.pcodcuentabancaria = "";
                this.pcodtipo = "";
                this.pfecha = Convert.ToDateTime("01/01/1901");
                this.pfechainc = Convert.ToDateTime("01/01/1901");
                this.pfechaRegistro = Convert.ToDateTime("01/01/1901");
                this.pdescripcion = "";
                this.pdocumento = "";
                this.pmonto = 00;
                this.porigen = "";
                this.pnroorigen = 0;
                this.pitf = 00;
                this.pcodempresa = 0;
                this.pcodcuentaingresoegreso = "";
                this.panulado = 0;
                this.pconciliado = 0;
                this.pconciliado2 = 0;
                this.pfechaconciliado = Convert.ToDateTime("01/01/1901");

                this.pdui = "";
                this.pgasto = "";
                this.pcentro = "";
                this.pcodsucursal = "";
            }
        }
        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal; for example,
        /// a'b becomes a''b. Null becomes the empty string, so a null field is stored as '' rather
        /// than NULL.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Counts the company's rows. COUNT(*) without GROUP BY always yields one row, so the
        /// indexer has a row to read, and the count is 0 when nothing matches.
        /// </summary>
        public Int32 CantReg(Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return Int32.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM MovimientoBanco where codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        /// <summary>
        /// Returns every movement of the company ordered by codmovimiento. It reads fewer columns
        /// than the constructor: no fechainc, conciliado2, fechaRegistro, centro, codsucursal or
        /// aux.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla("SELECT codmovimiento,codcuentabancaria,codtipo,fecha,descripcion,documento,monto,origen,nroorigen,itf,codempresa,codcuentaingresoegreso,anulado,conciliado,fechaconciliado,DUI,gasto FROM MovimientoBanco where codempresa=" + codempresa.ToString() + " order by codmovimiento");
        }

        /// <summary>
        /// Movements created from one source document, identified by origen and nroorigen together.
        /// Code and type are renamed Codigo and Tipo for display.
        /// </summary>
        public System.Data.DataTable ObtenerTodosOrigen(string origen, Int32 nroOrigen, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();


            return datos.DatosTabla("SELECT codmovimiento as Codigo,codcuentabancaria,codtipo as Tipo,Fecha,Descripcion,Documento,Monto,Conciliado  FROM MovimientoBanco where codempresa=" + codempresa.ToString() + " and nroorigen=" + nroOrigen.ToString() + " and origen='" + EscaparSql(origen) + "' ");
        }

        /// <summary>
        /// True when at least one 'BAN' voucher for this movement has a positive ReversadoPor. ABS
        /// lets the movement number match nroorigen stored with either sign, so movement 15 matches
        /// rows with nroorigen 15 or -15. TOP 1 1 stops at the first hit.
        /// </summary>
        public bool TieneComprobanteReversadoBAN(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();

            string sql =
                "SELECT TOP 1 1 AS hay " +
                "FROM Comprobante " +
                "WHERE codempresa = " + codempresa.ToString() + " " +
                "  AND origen = 'BAN' " +
                "  AND ABS(nroorigen) = " + codmovimiento.ToString() + " " +
                "  AND ISNULL(ReversadoPor, 0) > 0";

            // A null row means no voucher matched all four conditions.
            DataRow row = datos.RegistroTabla(sql);

            // true si existe al menos 1 comprobante reversado (ReversadoPor)
            return row != null;
        }

        /// <summary>
        /// Finds the other half of a reversal pair for this movement, or returns null when neither
        /// branch matches. UNION ALL keeps rows from both branches and TOP 1 returns a single one.
        /// actualEsReverso tells the caller which branch produced it: 1 if the current movement is
        /// the reverser, 0 if it is the original.
        /// </summary>
        public DataRow ObtenerParReversoSiExiste(int codmovimientoActual, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();

            // The first branch finds the voucher whose ReversadoPor equals the current voucher's
            // numerocomprobante and returns that voucher's movement. The second follows the
            // current voucher's own ReversadoPor to the reversing voucher. Both require origen
            // 'BAN' on both vouchers and match nroorigen exactly, without ABS.
            string sql =
                "SELECT TOP 1 codpar, actualEsReverso " +
                "FROM ( " +

                // CASO 1: actual es reverso (tiene ReversadoPor) -> buscar original que reversó
                "  SELECT " +
                "    m_orig.codmovimiento AS codpar, " +
                "    1 AS actualEsReverso " +
                "  FROM Comprobante c_actual " +
                "  INNER JOIN Comprobante c_orig " +
                "      ON c_orig.codempresa = c_actual.codempresa " +
                "      AND c_orig.ReversadoPor = c_actual.numerocomprobante " +
                "  INNER JOIN MovimientoBanco m_orig " +
                "      ON m_orig.codempresa = c_orig.codempresa " +
                "      AND m_orig.codmovimiento = c_orig.nroorigen " +
                "  WHERE c_actual.codempresa = " + codempresa.ToString() + " " +
                "    AND c_actual.origen = 'BAN' " +
                "    AND c_actual.nroorigen = " + codmovimientoActual.ToString() + " " +
                "    AND c_orig.origen = 'BAN' " +

                "  UNION ALL " +

                // CASO 2: actual es original y tiene ReversadoPor -> buscar reverso hecho
                "  SELECT " +
                "    m_rev.codmovimiento AS codpar, " +
                "    0 AS actualEsReverso " +
                "  FROM Comprobante c_actual " +
                "  INNER JOIN Comprobante c_rev " +
                "      ON c_rev.codempresa = c_actual.codempresa " +
                "      AND c_rev.numerocomprobante = c_actual.ReversadoPor " +
                "  INNER JOIN MovimientoBanco m_rev " +
                "      ON m_rev.codempresa = c_rev.codempresa " +
                "      AND m_rev.codmovimiento = c_rev.nroorigen " +
                "  WHERE c_actual.codempresa = " + codempresa.ToString() + " " +
                "    AND c_actual.origen = 'BAN' " +
                "    AND c_actual.nroorigen = " + codmovimientoActual.ToString() + " " +
                "    AND ISNULL(c_actual.ReversadoPor, 0) > 0 " +
                "    AND c_rev.origen = 'BAN' " +
                ") AS u";

            return datos.RegistroTabla(sql);
        }
        /// <summary>
        /// Uses the same join as the first branch of ObtenerParReversoSiExiste, but returns the
        /// original movement's code, codtipo and documento. The LEFT JOIN supplies nombretipo and
        /// falls back to codtipo when no type row exists or its name is NULL. Null means the
        /// current movement is not the reversal of any 'BAN' voucher.
        /// </summary>
        public DataRow ObtenerDocumentoOriginalSiEsReverso(int codmovimientoActual, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();

            string sql =
                "SELECT TOP 1 " +
                "  m_orig.codmovimiento, m_orig.codtipo, m_orig.documento, " +
                "       ISNULL(t.nombre, m_orig.codtipo) AS nombretipo " +
                "FROM Comprobante c_actual " +
                "INNER JOIN Comprobante c_orig " +
                "    ON c_orig.codempresa = c_actual.codempresa " +
                "    AND c_orig.ReversadoPor = c_actual.numerocomprobante " +
                "INNER JOIN MovimientoBanco m_orig " +
                "    ON m_orig.codempresa = c_orig.codempresa " +
                "    AND m_orig.codmovimiento = c_orig.nroorigen " +
                "LEFT JOIN TipoMovimientoBanco t " +
                "    ON t.codtipo = m_orig.codtipo " +
                "WHERE c_actual.codempresa = " + codempresa.ToString() + " " +
                "  AND c_actual.origen = 'BAN' " +
                "  AND c_actual.nroorigen = " + codmovimientoActual.ToString() + " " +
                "  AND c_orig.origen = 'BAN'";

            return datos.RegistroTabla(sql);
        }
        /// <summary>
        /// Page of movements for reconciling one account in a given month and year, filtered by
        /// codtipo. Paging and filtering happen inside spMovimientoBancopaginadoConciliacion; this
        /// method only builds the exec line, quoting and escaping the two text arguments.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginadoConciliacion(string codcuenta, int mes, int ano, Int32 codempresa, Int32 paginasolicitada, Int32 registrospagina, string codtipo)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla("exec spMovimientoBancopaginadoConciliacion '" + EscaparSql(codcuenta) + "'," + mes.ToString() + "," + ano.ToString() + "," + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString() + ",'" + EscaparSql(codtipo) + "'");
        }
        /// <summary>
        /// Per-company, per-branch listing built entirely by spListaMovimientoBancoAll. The other
        /// ObtenerTodos overload queries the table directly and ignores sucursal.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(string sucursal, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla(" exec spListaMovimientoBancoAll " + codempresa.ToString() + ",'" + EscaparSql(sucursal) + "'");
        }
        /// <summary>
        /// Same argument order as ObtenerTodos(sucursal, codempresa), against the _SinRelacion
        /// procedure.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPorRelacionar(string sucursal, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla(" exec spListaMovimientoBancoAll_SinRelacion " + codempresa.ToString() + ",'" + EscaparSql(sucursal) + "'");
        }

        /// <summary>
        /// One movement shaped for a detail view, with display aliases on its columns. Anulado
        /// becomes 'ANU' or '', and 'F. Conciliado' carries fechaconciliado only when conciliado2
        /// is 1, otherwise NULL. Tagcod and 'Centro C.' are constant empty columns, and
        /// codproveedor and codcompra are the columns AgregarProveedor writes.
        /// </summary>
        public System.Data.DataTable ObtenerMovimiento(Int32 codmovimiento, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla(" Select codmovimiento as Reg,case when Anulado=1 then 'ANU' else '' end as Anulado, codcuentabancaria as 'Cuenta Bco', Fecha, descripcion as Comentario, Documento, Monto, Origen, nroorigen as 'N Origen', Conciliado as 'C. Borrador', Conciliado2 as 'Conciliado',case when conciliado2 = 1 then fechaconciliado else null end as 'F. Conciliado', [itf],[codcuentaingresoegreso],[fechainc],[Dui],[Gasto],[codproveedor],[codcompra],[fechaRegistro],[centro],codtipo,'' as Tagcod,fechainc,'' as 'Centro C.',codsucursal,aux From MovimientoBanco where Codempresa = " + codempresa.ToString() + " and codmovimiento = " + codmovimiento.ToString());
        }


        /// <summary>
        /// Same call shape as ObtenerTodos(sucursal, codempresa), against the _NoANU procedure.
        /// </summary>
        public System.Data.DataTable ObtenerTodos_NoANU(string sucursal, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla(" exec spListaMovimientoBancoAll_NoANU " + codempresa.ToString() + ",'" + EscaparSql(sucursal) + "'");
        }

        /// <summary>
        /// Returns what spCorreMovban produces. The first column of the returned row is parsed as
        /// an int, so a non-numeric value makes int.Parse throw.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            return int.Parse(new DBAccess.DBDatos().RegistroTablaSilencioso(" exec spCorreMovban " + codempresa.ToString() + " ")[0].ToString());
        }

        #region BANCO MOVIMIENTOS

        /// <summary>
        /// Runs sp_MovimientoBanco_ObtenerPaginado with every filter as a typed parameter and
        /// returns its result sets. A null filter is replaced by a new
        /// FiltroMovimientoBancoPaginado, so the procedure receives that type's default page, size
        /// and filters.
        /// </summary>
        public System.Data.DataSet ObtenerPaginado(
            FiltroMovimientoBancoPaginado filtro,
            int codempresa)
        {
            if (filtro == null)
                filtro = new FiltroMovimientoBancoPaginado();

            DBAccess.DBDatos datos = new DBAccess.DBDatos();

            // Nullable filters without a value go as DBNull. Dates are cut to their Date part to
            // fit SqlDbType.Date, and text filters pass through ValorONullMB. OcultarAnulados
            // becomes bit 1 or 0.
            SqlParameter[] parametros = new SqlParameter[]
            {
                new SqlParameter("@CodEmpresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@Pagina", SqlDbType.Int) { Value = filtro.Pagina },
                new SqlParameter("@TamanoPagina", SqlDbType.Int) { Value = filtro.TamanoPagina },
                new SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50) { Value = (object)filtro.OrdenCampo ?? DBNull.Value },
                new SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4) { Value = (object)filtro.OrdenDireccion ?? DBNull.Value },

                new SqlParameter("@FiltroCodMovimiento", SqlDbType.Int)
                {
                    Value = filtro.FiltroCodMovimiento.HasValue ? (object)filtro.FiltroCodMovimiento.Value : DBNull.Value
                },
                new SqlParameter("@FiltroFechaDesde", SqlDbType.Date)
                {
                    Value = filtro.FiltroFechaDesde.HasValue ? (object)filtro.FiltroFechaDesde.Value.Date : DBNull.Value
                },
                new SqlParameter("@FiltroFechaHasta", SqlDbType.Date)
                {
                    Value = filtro.FiltroFechaHasta.HasValue ? (object)filtro.FiltroFechaHasta.Value.Date : DBNull.Value
                },

                new SqlParameter("@FiltroCodCuentaBancaria", SqlDbType.NVarChar, 50) { Value = ValorONullMB(filtro.FiltroCodCuentaBancaria) },
                new SqlParameter("@FiltroCodTipo", SqlDbType.NVarChar, 20) { Value = ValorONullMB(filtro.FiltroCodTipo) },
                new SqlParameter("@FiltroDescripcion", SqlDbType.NVarChar, 200) { Value = ValorONullMB(filtro.FiltroDescripcion) },
                new SqlParameter("@FiltroDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullMB(filtro.FiltroDocumento) },

                new SqlParameter("@FiltroMontoDesde", SqlDbType.Float)
                {
                    Value = filtro.FiltroMontoDesde.HasValue ? (object)filtro.FiltroMontoDesde.Value : DBNull.Value
                },
                new SqlParameter("@FiltroMontoHasta", SqlDbType.Float)
                {
                    Value = filtro.FiltroMontoHasta.HasValue ? (object)filtro.FiltroMontoHasta.Value : DBNull.Value
                },

                new SqlParameter("@FiltroOrigen", SqlDbType.NVarChar, 20) { Value = ValorONullMB(filtro.FiltroOrigen) },
                new SqlParameter("@FiltroNroOrigen", SqlDbType.Int)
                {
                    Value = filtro.FiltroNroOrigen.HasValue ? (object)filtro.FiltroNroOrigen.Value : DBNull.Value
                },
                new SqlParameter("@FiltroAnulado", SqlDbType.Int)
                {
                    Value = filtro.FiltroAnulado.HasValue ? (object)filtro.FiltroAnulado.Value : DBNull.Value
                },
                new SqlParameter("@FiltroConciliado", SqlDbType.Int)
                {
                    Value = filtro.FiltroConciliado.HasValue ? (object)filtro.FiltroConciliado.Value : DBNull.Value
                },

                new SqlParameter("@FiltroSucursal", SqlDbType.NVarChar, 20) { Value = ValorONullMB(filtro.FiltroSucursal) },
                new SqlParameter("@FiltroCentro", SqlDbType.NVarChar, 20) { Value = ValorONullMB(filtro.FiltroCentro) },
                new SqlParameter("@FiltroIngresoE", SqlDbType.NVarChar, 10) { Value = ValorONullMB(filtro.FiltroIngresoE) },

                new SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 150) { Value = ValorONullMB(filtro.FiltroGlobal) },
                new SqlParameter("@SucursalContexto", SqlDbType.NVarChar, 20) { Value = ValorONullMB(filtro.SucursalContexto) },
                new SqlParameter("@OcultarAnulados", SqlDbType.Bit) { Value = filtro.OcultarAnulados ? (object)1 : 0 }
            };

            System.Data.DataSet ds = datos.EjecutarSP("dbo.sp_MovimientoBanco_ObtenerPaginado", parametros);
            // A null result is replaced by an empty DataSet, so callers can always read ds.Tables.
            if (ds == null) ds = new System.Data.DataSet();

            // Names the first result set Movimientos and the second Metadatos, so callers can look
            // them up by name whatever EjecutarSP assigned. If fewer tables come back, the missing
            // names are simply not set.
            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Movimientos")
                ds.Tables[0].TableName = "Movimientos";

            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
                ds.Tables[1].TableName = "Metadatos";

            return ds;
        }

        /// <summary>
        /// Blank or whitespace-only text becomes DBNull.Value, and anything else is trimmed. For
        /// example, "  12 " goes as "12" and "   " goes as NULL.
        /// </summary>
        private static object ValorONullMB(string v)
        {
            return string.IsNullOrWhiteSpace(v) ? (object)DBNull.Value : v.Trim();
        }

        #endregion

        /// <summary>
        /// Cancellation is carried out by spAnularMovimientoBanco; the row returned by
        /// RegistroTabla is discarded.
        /// </summary>
        public void AnularMovimientoBanco(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            datos.RegistroTabla("exec dbo.spAnularMovimientoBanco " + codmovimiento.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Same procedure call as AnularMovimientoBanco, sent through ActualizarTablaTransaccion.
        /// </summary>
        public void AnularMovimientoBancoConTransaccion(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            datos.ActualizarTablaTransaccion("exec dbo.spAnularMovimientoBanco " + codmovimiento.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Reactivation through spActivarMovimientoBanco. resultado is the first column of the
        /// returned row parsed as an int, and its meaning is set by that procedure.
        /// </summary>
        public void ActivarMovimientoBanco(int codmovimiento, int codempresa, out int resultado)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            System.Data.DataRow datosRegistro;

            datosRegistro = datos.RegistroTabla("exec dbo.spActivarMovimientoBanco " + codmovimiento.ToString() + ", " + codempresa.ToString() + " ");
            resultado = int.Parse(datosRegistro[0].ToString());
        }

        /// <summary>
        /// Returns the procedure's row unchanged for the caller to inspect.
        /// </summary>
        public DataRow RevertirAnulacionMovimientoBancoContable(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.RegistroTabla("exec dbo.spMovimientoBanco_RevertirAnulacionContable " + codmovimiento.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Same counting query as CantReg with codmovimiento added; any count above 0 means the
        /// movement exists.
        /// </summary>
        public bool ExisteReg(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM MovimientoBanco where codmovimiento='" + codmovimiento.ToString() + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Inserts the current field values as a new row, using pcodmovimiento as given; Agregar2
        /// is the variant that computes the code on the server. fechaRegistro comes from getdate(),
        /// so pfechaRegistro is ignored here. Dates go as yyyyMMdd, which SQL Server reads the same
        /// under any language setting, and decimal commas become dots.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "insert into MovimientoBanco(codmovimiento,codcuentabancaria,codtipo,fecha,descripcion,documento,monto,origen,nroorigen,itf,codempresa,codcuentaingresoegreso,anulado,conciliado,DUI,gasto,fechaRegistro,centro,codsucursal,aux) Values(" + this.pcodmovimiento.ToString() + ",'" + this.pcodcuentabancaria.Replace("'", "''") + "','" + this.pcodtipo.Replace("'", "''") + "','" + this.pfecha.ToString("yyyyMMdd") + "','" + this.pdescripcion.Replace("'", "''") + "','" + this.pdocumento.Replace("'", "''") + "'," + this.pmonto.ToString().Replace(",", ".") + ",'" + this.porigen.Replace("'", "''") + "'," + this.pnroorigen.ToString() + "," + this.pitf.ToString().Replace(",", ".") + "," + this.pcodempresa.ToString() + ",'" + this.pcodcuentaingresoegreso.Replace("'", "''") + "'," + this.panulado.ToString() + "," + this.pconciliado.ToString() + ",'" + EscaparSql(this.pdui) + "','" + EscaparSql(this.pgasto) + "',getdate(),'" + EscaparSql(this.pcentro) + "','" + EscaparSql(this.pcodsucursal) + "','" + EscaparSql(this.paux) + "')";
            datos.ActualizarTabla(strcomando);
        }

        /// <summary>
        /// Identical statement to Agregar, executed through ActualizarTablaTransaccion.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "insert into MovimientoBanco(codmovimiento,codcuentabancaria,codtipo,fecha,descripcion,documento,monto,origen,nroorigen,itf,codempresa,codcuentaingresoegreso,anulado,conciliado,DUI,gasto,fechaRegistro,centro,codsucursal,aux) Values(" + this.pcodmovimiento.ToString() + ",'" + this.pcodcuentabancaria.Replace("'", "''") + "','" + this.pcodtipo.Replace("'", "''") + "','" + this.pfecha.ToString("yyyyMMdd") + "','" + this.pdescripcion.Replace("'", "''") + "','" + this.pdocumento.Replace("'", "''") + "'," + this.pmonto.ToString().Replace(",", ".") + ",'" + this.porigen.Replace("'", "''") + "'," + this.pnroorigen.ToString() + "," + this.pitf.ToString().Replace(",", ".") + "," + this.pcodempresa.ToString() + ",'" + this.pcodcuentaingresoegreso.Replace("'", "''") + "'," + this.panulado.ToString() + "," + this.pconciliado.ToString() + ",'" + EscaparSql(this.pdui) + "','" + EscaparSql(this.pgasto) + "',getdate(),'" + EscaparSql(this.pcentro) + "','" + EscaparSql(this.pcodsucursal) + "','" + EscaparSql(this.paux) + "')";
            datos.ActualizarTablaTransaccion(strcomando);
        }
        /// <summary>
        /// Passes the same values as Agregar positionally to spMovimientoBancoInsert, with
        /// codempresa first. Where Agregar writes getdate() for fechaRegistro, this sends a literal
        /// null. The table DatosTabla returns is discarded.
        /// </summary>
        public void AgregarSp()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "exec spMovimientoBancoInsert " + this.codempresa.ToString() + "," + this.pcodmovimiento.ToString() + ",'" + this.pcodcuentabancaria.Replace("'", "''") + "','" + this.pcodtipo.Replace("'", "''") + "','" + this.pfecha.ToString("yyyyMMdd") + "','" + this.pdescripcion.Replace("'", "''") + "','" + this.pdocumento.Replace("'", "''") + "'," + this.pmonto.ToString().Replace(",", ".") + ",'" + this.porigen.Replace("'", "''") + "'," + this.pnroorigen.ToString() + "," + this.pitf.ToString().Replace(",", ".") + ",'" + this.pcodcuentaingresoegreso.Replace("'", "''") + "'," + this.panulado.ToString() + "," + this.pconciliado.ToString() + ",'" + EscaparSql(this.pdui) + "','" + EscaparSql(this.pgasto) + "',null,'" + EscaparSql(this.pcentro) + "','" + EscaparSql(this.pcodsucursal) + "','" + EscaparSql(this.paux) + "'";
            datos.DatosTabla(strcomando);
        }
        /// <summary>
        /// Same exec text as AgregarSp, sent through ActualizarTablaTransaccion instead of
        /// DatosTabla.
        /// </summary>
        public void AgregarSpConTransaccion()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "exec spMovimientoBancoInsert " + this.codempresa.ToString() + "," + this.pcodmovimiento.ToString() + ",'" + this.pcodcuentabancaria.Replace("'", "''") + "','" + this.pcodtipo.Replace("'", "''") + "','" + this.pfecha.ToString("yyyyMMdd") + "','" + this.pdescripcion.Replace("'", "''") + "','" + this.pdocumento.Replace("'", "''") + "'," + this.pmonto.ToString().Replace(",", ".") + ",'" + this.porigen.Replace("'", "''") + "'," + this.pnroorigen.ToString() + "," + this.pitf.ToString().Replace(",", ".") + ",'" + this.pcodcuentaingresoegreso.Replace("'", "''") + "'," + this.panulado.ToString() + "," + this.pconciliado.ToString() + ",'" + EscaparSql(this.pdui) + "','" + EscaparSql(this.pgasto) + "',null,'" + EscaparSql(this.pcentro) + "','" + EscaparSql(this.pcodsucursal) + "','" + EscaparSql(this.paux) + "'";
            datos.ActualizarTablaTransaccion(strcomando);
        }
        public System.Data.DataTable Agregar2()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = " declare @codmov int =(select top 1 isnull((max(codmovimiento)),1)+1 from movimientobanco where codempresa=" + this.pcodempresa.ToString() + ") insert into MovimientoBanco(codmovimiento,codcuentabancaria,codtipo,fecha,descripcion,documento,monto,origen,nroorigen,itf,codempresa, codcuentaingresoegreso,anulado,conciliado,DUI,gasto,fechaRegistro,centro,codsucursal,aux)  Values(@codmov,'" + this.pcodcuentabancaria.Replace("'", "''") + "','" + this.pcodtipo.Replace("'", "''") + "','" + this.pfecha.ToString("yyyyMMdd") + "','" + this.pdescripcion.Replace("'", "''") + "','" + this.pdocumento.Replace("'", "''") + "'," + this.pmonto.ToString().Replace(",", ".") + ",'" + this.porigen.Replace("'", "''") + "'," + this.pnroorigen.ToString() + "," + this.pitf.ToString().Replace(",", ".") + "," + this.pcodempresa.ToString() + ",'" + this.pcodcuentaingresoegreso.Replace("'", "''") + "'," + this.panulado.ToString() + "," + this.pconciliado.ToString() + ",'" + EscaparSql(this.pdui) + "','" + EscaparSql(this.pgasto) + "',getdate(),'" + EscaparSql(this.pcentro) + "','" + EscaparSql(this.pcodsucursal) + "','" + EscaparSql(this.paux) + "') select @codmov";
            return datos.DatosTabla(strcomando);
        }

        /// <summary>
        /// Rewrites the row matching pcodmovimiento and pcodempresa with the current field values.
        /// The SET also assigns codmovimiento and codempresa, but to the same values used in WHERE,
        /// so the key does not change. anulado, conciliado, conciliado2, fechaconciliado, fechainc
        /// and fechaRegistro are left as they are in the table.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update MovimientoBanco set  codmovimiento = " + this.pcodmovimiento.ToString() + ",codcuentabancaria='" + this.pcodcuentabancaria.Replace("'", "''") + "',codtipo='" + this.pcodtipo.Replace("'", "''") + "',fecha='" + this.pfecha.ToString("yyyyMMdd") + "',descripcion='" + this.pdescripcion.Replace("'", "''") + "',documento='" + this.pdocumento.Replace("'", "''") + "',monto=" + this.pmonto.ToString().Replace(",", ".") + ",origen='" + this.porigen.Replace("'", "''") + "', nroorigen = " + this.pnroorigen.ToString() + ",itf=" + this.pitf.ToString().Replace(",", ".") + ", codempresa = " + this.pcodempresa.ToString() + ",codcuentaingresoegreso='" + this.pcodcuentaingresoegreso.Replace("'", "''") + "',DUI='" + EscaparSql(this.pdui) + "',Centro='" + EscaparSql(pcentro) + "',gasto='" + EscaparSql(pgasto) + "' ,codsucursal='" + EscaparSql(pcodsucursal) + "' ,aux='" + EscaparSql(paux) + "'  where codmovimiento = '" + this.pcodmovimiento.ToString() + "' and codempresa=" + this.pcodempresa.ToString();
            datos.ActualizarTabla(strcomando);
        }

        /// <summary>
        /// Identical statement to Modificar, executed through ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarConTransaccion()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update MovimientoBanco set  codmovimiento = " + this.pcodmovimiento.ToString() + ",codcuentabancaria='" + this.pcodcuentabancaria.Replace("'", "''") + "',codtipo='" + this.pcodtipo.Replace("'", "''") + "',fecha='" + this.pfecha.ToString("yyyyMMdd") + "',descripcion='" + this.pdescripcion.Replace("'", "''") + "',documento='" + this.pdocumento.Replace("'", "''") + "',monto=" + this.pmonto.ToString().Replace(",", ".") + ",origen='" + this.porigen.Replace("'", "''") + "', nroorigen = " + this.pnroorigen.ToString() + ",itf=" + this.pitf.ToString().Replace(",", ".") + ", codempresa = " + this.pcodempresa.ToString() + ",codcuentaingresoegreso='" + this.pcodcuentaingresoegreso.Replace("'", "''") + "',DUI='" + EscaparSql(this.pdui) + "',Centro='" + EscaparSql(pcentro) + "',gasto='" + EscaparSql(pgasto) + "' ,codsucursal='" + EscaparSql(pcodsucursal) + "' ,aux='" + EscaparSql(paux) + "'  where codmovimiento = '" + this.pcodmovimiento.ToString() + "' and codempresa=" + this.pcodempresa.ToString();
            datos.ActualizarTablaTransaccion(strcomando);
        }

        /// <summary>
        /// Writes only the conciliado flag, for the row keyed by the instance's codmovimiento and
        /// codempresa, so those two must be set first.
        /// </summary>
        public void ModificarConciliado()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update MovimientoBanco set  conciliado=" + this.pconciliado.ToString() + " where codmovimiento = '" + this.pcodmovimiento.ToString() + "' and codempresa=" + this.pcodempresa.ToString();
            datos.ActualizarTabla(strcomando);
        }

        /// <summary>
        /// Re-links a movement to another source document by setting origen and nroorigen. It works
        /// on its parameters, not on instance fields.
        /// </summary>
        public void ModificarOrigen(string origen, int numorigen, int codmovi, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update MovimientoBanco set origen='" + EscaparSql(origen) + "',nroorigen=" + numorigen.ToString() + "  where codmovimiento = " + codmovi.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(strcomando);
        }

        /// <summary>
        /// Same update as ModificarOrigen, sent through ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarOrigenConTransaccion(string origen, Int32 numorigen, Int32 codmovi, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update MovimientoBanco set origen='" + EscaparSql(origen) + "',nroorigen=" + numorigen.ToString() + "  where codmovimiento = " + codmovi.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTablaTransaccion(strcomando);
        }

        /// <summary>
        /// Sets conciliado2 and fechaconciliado together. The movement code arrives as text and is
        /// escaped and quoted.
        /// </summary>
        public void ModificarConciliado2(int conciliado, string codmov, DateTime fechaconcil, int codempresa)
        {
            // Only a value of exactly 1 stores fechaconcil as yyyyMMdd. Any other value is stored
            // as given and the date is reset to the placeholder, so ObtenerMovimiento then shows
            // no 'F. Conciliado'.
            if (conciliado == 1)
            {
                DBAccess.DBDatos datos = new DBAccess.DBDatos();
                string strcomando = "update MovimientoBanco set  conciliado2=" + conciliado.ToString() + ",  fechaconciliado='" + fechaconcil.ToString("yyyyMMdd") + "'  where codmovimiento = '" + EscaparSql(codmov) + "' and codempresa=" + codempresa.ToString();
                datos.ActualizarTabla(strcomando);
            }
            else
            {
                DBAccess.DBDatos datos = new DBAccess.DBDatos();
                string strcomando = "update MovimientoBanco set  conciliado2=" + conciliado.ToString() + ",  fechaconciliado=Convert(datetime,'01/01/1901')  where codmovimiento = '" + EscaparSql(codmov) + "' and codempresa=" + codempresa.ToString();
                datos.ActualizarTabla(strcomando);
            }
        }

        /// <summary>
        /// Removes the row by company and code, and reports nothing about whether a row matched.
        /// </summary>
        public void Eliminar(Int32 codmovimiento, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "Delete MovimientoBanco where codmovimiento=" + codmovimiento.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(strcomando);
        }

        /// <summary>
        /// Same delete as Eliminar, sent through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarConTransaccion(Int32 codmovimiento, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "Delete MovimientoBanco where codmovimiento=" + codmovimiento.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTablaTransaccion(strcomando);
        }

        /// <summary>
        /// Sums amounts for the account code written into the query text on the given date. fecha
        /// travels as a varchar parameter, so it must be text the server can compare with the fecha
        /// column; a null fecha goes as DBNull.
        /// </summary>
        public string ObtenerConsultaBanco(string fecha, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            System.Data.DataTable tabla = datos.DatosTablaParametrizada("select sum(monto) as monto from MovimientoBanco m WHERE m.codcuentabancaria= 03  and m.fecha=@fecha and m.codempresa=" + codempresa.ToString(),
                new SqlParameter("@fecha", SqlDbType.VarChar) { Value = (object)fecha ?? DBNull.Value });
            // The sum comes back as text, or "0" when the table has no rows.
            System.Data.DataRow row = tabla.Rows.Count > 0 ? tabla.Rows[0] : null;
            if (row == null)
                return "0";
            else
                return row[0].ToString();
        }

        /// <summary>
        /// Recalculation is carried out by spCalculaSaldoMovimientoBanco; the returned row is
        /// discarded.
        /// </summary>
        public void ActualizaSaldo(string codtipo, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            datos.RegistroTabla("exec spCalculaSaldoMovimientoBanco '" + EscaparSql(codtipo) + "', " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Overwrites the stored balance for one codtipo in SaldoMovimientoBanco; for example,
        /// 1500,5 becomes the literal 1500.5. An UPDATE creates no row when none matches;
        /// SaldoInicial does the insert.
        /// </summary>
        public void ActualizaSaldao(double saldo, string codtipo, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update SaldoMovimientoBanco set saldo = " + saldo.ToString().Replace(",", ".") + " where codtipo = '" + EscaparSql(codtipo) + "' and codempresa = " + codempresa.ToString();
            datos.ActualizarTabla(strcomando);
            
        }

        /// <summary>
        /// Creates the balance row that ActualizaSaldao and ObtenerSaldo later find by codtipo and
        /// codempresa.
        /// </summary>
        public void SaldoInicial(string codtipo, double saldo, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "insert into SaldoMovimientoBanco (codtipo,saldo,codempresa) values( '" + EscaparSql(codtipo) + "', " + saldo.ToString().Replace(",", ".") + ", " + codempresa.ToString() + ")";
            datos.ActualizarTabla(strcomando);
        }

        public double ObtenerSaldo(string codcuenta, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            System.Data.DataRow row = datos.RegistroTabla("select saldo from SaldoMovimientoBanco where codtipo= '" + EscaparSql(codcuenta) + "' and codempresa=" + codempresa.ToString() + " ");
            if (row == null)
                return 0;
            return Convert.ToDouble(row[0].ToString());
        }

        /// <summary>
        /// Reads the provider and purchase link that AgregarProveedor stores. The movement code
        /// arrives as text and is escaped and quoted.
        /// </summary>
        public System.Data.DataTable ObtenerDatosProveedor(string codmovimiento, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla("SELECT codproveedor,codcompra FROM MovimientoBanco where codmovimiento='" + EscaparSql(codmovimiento) + "' and codempresa=" + codempresa.ToString());
        }

        /// <summary>
        /// Movements with origen 'BAN' for the company, labelled for display. CuentaBancaria joins
        /// cuenta, tipocuenta and a bank name, or '' when the result is NULL. Tipo maps each listed
        /// two-letter code through the CASE, with DT and DH sharing a label and unlisted codes
        /// giving ''. Cuenta is the CuentaIngresoEgreso name, NULL when none matches.
        /// </summary>
        public System.Data.DataTable ObtenerMovimientosRealizados(Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla("select codmovimiento as Movimiento,isnull((SELECT 'NombreBanco' = cuenta + ' ' + tipocuenta + ' ' +(select top 1 b.nombre from banco b where b.codbanco = CuentaBancaria.codbanco) FROM CuentaBancaria where codempresa = " + codempresa.ToString() + " and codcuenta = MovimientoBanco.codcuentabancaria),'') as CuentaBancaria,Fecha,case when codtipo = 'TP' then 'Transferencia: ' when codtipo = 'DP' then 'Deposito ' when codtipo = 'DC' then 'Deposito de Caja ' when codtipo = 'DT' then 'Deposito Tarjetas '  when codtipo = 'DH' then 'Deposito Tarjetas ' when codtipo = 'NC' then 'Nota de crédito ' when codtipo = 'TN' then 'Transferencia ' when codtipo = 'CH' then 'Cheque ' when codtipo = 'ND' then 'Nota de débito '  else '' end as Tipo,(SELECT Nombre FROM CuentaIngresoEgreso where codempresa = " + codempresa.ToString() + " and codcuentaingresoegreso = MovimientoBanco.codcuentaingresoegreso)as Cuenta,descripcion,Documento,Monto from  MovimientoBanco where MovimientoBanco.origen = 'BAN' and codempresa = " + codempresa.ToString());
        }

        /// <summary>
        /// Stores codproveedor and codcompra on the movement for the given code and company.
        /// </summary>
        public void AgregarProveedor(string codproveedor, string codcompra, Int32 codmovimiento, Int32 codempresa, double monto)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update MovimientoBanco set codcompra='" + EscaparSql(codcompra) + "',codproveedor='" + EscaparSql(codproveedor) + "' where codmovimiento=" + codmovimiento.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(strcomando);
        }

        /// <summary>
        /// Corrections to comment, document, date and account are carried out by
        /// spMovimientoBancoCorrijeComentario. guiaAe goes as the second argument and the date as
        /// yyyyMMdd.
        /// </summary>
        public void ActualizarComentario(string codcuenta, string guiaAe, string comentario, string documento, DateTime fech, Int32 movimiento, Int32 codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "exec spMovimientoBancoCorrijeComentario '" + EscaparSql(codcuenta) + "','" + EscaparSql(guiaAe) + "','" + EscaparSql(comentario) + "','" + EscaparSql(documento) + "','" + fech.ToString("yyyyMMdd") + "' ," + movimiento.ToString() + " ," + codempresa.ToString();
            datos.ActualizarTabla(strcomando);
        }

        /// <summary>
        /// Moves the saldo of one compraimp row by monto. op "+" adds it and any other op,
        /// including null, subtracts it; for example, saldo 100, monto 30 and op "-" give 70.
        /// </summary>
        public void SaldoImportacion(int codcompra, int codempresa, double monto, string op)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "";

            if (op == "+")
                strcomando = "update compraimp set saldo=saldo+" + monto.ToString().Replace(",", ".") + " where codcompra =" + codcompra.ToString() + " and codempresa=" + codempresa.ToString();
            else
                strcomando = "update compraimp set saldo=saldo-" + monto.ToString().Replace(",", ".") + " where codcompra =" + codcompra.ToString() + " and codempresa=" + codempresa.ToString();

            datos.ActualizarTabla(strcomando);
        }
        /// <summary>
        /// Sends two UPDATE statements in one batch. First the DetallePagoForma row for codpago and
        /// movim gets the document number, account and cheque date; then the MovimientoBanco row
        /// gets the same document and account plus fech. fechac goes in as the given text, while
        /// fech is formatted as yyyyMMdd.
        /// </summary>
        public void ModificarDatos(DateTime fech, string fechac, string codcuentabancaria, Int32 movim, Int32 codpago, int codempresa, string documento, string beneficiario)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string strcomando = "update DetallePagoForma set nrodocumento='" + EscaparSql(documento) + "',codcuenta='" + EscaparSql(codcuentabancaria) + "',fechacheque='" + EscaparSql(fechac) + "' WHERE codpago=" + codpago.ToString() + " and movimiento=" + movim.ToString() + " and codempresa=" + codempresa.ToString() + "  update MovimientoBanco set  documento='" + EscaparSql(documento) + "',fecha = '" + fech.ToString("yyyyMMdd") + "',codcuentabancaria='" + EscaparSql(codcuentabancaria) + "' where codmovimiento = '" + movim.ToString() + "' and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(strcomando);
        }

        #endregion
    }
}
