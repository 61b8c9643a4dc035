/*
 * Reads, writes and lists rows of the comprobante table and its stored procedures, building each
 * SQL statement as a string and running it through a new DBDatos per call. The two loading
 * constructors fill the private fields from one row. Agregar, AgregarOrigen, Modificar and
 * ModificarProvision write those same fields back, so the fields must be set, by the constructors
 * or the properties, before calling them. Text values are quoted by doubling apostrophes in
 * EscapeSql, SqlParamTexto or OrigenSql. The later query methods follow links from invoices,
 * payments and collections to their entries, including reversal entries and re-posted copies whose
 * nroorigen is negated.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class Comprobante
    {
        #region Atributos

        /// <summary>
        /// Together with pcodempresa this is the row key that Modificar and ExisteReg use in their
        /// WHERE clauses.
        /// </summary>
        int pnumerocomprobante;
        DateTime pfecha;
        String pcodtipocomprobante;
        String pcodcentrocostos;
        int pmes;
        int paño;
        int pejercicio;
        int pcodempresa;
        String pdescripciongeneral;
        /// <summary>
        /// May be null; every insert and update writes an empty string in its place.
        /// </summary>
        String pauxiliarc;
        int pprovision;
        /// <summary>
        /// Written by Modificar and ModificarProvision and by AgregarOrigen through its own
        /// parameter; Agregar leaves this column out of its insert.
        /// </summary>
        int pnroorigen;
        /// <summary>
        /// Filled when loading, but Modificar writes its corregido argument instead of this field,
        /// and no insert writes it.
        /// </summary>
        int pcorregido;
        string porigen;
        #endregion
        #region Propiedades
        public int numerocomprobante
        {
            set { pnumerocomprobante = value; }
            get { return pnumerocomprobante; }
        }
        public DateTime fecha
        {
            set { pfecha = value; }
            get { return pfecha; }
        }

        public String codtipocomprobante
        {
            set { pcodtipocomprobante = value; }
            get { return pcodtipocomprobante; }
        }

        public String codcentrocostos
        {
            set { pcodcentrocostos = value; }
            get { return pcodcentrocostos; }
        }

        public int mes
        {
            set { pmes = value; }
            get { return pmes; }
        }
        public int año
        {
            set { paño = value; }
            get { return paño; }
        }
        public int ejercicio
        {
            set { pejercicio = value; }
            get { return pejercicio; }
        }

        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }
        }

        public String descripciongeneral
        {
            set { pdescripciongeneral = value; }
            get { return pdescripciongeneral; }
        }

        public String auxiliarc
        {
            set { pauxiliarc = value; }
            get { return pauxiliarc; }
        }
        public int provision
        {
            set { pprovision = value; }
            get { return pprovision; }
        }
        public int nroorigen
        {
            set { pnroorigen = value; }
            get { return pnroorigen; }
        }

        public int corregido
        {
            set { pcorregido = value; }
            get { return pcorregido; }
        }

        public string origen
        {
            set { porigen = value; }
            get { return porigen; }
        }
        #endregion Propiedades
        #region Constructores

        /// <summary>
        /// Leaves every field at its default: null strings, zeros and DateTime.MinValue. Agregar
        /// would write that date as 00010101, so set fecha before inserting.
        /// </summary>
        public Comprobante()
        { }

        /// <summary>
        /// Loads by entry number and company. The number and company come from the arguments and
        /// the rest from the row. int.Parse of a NULL column's empty text throws FormatException,
        /// so mes, año, ejercicio, corregido, provision and nroorigen must be non-null.
        /// </summary>
        public Comprobante(int numerocomprobante, int codempresa)
        {
            DBDatos conn = new DBDatos();
            DataRow registro = conn.RegistroTabla("SELECT numerocomprobante,fecha,codtipocomprobante,codcentrocostos,mes,año,ejercicio,codempresa,descripciongeneral,auxiliarc,provision,corregido,origen,nroorigen " +
                                                " FROM comprobante where numerocomprobante=" + numerocomprobante.ToString() + " and codempresa=" + codempresa.ToString());
            if (registro != null)
            {
                pnumerocomprobante = numerocomprobante;
                pmes = int.Parse(registro["mes"].ToString());
                paño = int.Parse(registro["año"].ToString());
                pejercicio = int.Parse(registro["ejercicio"].ToString());
                pcodempresa = codempresa;

                // A NULL fecha turns into an empty string through ToString, and this maps it to
                // 1901-01-01 instead of failing in Convert.ToDateTime.
                if (registro["fecha"].ToString() == "")
                    pfecha = Convert.ToDateTime("01/01/1901");
                else
                    pfecha = Convert.ToDateTime(registro["fecha"].ToString());

                pcodtipocomprobante = registro["codtipocomprobante"].ToString();
                pcodcentrocostos = registro["codcentrocostos"].ToString();
                pdescripciongeneral = registro["descripciongeneral"].ToString();
                pauxiliarc = registro["auxiliarc"].ToString();
                pcorregido = int.Parse(registro["corregido"].ToString());
                pprovision = int.Parse(registro["provision"].ToString());
                porigen = registro["origen"].ToString();
                pnroorigen = int.Parse(registro["nroorigen"].ToString());
                
            }
            else
            {
                // When no row matches, every field is reset, so callers can test numerocomprobante
                // == 0 to detect a missing entry.
                pnumerocomprobante = 0;
                pmes = 0;
                paño = 0;
                pejercicio = 0;
                pcodempresa = 0;
                pfecha = Convert.ToDateTime("01/01/1901");
                pcodtipocomprobante = "";
                pcodcentrocostos = "";
                pdescripciongeneral = "";
                pauxiliarc = "";
                pcorregido = 0;
                pprovision = 0;
                porigen = "";
                pnroorigen = 0;
            }

        }

        /// <summary>
        /// Looks up the entry by origen, nroorigen and company. mes, año and ejercicio do not
        /// filter the query. They are copied into the fields as given, in place of the row's own
        /// values.
        /// </summary>
        public Comprobante(string origen, int nroorigen, int mes, int año, int ejercicio, int codempresa)
        {
            DBDatos conn = new DBDatos();
            DataRow registro = conn.RegistroTabla("SELECT numerocomprobante,fecha,codtipocomprobante,codcentrocostos,mes,año,ejercicio,codempresa,descripciongeneral,auxiliarc,provision,corregido,origen,nroorigen" +
                                                " FROM comprobante where origen='" + EscapeSql(origen) + "' and nroorigen=" + nroorigen.ToString() + " and codempresa=" + codempresa.ToString());
            if (registro != null)
            {
                pnumerocomprobante = Convert.ToInt32(registro["numerocomprobante"].ToString());
                pmes = mes;
                paño = año;
                pejercicio = ejercicio;
                pcodempresa = codempresa;

                // Same NULL-date handling as the other loading constructor: an empty fecha becomes
                // 1901-01-01.
                if (registro["fecha"].ToString() == "")
                    pfecha = Convert.ToDateTime("01/01/1901");
                else
                    pfecha = Convert.ToDateTime(registro["fecha"].ToString());

                pcodtipocomprobante = registro["codtipocomprobante"].ToString();
                pcodcentrocostos = registro["codcentrocostos"].ToString();
                pdescripciongeneral = registro["descripciongeneral"].ToString();
                pauxiliarc = registro["auxiliarc"].ToString();
                pcorregido = int.Parse(registro["corregido"].ToString());
                pprovision = int.Parse(registro["provision"].ToString());
                porigen = registro["origen"].ToString();

                pnroorigen = int.Parse(registro["nroorigen"].ToString());
                
            }
            else
            {
                // No match resets every field as in the other constructor, so numerocomprobante is
                // 0.
                pnumerocomprobante = 0;
                pmes = 0;
                paño = 0;
                pejercicio = 0;
                pcodempresa = 0;
                pfecha = Convert.ToDateTime("01/01/1901");
                pcodtipocomprobante = "";
                pcodcentrocostos = "";
                pdescripciongeneral = "";
                pauxiliarc = "";
                pcorregido = 0;
                pprovision = 0;
                porigen = "";
                pnroorigen = 0;
            }

        }

        #endregion
        #region Metodos

        /// <summary>
        /// count(*) always yields exactly one row, so indexing the result is fine even when the
        /// period has no entries; the value is then 0.
        /// </summary>
        public int CantReg(int mes, int año, int ejercicio, int codempresa)
        {
            DBDatos conn = new DBDatos();
            int cantreg = int.Parse(conn.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                " FROM comprobante where mes=" + mes.ToString() + " and año=" +
                                                 año.ToString() + " and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());

            return cantreg;
        }
        
        public DataTable ObtenerTodos(DateTime ini, DateTime fin, int codempresa)
        {
            DBDatos conn = new DBDatos();           
            // The dates are sent as yyyyMMdd literals, a form SQL Server reads the same way
            // whatever the session's date format.
            return conn.DatosTabla("exec spListadoComprobantes " + codempresa.ToString() + ",'" + ini.ToString("yyyyMMdd") + "','" + fin.ToString("yyyyMMdd") + "' ");
        }

        /// <summary>
        /// The sixteen arguments are positional, so their order must match
        /// spListadoComprobantesPaginado. Text filters pass through SqlParamTexto, so an empty
        /// filter arrives as an unquoted NULL. Sort field and direction default to
        /// numerocomprobante and DESC, and are inserted as quoted text.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroComprobantePaginado filtro, int codempresa)
        {
            DBDatos conn = new DBDatos();
            string strSQL = string.Format("exec spListadoComprobantesPaginado {0},'{1}','{2}','{3}',{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},'{14}','{15}'",
                codempresa,
                filtro.FechaIni.ToString("yyyyMMdd"),
                filtro.FechaFin.ToString("yyyyMMdd"),
                filtro.Modo,
                filtro.Pagina,
                filtro.TamanoPagina,
                SqlParamTexto(filtro.FiltroBusqueda),
                SqlParamTexto(filtro.FiltroNumero),
                SqlParamTexto(filtro.FiltroFecha),
                SqlParamTexto(filtro.FiltroTipo),
                SqlParamTexto(filtro.FiltroDescripcionTipo),
                SqlParamTexto(filtro.FiltroDescripcionGeneral),
                SqlParamTexto(filtro.FiltroAuxiliar),
                SqlParamTexto(filtro.FiltroOrigen),
                EscapeSql(filtro.OrdenCampo ?? "numerocomprobante"),
                EscapeSql(filtro.OrdenDireccion ?? "DESC"));
            return conn.DatosTablaDS(strSQL);
        }

        /// <summary>
        /// Example: "O'Neil" becomes 'O''Neil' including the outer quotes, while null or "" becomes
        /// the bare keyword NULL.
        /// </summary>
        private static string SqlParamTexto(string valor)
        {
            if (!string.IsNullOrEmpty(valor))
                return "'" + valor.Replace("'", "''") + "'";
            return "NULL";
        }

        /// <summary>
        /// Unlike SqlParamTexto, this adds no surrounding quotes, so the caller must place them,
        /// and null becomes an empty string rather than NULL.
        /// </summary>
        private static string EscapeSql(string valor)
        {
            return (valor ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// comentario must not be null, because Replace is called on it directly; the default is an
        /// empty string.
        /// </summary>
        public DataTable Reversar(int comprobanteAnterior, int nuevoComprobante, int codempresa, string comentario = "")
        {
            DBDatos conn = new DBDatos();
            // Escapar apóstrofes para evitar SQL Injection
            string comentarioEscapado = comentario.Replace("'", "''");
            return conn.DatosTabla("exec spReversarComprobante_Automatico " + codempresa.ToString() + "," + comprobanteAnterior.ToString() + "," + nuevoComprobante.ToString() + ",'" + comentarioEscapado + "'");
        }

        public int ObtenerReversadoPor(int numerocomprobante, int codempresa)
        {
            DBDatos conn = new DBDatos();
            System.Data.DataRow registro = conn.RegistroTabla("SELECT ISNULL(ReversadoPor,0) AS ReversadoPor FROM Comprobante WHERE numerocomprobante=" + numerocomprobante.ToString() + " and codempresa=" + codempresa.ToString());
            // A missing row and a NULL ReversadoPor both give 0, so 0 means "not reversed" from
            // the caller's point of view.
            if (registro == null) return 0;
            return Convert.ToInt32(registro["ReversadoPor"]);
        }


        /// <summary>
        /// Returns one aggregate row over BAN entries whose absolute nroorigen equals
        /// codmovimiento, so both the original and a negated re-posted copy match. Example with 57:
        /// rows with nroorigen 57 and -57 are counted in cantidadDiariosBAN, but only the
        /// un-reversed +57 rows count as available. The MAX columns give the highest matching entry
        /// number, and the aggregate still returns one row with zeros when nothing matches.
        /// </summary>
        public DataRow ObtenerEstadoReversoMovimientoBanco(int codmovimiento, int codempresa)
        {
            DBDatos conn = new DBDatos();
            return conn.RegistroTabla(
                "SELECT " +
                "COUNT(*) AS cantidadDiariosBAN, " +
                "ISNULL(SUM(CASE WHEN ISNULL(ReversadoPor,0)>0 THEN 1 ELSE 0 END),0) AS cantidadOriginalesReversados, " +
                "ISNULL(MAX(CASE WHEN ISNULL(ReversadoPor,0)>0 THEN numerocomprobante ELSE 0 END),0) AS comprobanteOriginalReversado, " +
                "ISNULL(MAX(CASE WHEN ISNULL(ReversadoPor,0)>0 THEN ReversadoPor ELSE 0 END),0) AS comprobanteReverso, " +
                "ISNULL(SUM(CASE WHEN nroorigen=" + codmovimiento.ToString() + " AND ISNULL(ReversadoPor,0)=0 THEN 1 ELSE 0 END),0) AS cantidadOriginalesDisponibles, " +
                "ISNULL(MAX(CASE WHEN nroorigen=" + codmovimiento.ToString() + " AND ISNULL(ReversadoPor,0)=0 THEN numerocomprobante ELSE 0 END),0) AS comprobanteOriginalDisponible " +
                "FROM Comprobante WHERE codempresa=" + codempresa.ToString() + " AND origen='BAN' AND ABS(nroorigen)=" + codmovimiento.ToString());
        }

        public DataTable ObtenerPrimerFecha(int codempresa)
        {
            DBDatos conn = new DBDatos();
            // The min column has no name, and with no entries for the company the single row holds
            // NULL.
            return conn.DatosTabla(" select min(fecha) from comprobante where codempresa= " + codempresa.ToString());
        }

        public DataTable IniciaComprobante(DateTime fecha, int codempresa)
        {
            DBDatos conn = new DBDatos();
            // The call omits EXEC, which SQL Server accepts because the procedure name is the
            // first statement of the batch.
            return conn.DatosTabla("spPrimerComprobanteFecha " + codempresa.ToString() + ",'" + fecha.ToString("yyyyMMdd") + "' ");
        }

        /// <summary>
        /// Centre and type descriptions come from TOP 1 subqueries on the same company, and are
        /// NULL when no matching centre or type exists.
        /// </summary>
        public DataTable ObtenerTodosDocumento(String origen, long nroorigen, int codempresa)
        {
            DBDatos conn = new DBDatos();
            return conn.DatosTabla("SELECT numerocomprobante,fecha,codcentrocostos,'descripcioncentrocostos'=(select top 1 cc.descripcion from centrocostos cc where cc.codcentrocostos= comprobante.codcentrocostos and cc.codempresa=comprobante.codempresa),codtipocomprobante,'descripciontipocomprobantes'=(select top 1 tc.descripcion from tipocomprobante tc where tc.codtipocomprobante= comprobante.codtipocomprobante and tc.codempresa=comprobante.codempresa),descripciongeneral,auxiliarc " +
                                   " FROM comprobante where origen='" + EscapeSql(origen) + "' and nroorigen=" + nroorigen.ToString() + " and codempresa=" + codempresa.ToString() + " order by numerocomprobante");
        }

        /// <summary>
        /// Same document filter as ObtenerTodosDocumento, but with display aliases Diario and
        /// Comentario and without the centre columns.
        /// </summary>
        public DataTable ObtenerUnico(String origen, long nroorigen, int codempresa)
        {
            DBDatos conn = new DBDatos();
            return conn.DatosTabla("SELECT Numerocomprobante as Diario,Fecha,'descripciontipocomprobantes'=(select top 1 tc.descripcion from tipocomprobante tc where tc.codtipocomprobante= comprobante.codtipocomprobante and tc.codempresa=comprobante.codempresa),descripciongeneral as Comentario " +
                                   " FROM comprobante where origen='" + EscapeSql(origen) + "' and nroorigen=" + nroorigen.ToString() + " and codempresa=" + codempresa.ToString() + " order by numerocomprobante");
           
        }
        
        /// <summary>
        /// SqlQuery is placed verbatim between WHERE and the company test, so it must be empty or
        /// end in AND, as in "fecha&gt;='20240101' and ". Unlike the other listings, the centre
        /// description is wrapped in isnull and so is an empty string instead of NULL.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(String SqlQuery, int mes, int año, int ejercicio, int codempresa)
        {
            DBDatos conn = new DBDatos();
            return conn.DatosTabla("SELECT numerocomprobante,fecha,codcentrocostos,'descripcioncentrocostos'=isnull((select top 1 cc.descripcion from centrocostos cc where cc.codcentrocostos= comprobante.codcentrocostos and cc.codempresa=comprobante.codempresa),''),codtipocomprobante,'descripciontipocomprobantes'=(select top 1 tc.descripcion from tipocomprobante tc where tc.codtipocomprobante= comprobante.codtipocomprobante and tc.codempresa=comprobante.codempresa),descripciongeneral,auxiliarc,nroorigen " +
                                   " FROM comprobante where " + SqlQuery + " codempresa=" + codempresa.ToString() + " order by numerocomprobante");
                                  
        }

        /// <summary>
        /// criterio is appended after the company test, so it must be empty or begin with AND or
        /// OR.
        /// </summary>
        public DataTable ObtenerTodosCriterios(int mes, int año, int ejercicio, int codempresa, String criterio)
        {
            DBDatos conn = new DBDatos();
            return conn.DatosTabla("SELECT numerocomprobante,fecha,codcentrocostos,'descripcioncentrocostos'=(select top 1 cc.descripcion from centrocostos cc where cc.codcentrocostos= comprobante.codcentrocostos and cc.codempresa=comprobante.codempresa),codtipocomprobante,'descripciontipocomprobantes'=(select top 1 tc.descripcion from tipocomprobante tc where tc.codtipocomprobante= comprobante.codtipocomprobante and tc.codempresa=comprobante.codempresa),descripciongeneral,auxiliarc " +
                                    " FROM comprobante where mes=" + mes.ToString() + " and año=" + año.ToString() + " and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString() + "  " + criterio + " order by numerocomprobante");
        }

        /// <summary>
        /// Existence is decided by entry number and company alone: any count above zero returns
        /// true.
        /// </summary>
        public Boolean ExisteReg(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            DBDatos conn = new DBDatos();
            int cantreg = int.Parse(conn.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                " FROM comprobante where numerocomprobante=" + numerocomprobante.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
            if (cantreg > 0)          
                return true;            
            else            
                return false;            
        }

        /// <summary>
        /// The number is taken from pnumerocomprobante, so set it first, for example from
        /// ObtenerNumeroComprobante. nroorigen and corregido are not in the column list, so the
        /// table supplies their values.
        /// </summary>
        public void Agregar()
        {
            DBDatos conn = new DBDatos();
            String insertSQL = "insert into comprobante(numerocomprobante,fecha,codtipocomprobante,codcentrocostos,mes,año,ejercicio,codempresa,descripciongeneral,auxiliarc,provision,origen) " +
                "values(" + pnumerocomprobante.ToString() + ",'" + pfecha.ToString("yyyyMMdd") + "','" + EscapeSql(pcodtipocomprobante) +
                "','" + EscapeSql(pcodcentrocostos) + "'," + pmes.ToString() + "," + paño.ToString() + "," + pejercicio.ToString() + "," + pcodempresa.ToString() + ",'" + EscapeSql(pdescripciongeneral) + "','" + EscapeSql(pauxiliarc==null?"":pauxiliarc) + "'," + pprovision.ToString() + ",'" + EscapeSql(porigen)+ "')";
            conn.ActualizarTabla(insertSQL);
        }

        /// <summary>
        /// origen and nroorigen come from the arguments, not the fields. nroorigen is converted to
        /// bigint by the server, so text that is not numeric makes the insert fail.
        /// </summary>
        public void AgregarOrigen(String origen, String nroorigen )
        {
            DBDatos conn = new DBDatos();
            String insertSQL = "insert into comprobante(numerocomprobante,fecha,codtipocomprobante,codcentrocostos,mes,año,ejercicio,codempresa,descripciongeneral,auxiliarc,provision,origen,nroorigen) " +
                "values(" + pnumerocomprobante.ToString() + ",'" + pfecha.ToString("yyyyMMdd") + "','" + EscapeSql(pcodtipocomprobante) +
                "','" + EscapeSql(pcodcentrocostos) + "'," + pmes.ToString() + "," + paño.ToString() + "," + pejercicio.ToString() + "," + pcodempresa.ToString() + 
                ",'" + EscapeSql(pdescripciongeneral) + "','" + EscapeSql(pauxiliarc==null?"":pauxiliarc) + "'," + pprovision.ToString() + ",'" + EscapeSql(origen) + "',convert(bigint,'" + EscapeSql(nroorigen) + "') )";
            conn.ActualizarTabla(insertSQL);
        }

        /// <summary>
        /// The WHERE uses the same number and company that the SET writes, so this cannot renumber
        /// an entry or move it to another company. provision is not updated.
        /// </summary>
        public void Modificar(int corregido)
        {
            DBDatos conn = new DBDatos();
            String updateSQL = "update comprobante set numerocomprobante= " + pnumerocomprobante.ToString() + ",nroorigen= " + pnroorigen.ToString() + ",origen= '" + EscapeSql(porigen) + "', fecha='" + pfecha.ToString("yyyyMMdd") +
               "', codtipocomprobante='" + EscapeSql(pcodtipocomprobante) + "',codcentrocostos='" + EscapeSql(pcodcentrocostos) + "',mes=" + pmes.ToString() + ",año=" + paño.ToString() + ",corregido=" + corregido.ToString() +
               ",ejercicio=" + pejercicio.ToString() + ",codempresa=" + pcodempresa.ToString() + ", descripciongeneral='" + EscapeSql(pdescripciongeneral) + "',auxiliarc='" + EscapeSql(pauxiliarc == null ? "" : pauxiliarc) + "'" +
               " where numerocomprobante=" + pnumerocomprobante.ToString() + " and codempresa=" + pcodempresa.ToString();

            conn.ActualizarTabla(updateSQL);
        }

        /// <summary>
        /// The row is matched on number, period and company together, so nothing changes if the
        /// stored mes, año or ejercicio differ from the fields. origen, corregido and provision are
        /// left untouched.
        /// </summary>
        public void ModificarProvision( )
        {
            DBDatos conn = new DBDatos();
            String updateSQL = "update comprobante set numerocomprobante= " + pnumerocomprobante.ToString() +  ",fecha='" + pfecha.ToString("yyyyMMdd") +
               "', codtipocomprobante='" + EscapeSql(pcodtipocomprobante) + "',codcentrocostos='" + EscapeSql(pcodcentrocostos) + "',mes=" + pmes.ToString() + ",año=" + paño.ToString() +  
               ",ejercicio=" + pejercicio.ToString() + ",codempresa=" + pcodempresa.ToString() + ", descripciongeneral='" + EscapeSql(pdescripciongeneral) + "',auxiliarc='" + EscapeSql(pauxiliarc == null ? "" : pauxiliarc) + "'" +
               ",nroorigen=convert(bigint," + pnroorigen.ToString()+ ")" +
               " where numerocomprobante=" + pnumerocomprobante.ToString() + " and mes=" + pmes.ToString() + " and año=" + paño.ToString() + " and ejercicio=" + pejercicio.ToString() + " and codempresa=" + pcodempresa.ToString();

            conn.ActualizarTabla(updateSQL);
        }

        public void Eliminar(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            DBDatos conn = new DBDatos();
            // A physical delete by number and company; the period arguments do not restrict it.
            String deleteSQL = "Delete  comprobante where numerocomprobante=" + numerocomprobante.ToString() + " and codempresa=" + codempresa.ToString();
            conn.ActualizarTabla(deleteSQL);
        }

		/// <summary>
		/// Removal here is done by the stored procedure for every entry of the given origin and
		/// source number, and the procedure name marks it as a logical delete.
		/// RestaurarComprobanteMovimiento calls the matching restore procedure with the same
		/// arguments.
		/// </summary>
		public void EliminarComprobanteMovimiento(int nroorigen, string origen , int codempresa)
		{
			DBDatos conn = new DBDatos();
			String deleteSQL = "exec dbo.spComprobanteBajaLogicaPorOrigen " + codempresa.ToString() + "," + nroorigen.ToString() + ", '" + OrigenSql(origen) + "'";
			conn.ActualizarTabla(deleteSQL);
		}

		public void RestaurarComprobanteMovimiento(int nroorigen, string origen, int codempresa)
		{
			DBDatos conn = new DBDatos();
			String restoreSQL = "exec dbo.spComprobanteBajaLogicaPorOrigenRestaurar " + codempresa.ToString() + "," + nroorigen.ToString() + ", '" + OrigenSql(origen) + "'";
			conn.ActualizarTabla(restoreSQL);
		}

		/// <summary>
		/// Same escaping as EscapeSql, with null turned into an empty string.
		/// </summary>
		private static string OrigenSql(string origen)
		{
			return (origen ?? "").Replace("'", "''");
		}

		/// <summary>
		/// Works on one entry by number, through its own procedure;
		/// RestaurarComprobanteContableMovimiento is the matching restore call.
		/// </summary>
		public void EliminarComprobanteContableMovimiento(int numerocomprobante, int codempresa)
		{
			DBDatos conn = new DBDatos();
			String deleteSQL = "exec spComprobanteContableEliminar " + codempresa.ToString() + "," + numerocomprobante.ToString();
			conn.ActualizarTabla(deleteSQL);
		}

		public void RestaurarComprobanteContableMovimiento(int numerocomprobante, int codempresa)
		{
			DBDatos conn = new DBDatos();
			String restoreSQL = "exec spComprobanteContableRestaurar " + codempresa.ToString() + "," + numerocomprobante.ToString();
			conn.ActualizarTabla(restoreSQL);
		}

		public void EliminarTipo(String codtipo, int mes, int año, int ejercicio, int codempresa)
        {
            DBDatos conn = new DBDatos();
            // Deletes every entry of the given type in the period for the company, not a single
            // entry.
            String deleteSQL = "Delete  comprobante where codtipocomprobante= '" + EscapeSql(codtipo) + "' and mes=" + mes.ToString() + " and año=" + año.ToString() +
                                " and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString();
            conn.ActualizarTabla(deleteSQL);

        }

        public int ObtenerNumeroComprobante(int mes, int año, int ejercicio, int codempresa)
        {
            DBDatos conn = new DBDatos();
            // Takes the first column of the procedure's first row and parses it; a NULL there
            // would make int.Parse throw.
            int numerocomprobante = int.Parse(conn.RegistroTabla("exec spcorrecomprobante " + mes.ToString() + "," + año.ToString() + "," + ejercicio.ToString() + "," + codempresa.ToString() + " ")[0].ToString());
            return numerocomprobante;
        }
        
        public DataTable BuscarErrores(int codempresa)
        {
            DBDatos conn = new DBDatos();
            return conn.DatosTabla("exec spbuscarerrores " + codempresa.ToString());
        }

        public DataTable VerificaDescuadrePorMovimiento(int nroorigen, string origen, int codempresa)
		{
			DBDatos conn = new DBDatos();
			return conn.DatosTabla("exec spVerificaDescuadreComprobante " + codempresa.ToString() + "," + nroorigen.ToString() + ",'" + EscapeSql(origen) + "' ");
		}


		public DataTable ListaDescuadre(string anio, int codempresa)
		{
			DBDatos conn = new DBDatos();
			// anio is a string and is escaped before being quoted into the call.
			return conn.DatosTabla("exec spDetalleComprobante_Descuadrados '" + EscapeSql(anio) + "'," + codempresa.ToString() );
		}

		/// <summary>
		/// Busca en la tabla Comprobante todos los diarios vinculados a una factura de venta,
		/// incluyendo el comprobante original, el diario de reverso y el comprobante réplica
		/// generado automáticamente al modificar una factura.
		/// Criterios de búsqueda:
		///   - origen='FACTCXC' AND nroorigen=codfactura  → comprobante original (nroorigen positivo)
		///   - origen='FACTCXC' AND nroorigen=-codfactura → comprobante réplica (nroorigen negativo tras reverso)
		///   - origen='rev'     AND nroorigen=(numerocomprobante del diario que fue reversado)
		///                                                → comprobante de reverso
		///   - ReversadoPor=numerocomprobante reversado   → verifica directamente la relación de reverso
		/// Ordena por numerocomprobante.
		/// </summary>
		public DataTable ObtenerDiariosRelacionadosFactura(int codfactura, int codempresa)
		{
			DBDatos conn = new DBDatos();
			// The CASE is checked top to bottom: 'rev' wins first. A negative FACTCXC nroorigen is
			// labelled a re-posting, and a positive one is labelled reversed only when
			// ReversadoPor is set. A row reached only through the ReversadoPor test with some
			// other origin shows its raw origin as Tipo.
			string strSQL =
				"select " +
				"    c.numerocomprobante, " +
				"    c.fecha, " +
				"    c.codtipocomprobante, " +
				"    c.codcentrocostos, " +
				"    c.descripciongeneral, " +
				"    c.origen, " +
				"    c.nroorigen, " +
				"    c.auxiliarc, " +
				"    c.corregido, " +
				"    isnull(c.automatico,0) as automatico, " +
				"    isnull(c.ReversadoPor,0) as ReversadoPor, " +
				"    c.fechainc, " +
				"    case " +
				"        when c.origen='rev' then 'Reverso' " +
				"        when c.origen='FACTCXC' and c.nroorigen < 0 then 'Re-contabilizado' " +
				"        when c.origen='FACTCXC' and c.nroorigen > 0 and isnull(c.ReversadoPor,0) > 0 then 'Original (reversado)' " +
				"        when c.origen='FACTCXC' and c.nroorigen > 0 then 'Original' " +
				"        else c.origen " +
				"    end as Tipo " +
				"from comprobante c " +
				"where c.codempresa=" + codempresa.ToString() + " " +
				"and ( " +
				"    (c.origen='FACTCXC' and c.nroorigen=" + codfactura.ToString() + ") " +
				"    or (c.origen='FACTCXC' and c.nroorigen=-" + codfactura.ToString() + ") " +
				"    or (c.origen='rev' and c.nroorigen in ( " +
				"        select numerocomprobante from comprobante " +
				"        where codempresa=" + codempresa.ToString() + " and origen='FACTCXC' and (nroorigen=" + codfactura.ToString() + " or nroorigen=-" + codfactura.ToString() + ") " +
				"    )) " +
				"    or c.ReversadoPor in ( " +
				"        select numerocomprobante from comprobante " +
				"        where codempresa=" + codempresa.ToString() + " and origen='FACTCXC' and (nroorigen=" + codfactura.ToString() + " or nroorigen=-" + codfactura.ToString() + ") " +
				"    ) " +
				") " +
				"order by c.numerocomprobante";
			return conn.DatosTabla(strSQL);
		}

		public DataTable ObtenerDetalleDeDiario(int numerocomprobante, int codempresa)
		{
			DBDatos conn = new DBDatos();
			string strSQL =
				"select " +
				"    dc.codcuenta + ' ' + dbo.FNombrecuenta(dc.codcuenta,dc.codempresa) AS codcuenta, " +
				"    dc.descripcion, " +
				"    dc.debe, " +
				"    dc.haber, " +
				"    dc.registro, " +
				"    dc.codcentrocostos, " +
				"    dc.auxiliard " +
				"from DetalleComprobante dc " +
				"where dc.codempresa=" + codempresa.ToString() + " " +
				"and dc.numerocomprobante=" + numerocomprobante.ToString() + " " +
				"order by dc.registro";
			return conn.DatosTabla(strSQL);
		}

		public DataTable ObtenerDiariosRelacionadosPago(int codpago, int codempresa)
		{
			DBDatos conn = new DBDatos();
			// @numAdel holds the advance document tied to this payment, taken with TOP 1. When
			// there is none it stays NULL and every ADELCXP branch is switched off by the "is not
			// null" test. Example: payment 45 with advance 9 matches PAGOCXP 45/-45 and ADELCXP
			// 9/-9. It also matches the rev entries whose nroorigen is one of those entry numbers,
			// and the entries whose ReversadoPor points to them.
			string strSQL =
				"declare @numAdel int = (select top 1 numero from Documcp " +
				"  where codempresa=" + codempresa.ToString() + " and tipodoc='ADEL' and tipodocaso='PAGO' and numerodocaso=" + codpago.ToString() + ") " +
				"select " +
				"    c.numerocomprobante, " +
				"    c.fecha, " +
				"    c.codtipocomprobante, " +
				"    c.codcentrocostos, " +
				"    c.descripciongeneral, " +
				"    c.origen, " +
				"    c.nroorigen, " +
				"    c.auxiliarc, " +
				"    c.corregido, " +
				"    isnull(c.automatico,0) as automatico, " +
				"    isnull(c.ReversadoPor,0) as ReversadoPor, " +
				"    c.fechainc, " +
				"    case " +
				"        when c.origen='rev' then 'Reverso' " +
				"        when c.origen in ('PAGOCXP','ADELCXP') and c.nroorigen < 0 then 'Re-contabilizado' " +
				"        when c.origen in ('PAGOCXP','ADELCXP') and c.nroorigen > 0 and isnull(c.ReversadoPor,0) > 0 then 'Original (reversado)' " +
				"        when c.origen in ('PAGOCXP','ADELCXP') and c.nroorigen > 0 then 'Original' " +
				"        else c.origen " +
				"    end as Tipo " +
				"from comprobante c " +
				"where c.codempresa=" + codempresa.ToString() + " " +
				"and ( " +
				"    (c.origen='PAGOCXP' and c.nroorigen in (" + codpago.ToString() + ", -" + codpago.ToString() + ")) " +
				"    or (c.origen='ADELCXP' and @numAdel is not null and c.nroorigen in (@numAdel, -@numAdel)) " +
				"    or (c.origen='rev' and c.nroorigen in ( " +
				"        select numerocomprobante from comprobante " +
				"        where codempresa=" + codempresa.ToString() + " and ( " +
				"          (origen='PAGOCXP' and nroorigen in (" + codpago.ToString() + ", -" + codpago.ToString() + ")) " +
				"          or (origen='ADELCXP' and @numAdel is not null and nroorigen in (@numAdel, -@numAdel)) " +
				"        ) " +
				"    )) " +
				"    or c.ReversadoPor in ( " +
				"        select numerocomprobante from comprobante " +
				"        where codempresa=" + codempresa.ToString() + " and ( " +
				"          (origen='PAGOCXP' and nroorigen in (" + codpago.ToString() + ", -" + codpago.ToString() + ")) " +
				"          or (origen='ADELCXP' and @numAdel is not null and nroorigen in (@numAdel, -@numAdel)) " +
				"        ) " +
				"    ) " +
				") " +
				"order by c.numerocomprobante";
			return conn.DatosTabla(strSQL);
		}

		public DataTable ObtenerDiariosRelacionadosCobro(int codcobro, int codempresa)
		{
			DBDatos conn = new DBDatos();
			// Same structure as ObtenerDiariosRelacionadosPago, but the advance is looked up in
			// Documcc with tipodocaso COBR, and the origins are COBRCXC and ADELCXC.
			string strSQL =
				"declare @numAdel int = (select top 1 numero from Documcc " +
				"  where codempresa=" + codempresa.ToString() + " and tipodoc='ADEL' and tipodocaso='COBR' and numerodocaso=" + codcobro.ToString() + ") " +
				"select " +
				"    c.numerocomprobante, " +
				"    c.fecha, " +
				"    c.codtipocomprobante, " +
				"    c.codcentrocostos, " +
				"    c.descripciongeneral, " +
				"    c.origen, " +
				"    c.nroorigen, " +
				"    c.auxiliarc, " +
				"    c.corregido, " +
				"    isnull(c.automatico,0) as automatico, " +
				"    isnull(c.ReversadoPor,0) as ReversadoPor, " +
				"    c.fechainc, " +
				"    case " +
				"        when c.origen='rev' then 'Reverso' " +
				"        when c.origen in ('COBRCXC','ADELCXC') and c.nroorigen < 0 then 'Re-contabilizado' " +
				"        when c.origen in ('COBRCXC','ADELCXC') and c.nroorigen > 0 and isnull(c.ReversadoPor,0) > 0 then 'Original (reversado)' " +
				"        when c.origen in ('COBRCXC','ADELCXC') and c.nroorigen > 0 then 'Original' " +
				"        else c.origen " +
				"    end as Tipo " +
				"from comprobante c " +
				"where c.codempresa=" + codempresa.ToString() + " " +
				"and ( " +
				"    (c.origen='COBRCXC' and c.nroorigen in (" + codcobro.ToString() + ", -" + codcobro.ToString() + ")) " +
				"    or (c.origen='ADELCXC' and @numAdel is not null and c.nroorigen in (@numAdel, -@numAdel)) " +
				"    or (c.origen='rev' and c.nroorigen in ( " +
				"        select numerocomprobante from comprobante " +
				"        where codempresa=" + codempresa.ToString() + " and ( " +
				"          (origen='COBRCXC' and nroorigen in (" + codcobro.ToString() + ", -" + codcobro.ToString() + ")) " +
				"          or (origen='ADELCXC' and @numAdel is not null and nroorigen in (@numAdel, -@numAdel)) " +
				"        ) " +
				"    )) " +
				"    or c.ReversadoPor in ( " +
				"        select numerocomprobante from comprobante " +
				"        where codempresa=" + codempresa.ToString() + " and ( " +
				"          (origen='COBRCXC' and nroorigen in (" + codcobro.ToString() + ", -" + codcobro.ToString() + ")) " +
				"          or (origen='ADELCXC' and @numAdel is not null and nroorigen in (@numAdel, -@numAdel)) " +
				"        ) " +
				"    ) " +
				") " +
				"order by c.numerocomprobante";
			return conn.DatosTabla(strSQL);
		}

		public DataRow ObtenerResumenNcrCobro(int codcobro, int codempresa)
		{
			DBDatos conn = new DBDatos();

			// Returns one row: the count and sum of non-annulled NCR_I lines with a positive abono
			// on this collection, plus the sum of its non-annulled payment forms. Both sums fall
			// back to 0 through isnull when there are no rows.
			string strSQL =
				"select count(*) as CantidadNcr, " +
				"isnull(sum(d.montoabono),0) as MontoNcr, " +
				"isnull((select sum(f.monto) from DetalleCobroForma f where f.codempresa=" + codempresa.ToString() + " and f.codcobro=" + codcobro.ToString() + " and isnull(f.anulado,0)=0),0) as MontoFormas " +
				"from DetalleCobroDocumcc d where d.codempresa=" + codempresa.ToString() + " and d.codcobro=" + codcobro.ToString() + " and d.tipodoc='NCR_I' and d.montoabono>0 and isnull(d.anulado,0)=0";

			return conn.RegistroTabla(strSQL);
		}

		public DataTable ObtenerDiariosRelacionadosCobroConNcr(int codcobro, int codempresa)
		{
			// Starts from the collection's own entries and adds the two flag columns only if
			// absent. The flags are set to 0 so those rows can be told apart from the credit-note
			// rows appended below.
			DataTable diarios = ObtenerDiariosRelacionadosCobro(codcobro, codempresa);
			if (!diarios.Columns.Contains("EsDiarioNcr")) diarios.Columns.Add("EsDiarioNcr", typeof(int));
			if (!diarios.Columns.Contains("NumeroNcr")) diarios.Columns.Add("NumeroNcr", typeof(int));
			foreach (DataRow r in diarios.Rows)
			{
				r["EsDiarioNcr"] = 0;
				r["NumeroNcr"] = 0;
			}

			DBDatos conn = new DBDatos();
			// For each distinct NCR_I note applied to the collection, CROSS APPLY picks the
			// highest-numbered entry that is not reversed. If the note is tied to a collection
			// (tipodocaso COBR), that is the COBRCXC entry of that collection; otherwise it is the
			// NCR_ICXC entry of the note. Notes with no such entry drop out of the result.
			string strSQL =
				"select " +
				"    c.numerocomprobante, " +
				"    c.fecha, " +
				"    c.codtipocomprobante, " +
				"    c.codcentrocostos, " +
				"    c.descripciongeneral, " +
				"    c.origen, " +
				"    c.nroorigen, " +
				"    c.auxiliarc, " +
				"    c.corregido, " +
				"    isnull(c.automatico,0) as automatico, " +
				"    isnull(c.ReversadoPor,0) as ReversadoPor, " +
				"    c.fechainc, " +
				"    'Origen NCR_I ' + convert(varchar(12),n.numero) + " +
				"    case " +
				"        when rtrim(isnull(n.tipodocaso,''))='COBR' then ' (Cobro ' + convert(varchar(12),n.numerodocaso) + ')' " +
				"        else ' (Nota interna)' " +
				"    end as Tipo, " +
				"    cast(1 as int) as EsDiarioNcr, " +
				"    n.numero as NumeroNcr " +
				"from (select distinct numero from DetalleCobroDocumcc " +
				"      where codempresa=" + codempresa.ToString() + " and codcobro=" + codcobro.ToString() + " and tipodoc='NCR_I' and montoabono>0 and isnull(anulado,0)=0) a " +
				"inner join Documcc n on n.codempresa=" + codempresa.ToString() + " and n.tipodoc='NCR_I' and n.numero=a.numero " +
				"cross apply (select top 1 c1.* from Comprobante c1 " +
				"             where c1.codempresa=n.codempresa and isnull(c1.ReversadoPor,0)=0 and ( " +
				"               (rtrim(isnull(n.tipodocaso,''))='COBR' and c1.origen='COBRCXC' and c1.nroorigen=n.numerodocaso) or " +
				"               (rtrim(isnull(n.tipodocaso,''))<>'COBR' and c1.origen='NCR_ICXC' and c1.nroorigen=n.numero) " +
				"             ) order by c1.numerocomprobante desc) c " +
				"order by n.numero";

			DataTable extra = conn.DatosTabla(strSQL);
			// Only columns present in the first table are copied, and extra has the same ones. No
			// de-duplication is done, so an entry already listed for the collection is added again
			// with EsDiarioNcr 1 when a note points to that same collection.
			foreach (DataRow row in extra.Rows)
			{
				DataRow nueva = diarios.NewRow();
				foreach (DataColumn col in extra.Columns)
				{
					if (diarios.Columns.Contains(col.ColumnName)) nueva[col.ColumnName] = row[col.ColumnName];
				}
				diarios.Rows.Add(nueva);
			}

			return diarios;
		}

		#endregion Metodos
	}
}
