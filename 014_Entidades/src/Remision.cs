/*
 * Maps rows of the remision table to an object and holds the SQL that reads, counts, searches,
 * pages, inserts, updates and deletes them. Each method creates its own DBAccess.DBDatos and sends
 * it either command text or a stored-procedure call, and every query or call is given a
 * codempresa. The two-code constructor loads one row into the private fields. Agregar and
 * Modificar write those same fields back, so a loaded or filled instance is the unit that moves
 * between reads and writes. Paging comes in three forms: a page count plus a procedure, the same
 * with caller-built filter text, and a parameterised procedure whose result tables are renamed.
 */
namespace Entidades
{
public class Remision
{
		private long pcodremision;
		private System.DateTime pfecemis;
		private System.DateTime pfecini;
		private System.DateTime pfecfin;
		private string ptipo;
		private string pnroauto;
		private string pnrocomp;
		private string pnrodecla;
		private string pcodmotivo;
		private string ppuntopart;
		private string ppuntolleg;
		private string pcodtransportista;
		private string pplaca;
		private string pobservacion;
		private int pcodempresa;
		private string piddestinatario;
		private string pnombredestinatario;
		private string pguiadoc;
		private string pnroautorizacion;
		private string pruta;
		/// <summary>
		/// Filled by the loading constructor, but neither Agregar nor Modificar writes it; only the
		/// two ActualizarStatusSRI overloads change the column.
		/// </summary>
		private string pstatus;
		private string ptipodestinatario;

		public long codremision {
			get { return pcodremision; }
			set { pcodremision = value; }
		}

		public System.DateTime fecemis {
			get { return pfecemis; }
			set { pfecemis = value; }
		}

		public System.DateTime fecini {
			get { return pfecini; }
			set { pfecini = value; }
		}

		public System.DateTime fecfin {
			get { return pfecfin; }
			set { pfecfin = value; }
		}

		public string tipo {
			get { return ptipo; }
			set { ptipo = value; }
		}

		public string nroauto {
			get { return pnroauto; }
			set { pnroauto = value; }
		}

		public string nrocomp {
			get { return pnrocomp; }
			set { pnrocomp = value; }
		}

		public string nrodecla {
			get { return pnrodecla; }
			set { pnrodecla = value; }
		}

		public string codmotivo {
			get { return pcodmotivo; }
			set { pcodmotivo = value; }
		}

		public string puntopart {
			get { return ppuntopart; }
			set { ppuntopart = value; }
		}

		public string puntolleg {
			get { return ppuntolleg; }
			set { ppuntolleg = value; }
		}

		public string codtransportista {
			get { return pcodtransportista; }
			set { pcodtransportista = value; }
		}

		public string placa {
			get { return pplaca; }
			set { pplaca = value; }
		}

		public string observacion {
			get { return pobservacion; }
			set { pobservacion = value; }
		}

		public int codempresa {
			get { return pcodempresa; }
			set { pcodempresa = value; }
		}

		public string iddestinatario {
			get { return piddestinatario; }
			set { piddestinatario = value; }
		}

		public string nombredestinatario {
			get { return pnombredestinatario; }
			set { pnombredestinatario = value; }
		}

		public string guiadoc {
			get { return pguiadoc; }
			set { pguiadoc = value; }
		}

		public string nroautorizacion {
			get { return pnroautorizacion; }
			set { pnroautorizacion = value; }
		}

		public string ruta {
			get { return pruta; }
			set { pruta = value; }
		}

		public string status {
			get { return pstatus; }
			set { pstatus = value; }
		}

		public string tipodestinatario {
			get { return ptipodestinatario; }
			set { ptipodestinatario = value; }
		}

		/// <summary>
		/// Leaves every string field null and every date at DateTime.MinValue, so Agregar or
		/// Modificar will fail on the strings they call Replace on until those fields are set.
		/// </summary>
		public Remision()
		{
			//Nada
		}
		/// <summary>
		/// Looks the row up by both codes. When no row comes back, the else branch resets every
		/// field to empty strings, zeros and a fixed date, so a caller can test codremision == 0 to
		/// see that nothing was found.
		/// </summary>
		public Remision(int codremision, int codempresa)
		{
			//obtener los datos del registro
			DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
			// A DBNull column becomes an empty string through ToString, which is what the
			// empty-date checks below and the plain string copies rely on.
			System.Data.DataRow row = p_datos.RegistroTabla("SELECT codremision,fecemis,fecini,fecfin,tipo,nroauto,nrocomp,nrodecla,codmotivo,puntopart,puntolleg,codtransportista,placa,observacion,codempresa,iddestinatario,nombredestinatario,guiadoc,nroautorizacion,ruta,status,ISNULL(tipodestinatario,'') AS tipodestinatario FROM remision where codremision=" 
			                                                   + codremision.ToString() + " and codempresa=" + codempresa.ToString());

			if (row != null)
		{
		pcodremision = long.Parse(row["codremision"].ToString());
			// Each date goes through ToString and back through Convert.ToDateTime, so both steps
			// use the current culture; an empty column gets the same fixed date as a missing row.
			if (row["fecemis"].ToString() == "")
		{
		pfecemis = System.Convert.ToDateTime("01/01/1901");
		}
			else
		{
		pfecemis = System.Convert.ToDateTime(row["fecemis"].ToString());
			}

			if (row["fecini"].ToString() == "")
		{
		pfecini = System.Convert.ToDateTime("01/01/1901");
		}
			else
		{
		pfecini = System.Convert.ToDateTime(row["fecini"].ToString());
			}

			if (row["fecfin"].ToString() == "")
		{
		pfecfin = System.Convert.ToDateTime("01/01/1901");
		}
			else
		{
		pfecfin = System.Convert.ToDateTime(row["fecfin"].ToString());
			}

		ptipo = row["tipo"].ToString();
		pnroauto = row["nroauto"].ToString();
		pnrocomp = row["nrocomp"].ToString();
		pnrodecla = row["nrodecla"].ToString();
		pcodmotivo = row["codmotivo"].ToString();
		ppuntopart = row["puntopart"].ToString();
		ppuntolleg = row["puntolleg"].ToString();
		pcodtransportista = row["codtransportista"].ToString();
		pplaca = row["placa"].ToString();
		pobservacion = row["observacion"].ToString();
		// codempresa is parsed from text, so a non-numeric value in the column would throw here
		// rather than load a zero.
		pcodempresa = int.Parse(row["codempresa"].ToString());
		piddestinatario = row["iddestinatario"].ToString();
		pnombredestinatario = row["nombredestinatario"].ToString();
		pnroautorizacion = row["nroautorizacion"].ToString();
		pguiadoc = row["guiadoc"].ToString();
		pruta = row["ruta"].ToString();
		pstatus = row["status"].ToString();
		ptipodestinatario = row["tipodestinatario"].ToString();
		}
			else
		{
		//no existe el registro solicitado
		pcodremision = 0;
		// The same fixed date is used for an empty date column above, so callers cannot tell a
		// missing row from a row with empty dates by the dates alone.
		pfecemis = System.Convert.ToDateTime("01/01/1901");
		pfecini = System.Convert.ToDateTime("01/01/1901");
		pfecfin = System.Convert.ToDateTime("01/01/1901");
		ptipo = "";
		pnroauto = "";
		pnrocomp = "";
		pnrodecla = "";
		pcodmotivo = "";
		ppuntopart = "";
		ppuntolleg = "";
		pcodtransportista = "";
		pplaca = "";
		pobservacion = "";
		pcodempresa = 0;
		piddestinatario = "";
		pnombredestinatario = "";
		pnroautorizacion = "";
		pguiadoc = "";
		pruta = "";
		pstatus = "";
		ptipodestinatario = "";
		}
		}
		public int CantReg(int codempresa)
	{
		DBAccess.DBDatos datos = new DBAccess.DBDatos();
		// count(*) always yields one row, so row is not null here and the result is 0 when the
		// company has no remisiones.
		System.Data.DataRow row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM remision where codempresa=" + codempresa.ToString());
		return int.Parse(row["cantreg"].ToString());
	}
		public System.Data.DataTable ObtenerTodos(int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// Returns fewer columns than the constructor loads (no status or tipodestinatario),
		// ordered by codremision ascending.
		return p_datos.DatosTabla("SELECT codremision,fecemis,fecini,fecfin,tipo,nroauto,nrocomp,nrodecla,codmotivo,puntopart,puntolleg,codtransportista,placa,observacion,codempresa,iddestinatario,nombredestinatario,guiadoc,nroautorizacion,ruta FROM remision where  codempresa=" + codempresa.ToString() + " order by codremision");
	}
		public System.Data.DataTable ObtenerTodosCriterio(string criterio, int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// criterio is matched as a substring against the code, observacion, codtransportista,
		// codmotivo, the carrier's name, the motive's description and fecemis in style 103
		// (dd/mm/yyyy), so typing a partial date finds rows. Single quotes are doubled, e.g.
		// O'Brien becomes O''Brien inside the literal. The two top 1 subqueries also add
		// descripcionmotivo and nombretransportista to each row, and results come newest first.
		return p_datos.DatosTabla("SELECT codremision,fecemis,fecini,fecfin,tipo,nroauto,nrocomp,nrodecla,codmotivo,puntopart,puntolleg,codtransportista,placa,observacion,codempresa,iddestinatario,nombredestinatario,(select top 1 descripcion from motivo m where m.codempresa=r.codempresa and m.codmotivo=r.codmotivo) as descripcionmotivo,(select top 1 nombre from transportista t where t.codempresa=r.codempresa and t.codtransportista=r.codtransportista) as nombretransportista,guiadoc,nroautorizacion,ruta FROM remision r where (codremision like '%" + criterio.Replace("'", "''") + "%' or observacion like '%" + criterio.Replace("'", "''") + "%' or codtransportista like '%" + criterio.Replace("'", "''") + "%' or codmotivo like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from transportista c where c.codempresa=r.codempresa and c.codtransportista=r.codtransportista ) like '%" + criterio.Replace("'", "''") + "%' ) or ((select top 1 descripcion from motivo c where c.codempresa=r.codempresa and c.codmotivo=r.codmotivo ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by fecemis desc,codremision desc");
	}
		public System.Data.DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
	{
		//calcular el nro de paginas
		totalpaginas = 0;
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();

		// Page count is (rows - 1) / registrospagina + 1 in integer arithmetic: 25 rows at 10 per
		// page gives 24/10 + 1 = 3. With no rows, -1/10 truncates to 0, giving 1 page. A
		// registrospagina of 0 makes the server raise a divide-by-zero error.
		System.Data.DataRow row = p_datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM remision where  codempresa=" + codempresa.ToString());

		// The count and the page come from separate calls, so the total reflects the table at the
		// moment of the count, not necessarily the page returned next.
		totalpaginas = int.Parse(row["totalpaginas"].ToString());
		//traer el registro solicitado
		return p_datos.DatosTabla("exec spRemisionpaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
	}

		/// <summary>
		/// strsql is placed verbatim in front of codempresa= in the count, so it must be empty or
		/// end with a connective such as and. strsql2 goes inside single quotes as the procedure's
		/// first argument without doubling quotes. Both should describe the same rows, or
		/// totalpaginas will not match the pages.
		/// </summary>
		public System.Data.DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
	{
		//calcular el nro de paginas
		totalpaginas = 0;
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();

		System.Data.DataRow row = p_datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM remision where " + strsql + " codempresa=" + codempresa.ToString());
		totalpaginas = int.Parse(row["totalpaginas"].ToString());
		//traer el registro solicitado
		return p_datos.DatosTabla("exec spRemisionpaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
	}

		/// <summary>
		/// Takes all filters through typed parameters instead of building SQL text. A null filtro
		/// is replaced by a fresh FiltroRemisionPaginado, so the procedure then receives that
		/// object's default page, size and empty filters.
		/// </summary>
		public System.Data.DataSet ObtenerTodoGridControlPaginado(FiltroRemisionPaginado filtro, int codempresa)
	{
		if (filtro == null)
			filtro = new FiltroRemisionPaginado();

		var datos = new DBAccess.DBDatos();

		System.Data.SqlClient.SqlParameter[] args = {
		new System.Data.SqlClient.SqlParameter("@CodEmpresa", System.Data.SqlDbType.Int){Value = codempresa},
		new System.Data.SqlClient.SqlParameter("@Pagina", System.Data.SqlDbType.Int){Value = filtro.Pagina},
		new System.Data.SqlClient.SqlParameter("@TamanoPagina", System.Data.SqlDbType.Int){Value = filtro.TamanoPagina},
		new System.Data.SqlClient.SqlParameter("@OrdenCampo", System.Data.SqlDbType.NVarChar, 50){ Value = (object)filtro.OrdenCampo ?? System.DBNull.Value },
		new System.Data.SqlClient.SqlParameter("@OrdenDireccion", System.Data.SqlDbType.NVarChar, 4){ Value = (object)filtro.OrdenDireccion ?? System.DBNull.Value },
		new System.Data.SqlClient.SqlParameter("@FiltroNumero", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroNumero) },
		new System.Data.SqlClient.SqlParameter("@FiltroFechaEmisionDesde", System.Data.SqlDbType.Date){ Value = filtro.FiltroFechaEmisionDesde.HasValue ? (object)filtro.FiltroFechaEmisionDesde.Value.Date : System.DBNull.Value },
		new System.Data.SqlClient.SqlParameter("@FiltroFechaEmisionHasta", System.Data.SqlDbType.Date){ Value = filtro.FiltroFechaEmisionHasta.HasValue ? (object)filtro.FiltroFechaEmisionHasta.Value.Date : System.DBNull.Value },
		new System.Data.SqlClient.SqlParameter("@FiltroTipo", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroTipo) },
		new System.Data.SqlClient.SqlParameter("@FiltroNroComp", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroNroComp) },
		new System.Data.SqlClient.SqlParameter("@FiltroMotivo", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroMotivo) },
		new System.Data.SqlClient.SqlParameter("@FiltroPuntoPartida", System.Data.SqlDbType.NVarChar, 200){ Value = ValorONullPagRem(filtro.FiltroPuntoPartida) },
		new System.Data.SqlClient.SqlParameter("@FiltroPuntoLlegada", System.Data.SqlDbType.NVarChar, 200){ Value = ValorONullPagRem(filtro.FiltroPuntoLlegada) },
		new System.Data.SqlClient.SqlParameter("@FiltroTransportista", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroTransportista) },
		new System.Data.SqlClient.SqlParameter("@FiltroPlaca", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroPlaca) },
		new System.Data.SqlClient.SqlParameter("@FiltroObservacion", System.Data.SqlDbType.NVarChar, 200){ Value = ValorONullPagRem(filtro.FiltroObservacion) },
		new System.Data.SqlClient.SqlParameter("@FiltroIdDestinatario", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroIdDestinatario) },
		new System.Data.SqlClient.SqlParameter("@FiltroNombreDestinatario", System.Data.SqlDbType.NVarChar, 200){ Value = ValorONullPagRem(filtro.FiltroNombreDestinatario) },
		new System.Data.SqlClient.SqlParameter("@FiltroGuiaDoc", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroGuiaDoc) },
		new System.Data.SqlClient.SqlParameter("@FiltroNroAutorizacion", System.Data.SqlDbType.NVarChar, 50){ Value = ValorONullPagRem(filtro.FiltroNroAutorizacion) },
		new System.Data.SqlClient.SqlParameter("@FiltroRuta", System.Data.SqlDbType.NVarChar, 100){ Value = ValorONullPagRem(filtro.FiltroRuta) },
		new System.Data.SqlClient.SqlParameter("@FiltroStatus", System.Data.SqlDbType.NVarChar, 30){ Value = ValorONullPagRem(filtro.FiltroStatus) },
		new System.Data.SqlClient.SqlParameter("@FiltroGlobal", System.Data.SqlDbType.NVarChar, 200){ Value = ValorONullPagRem(filtro.FiltroGlobal) }
		           };

		var ds = datos.EjecutarSP("dbo.spRemision_ObtenerTodoGridControlPaginado", args);
		// Fixes the first two table names so callers can index the result as Documentos and
		// Metadatos whatever names the procedure yields.
		NormalizarTablasPaginadoRem(ds);
		return ds;
	}

		/// <summary>
		/// Null, empty or whitespace-only text becomes DBNull, so the procedure sees no filter;
		/// anything else is trimmed, e.g. "  ABC " becomes "ABC".
		/// </summary>
		private static object ValorONullPagRem(string v)
	{
		if (!string.IsNullOrWhiteSpace(v))
			return v.Trim();
		return System.DBNull.Value;
	}

		private static void NormalizarTablasPaginadoRem(System.Data.DataSet ds)
	{
		if (ds == null)
			return;
		// Renames only when the table exists; a DataSet with one table gets only Documentos, and
		// tables beyond the second are left untouched.
		if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Documentos")
			ds.Tables[0].TableName = "Documentos";
		if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
			ds.Tables[1].TableName = "Metadatos";
	}
		public bool ExisteReg(long codremision, int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// True when at least one row has both codes; the count query always returns a row, so the
		// index into cantreg is safe from a null row.
		if (int.Parse(p_datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM remision where codremision=" + codremision.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
			return true;
		return false;
	}
		public bool ExisteRegSer(string serie, int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// Checks the codcorrelativo column, which this class does not load or write; a null serie
		// is searched as an empty string.
		if (int.Parse(p_datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM remision where codcorrelativo='" + (serie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
			return true;
		return false;
	}
		public void Agregar()
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// tipodestinatario alone, together with codmotivo and codtransportista, tolerates null
		// here; every other string field must be non-null because Replace is called on it
		// directly.
		var tipoDest = (tipodestinatario ?? "").Replace("'", "''");
		// Dates are written as yyyyMMdd, a form SQL Server reads the same way under any language
		// setting. status is not in the column list, so a new row gets whatever the table gives it
		// by default.
		var stringSQL = "insert into remision(codremision,fecemis,fecini,fecfin,tipo,nroauto,nrocomp,nrodecla,codmotivo,puntopart,puntolleg,codtransportista,placa,observacion,codempresa,iddestinatario,nombredestinatario,guiadoc,nroautorizacion,ruta,tipodestinatario) values (" + pcodremision.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pfecini.ToString("yyyyMMdd") + "','" + pfecfin.ToString("yyyyMMdd") + "','" + ptipo.Replace("'", "''") + "','" + pnroauto.Replace("'", "''") + "','" + pnrocomp.Replace("'", "''") + "','" + pnrodecla.Replace("'", "''") + "','" + (pcodmotivo ?? "").Replace("'", "''") + "','" + ppuntopart.Replace("'", "''") + "','" + ppuntolleg.Replace("'", "''") + "','" + (pcodtransportista ?? "").Replace("'", "''") + "','" + pplaca.Replace("'", "''") + "','" + pobservacion.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + piddestinatario.Replace("'", "''") + "','" + pnombredestinatario.Replace("'", "''") + "','" + pguiadoc.Replace("'", "''") + "','" + pnroautorizacion.Replace("'", "''") + "','" + pruta.Replace("'", "''") + "','" + tipoDest + "')";
		p_datos.ActualizarTabla(stringSQL);
	}
		public int ObtenerNumero(int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// Returns the first column of the first row the procedure yields, parsed as int; a
		// procedure that returns no row leaves row null and this line throws.
		System.Data.DataRow row = p_datos.RegistroTabla("exec spcorreRemision " + codempresa.ToString() + " ");
		return int.Parse(row[0].ToString());
	}
		public void ObtenerPosicion(long codremision, int codempresa, int registrospagina, out int pagina, out int fila)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// The procedure's first row is read positionally: column 0 is the page and column 1 the
		// row within that page for the given codremision.
		System.Data.DataRow row = p_datos.RegistroTabla("exec dbo.spRemisionUbicacionPaginado " + codempresa.ToString() + "," + codremision.ToString() + "," + registrospagina.ToString());

		pagina = int.Parse(row[0].ToString());
		fila = int.Parse(row[1].ToString());
	}
		public void Modificar()
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		var tipoDest = (tipodestinatario ?? "").Replace("'", "''");
		// Locates the row by the instance's own codremision and codempresa and sets them to the
		// same values, so this cannot move a record to another code or company. status is not
		// written, which keeps whatever ActualizarStatusSRI last stored.
		var stringSQL = "update remision set codremision=" + pcodremision.ToString() + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecini='" + pfecini.ToString("yyyyMMdd") + "',fecfin='" + pfecfin.ToString("yyyyMMdd") + "',tipo='" + ptipo.Replace("'", "''") + "',nroauto='" + pnroauto.Replace("'", "''") + "',nrocomp='" + pnrocomp.Replace("'", "''") + "',nrodecla='" + pnrodecla.Replace("'", "''") + "',codmotivo='" + (pcodmotivo ?? "").Replace("'", "''") + "',puntopart='" + ppuntopart.Replace("'", "''") + "',puntolleg='" + ppuntolleg.Replace("'", "''") + "',codtransportista='" + (pcodtransportista ?? "").Replace("'", "''") + "',placa='" + pplaca.Replace("'", "''") + "',observacion='" + pobservacion.Replace("'", "''") + "',codempresa= " + pcodempresa.ToString() + " ,iddestinatario='" + piddestinatario.Replace("'", "''") + "',nombredestinatario='" + pnombredestinatario.Replace("'", "''") + "',guiadoc='" + pguiadoc.Replace("'", "''") + "',nroautorizacion='" + pnroautorizacion.Replace("'", "''") + "',ruta='" + pruta.Replace("'", "''") + "',tipodestinatario='" + tipoDest + "' where codremision=" + pcodremision.ToString() + " and codempresa=" + pcodempresa.ToString();

		p_datos.ActualizarTabla(stringSQL);
	}
		public void Eliminar(long codremision, int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// Deletes by both codes; no row matching is not an error, the statement just affects
		// nothing.
		string stringSQL = "Delete remision where codremision=" + codremision.ToString() + " and codempresa=" + codempresa.ToString();
		p_datos.ActualizarTabla(stringSQL);
	}
		public string ExisteGuia(int codempresa, string nrocomp)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// Returns "0" when no row has that nrocomp in the company, otherwise the nrocomp itself,
		// so callers compare against "0" rather than testing for null.
		System.Data.DataRow row = p_datos.RegistroTabla("select nrocomp from Remision where codempresa = " + codempresa.ToString() + "  and nrocomp='" + (nrocomp ?? "").Replace("'", "''") + "'");
		if (row == null)
			return "0";
		return row[0].ToString();
	}
		public void CrearAjustePorGuia(int codremision, int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// RegistroTabla is used only to run the procedure; any row it returns is discarded.
		p_datos.RegistroTabla("exec dbo.spCrearAjustePorGuia " + codremision.ToString() + "," + codempresa.ToString());
	}
		public void ActualizarStatusSRI(string status, string clave, int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// Matches on nroautorizacion rather than codremision, so every remision of the company
		// carrying that clave gets the new status.
		var stringSQL = "update remision set [status]= '" + (status ?? "").Replace("'", "''") + "' where nroautorizacion='" + (clave ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
		p_datos.ActualizarTabla(stringSQL);
	}
		public void ActualizarGuia(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// retencion is stored in guiadoc and the row is found through codretencion compared with
		// codRemision; serie is not used in the statement. A null retencion or nroautorizacion
		// throws before any SQL runs.
		var stringSQL = "update Remision set guiadoc='" + retencion.ToString().Replace("'", "''") + "',nroautorizacion ='" + nroautorizacion.ToString().Replace("'", "''") + "' where codRemision=" + codretencion.ToString() + " and codempresa=" + codempresa.ToString();
		p_datos.ActualizarTabla(stringSQL);
	}
		public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa)
	{
		DBAccess.DBDatos p_datos = new DBAccess.DBDatos();
		// Same update as the clave overload, but the row is located by codremision, passed here as
		// codnotacredito.
		var stringSQL = "update Remision set [status]= '" + (status ?? "").Replace("'", "''") + "' where codremision=" + codnotacredito.ToString() + " and codempresa=" + codempresa.ToString();
		p_datos.ActualizarTabla(stringSQL);
	}
		public System.Data.DataTable InfoSerie_TipoFacturacion(int codguia, int codempresa)
	{
		var datos = new DBAccess.DBDatos();
		// The serie code is built from characters 1–3 and 5–7 of guiadoc, e.g. 001-002-000000123
		// gives 001002. fechaAutorizacion is looked up by nroautorizacion as d_claveAcceso and
		// falls back to an empty value when no status row exists.
		return datos.DatosTabla("select nroautorizacion,(select tipofacturacion from serie where codserie=SUBSTRING(remision.guiadoc,1,3)+SUBSTRING(remision.guiadoc,5,3) and codempresa=Remision.codempresa) as tipofacturacion,isnull((Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso =Remision.nroautorizacion and codempresa=" + codempresa.ToString() + "),'')  as fechaAutorizacion from Remision where codempresa=" + codempresa.ToString() + " and codremision=" + codguia.ToString() + " ");
	}
}
}
