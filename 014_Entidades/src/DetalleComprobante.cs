/*
 * Maps rows of the detallecomprobante table (the lines of one voucher, each with an account code
 * and debe and haber amounts) to and from an object, and offers queries over a voucher's lines.
 * Each method creates its own DBAccess.DBDatos and builds its SQL text by concatenation.
 * RegistroTabla is used to read a single row, DatosTabla to read a table, and ActualizarTabla to
 * run inserts, updates and deletes. A line is keyed by registro, numerocomprobante, mes, año,
 * ejercicio and codempresa: the key constructor loads one line into the fields, and Agregar or
 * Modificar write the current fields back. Several queries reach the header table comprobante,
 * either by origen and nroorigen or by codtipocomprobante.
 */
using System;
using System.Data.SqlClient;
namespace Entidades
{
	/// <summary>
	/// Each instance holds one line's column values in the p-prefixed fields behind the properties.
	/// Only the key constructor, Agregar and Modificar touch those fields; the query and delete
	/// methods work purely from their arguments.
	/// </summary>
	public class DetalleComprobante
	{
		/// <summary>
		/// Leaves strings null and numbers zero. Set descripcion before calling Agregar or
		/// Modificar, because both apply Replace to it directly, while null codcuenta, auxiliard
		/// and codcentrocostos fall back to empty strings.
		/// </summary>
		public DetalleComprobante()
		{
		}

		private string pcodcuenta;
		public string codcuenta
		{
			get
			{
				return pcodcuenta;
			}
			set
			{
				pcodcuenta = value;
			}
		}
		private string pdescripcion;
		public string descripcion
		{
			get
			{
				return pdescripcion;
			}
			set
			{
				pdescripcion = value;
			}
		}
		private double pdebe;
		public double debe
		{
			get
			{
				return pdebe;
			}
			set
			{
				pdebe = value;
			}
		}
		private double phaber;
		public double haber
		{
			get
			{
				return phaber;
			}
			set
			{
				phaber = value;
			}
		}
		private int pregistro;
		public int registro
		{
			get
			{
				return pregistro;
			}
			set
			{
				pregistro = value;
			}
		}
		private int pnumerocomprobante;
		public int numerocomprobante
		{
			get
			{
				return pnumerocomprobante;
			}
			set
			{
				pnumerocomprobante = value;
			}
		}
		private int pmes;
		public int mes
		{
			get
			{
				return pmes;
			}
			set
			{
				pmes = value;
			}
		}
		private int paño;
		public int año
		{
			get
			{
				return paño;
			}
			set
			{
				paño = value;
			}
		}
		private int pejercicio;
		public int ejercicio
		{
			get
			{
				return pejercicio;
			}
			set
			{
				pejercicio = value;
			}
		}
		private int pcodempresa;
		public int codempresa
		{
			get
			{
				return pcodempresa;
			}
			set
			{
				pcodempresa = value;
			}
		}


		private string pauxiliard;
		public string auxiliard
		{
			get
			{
				return pauxiliard;
			}
			set
			{
				pauxiliard = value;
			}
		}


		private string pcodcentrocostos;
		public string codcentrocostos
		{
			get
			{
				return pcodcentrocostos;
			}
			set
			{
				pcodcentrocostos = value;
			}
		}


		/// <summary>
		/// Loads the line whose six key columns match the arguments. On a match, the key fields
		/// take the argument values and the rest come from the row. debe and haber pass through
		/// their string form into Double.Parse, so a NULL amount (which DBNull turns into an empty
		/// string) throws FormatException. When nothing matches, every field is reset to zero or an
		/// empty string.
		/// </summary>
		public DetalleComprobante(int registro, int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataRow dr = datos.RegistroTabla("SELECT codcuenta, descripcion,debe,haber, registro,numerocomprobante,mes,año,ejercicio,codempresa,auxiliard,codcentrocostos FROM detallecomprobante where registro=" + registro.ToString() + " and numerocomprobante=" + numerocomprobante.ToString() + " and mes=" + mes.ToString() + " and año=" + año.ToString() + " and ejercicio='" + ejercicio.ToString() + "' and codempresa=" + codempresa.ToString());
			// A null result from RegistroTabla is the only case treated as no matching line.
			if (dr != null)
			{
				pregistro = registro;
				pnumerocomprobante = numerocomprobante;
				pmes = mes;
				paño = año;
				pejercicio = ejercicio;
				pcodempresa = codempresa;
				pcodcuenta = dr["codcuenta"].ToString();
				pdebe = Double.Parse(dr["debe"].ToString());
				phaber = Double.Parse(dr["haber"].ToString());
				pdescripcion = dr["descripcion"].ToString();
				pauxiliard = dr["auxiliard"].ToString();
				pcodcentrocostos = dr["codcentrocostos"].ToString();
			}
			else
			{
				pregistro = 0;
				pnumerocomprobante = 0;
				pmes = 0;
				paño = 0;
				pejercicio = 0;
				pcodempresa = 0;
				pcodcuenta = "";
				pdebe = 0;
				phaber = 0;
				pdescripcion = "";
				pauxiliard = "";
				pcodcentrocostos = "";
			}
		}

		/// <summary>
		/// Counts the lines of one voucher in the given period and company. count(*) is never NULL,
		/// so a voucher with no lines gives 0, which int.Parse reads back from the cantreg column.
		/// </summary>
		public int CantReg(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
		{

			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataRow filax;
			filax = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecomprobante where numerocomprobante=" + numerocomprobante.ToString() + " and mes=" + mes.ToString() + " and año=" + año.ToString() + " and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString());
			return int.Parse(filax["cantreg"].ToString());
		}

		/// <summary>
		/// Returns the voucher's lines in registro order. descripcioncuenta comes from the first
		/// plancontable row with the same account and company, and is NULL when the chart has no
		/// such account.
		/// </summary>
		public System.Data.DataTable ObtenerTodos(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			tabla = datos.DatosTabla("SELECT codcuenta,'descripcioncuenta'=(select top 1 p.descripcion from plancontable p where p.codcuenta=detallecomprobante.codcuenta and p.codempresa=detallecomprobante.codempresa),  descripcion,debe,haber,auxiliard,codcentrocostos  FROM detallecomprobante  where numerocomprobante=" + numerocomprobante.ToString() + " and mes=" + mes.ToString() + " and año=" + año.ToString() + " and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString() + "order by registro");
			return tabla;
		}

		/// <summary>
		/// Finds the lines of the voucher built from a source document. The subquery picks the
		/// first comprobante with the given origen, nroorigen equal to numero, and the company;
		/// ISNULL turns no match into voucher number 0. Columns are renamed Cuenta, Nombre and
		/// Auxiliar, and numerocomprobante is included in each row.
		/// </summary>
		public System.Data.DataTable ObtenerTodos(int numero,string origen, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			// Doubling single quotes keeps origen inside its SQL string literal (for example it's
			// becomes it''s), and a null origen is sent as an empty string.
			tabla = datos.DatosTabla("SELECT codcuenta as Cuenta,'Nombre'=(select top 1 p.descripcion from plancontable p where p.codcuenta=detallecomprobante.codcuenta and p.codempresa=detallecomprobante.codempresa) ,  Debe,Haber,auxiliard as Auxiliar,numerocomprobante  FROM detallecomprobante  where numerocomprobante=isnull((select top 1 numerocomprobante FROM comprobante where origen='" + (origen ?? "").Replace("'", "''") + "' and nroorigen=" + numero.ToString() + " and codempresa=" + codempresa.ToString() + "),0)  and codempresa=" + codempresa.ToString() + " order by registro");
			return tabla;
		}

		/// <summary>
		/// Selects every line of the voucher for the company without a period filter and without an
		/// ORDER BY. descripcioncuenta is the result of dbo.FNombrecuenta called with each line's
		/// account and the company.
		/// </summary>
		public System.Data.DataTable ObtenerTodosPaginado(int numerocomprobante, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			string xsql = "";
			xsql = " SELECT codcuenta,descripcion,debe,haber, dbo.FNombrecuenta(detallecomprobante.codcuenta," + codempresa.ToString() + ") as descripcioncuenta, auxiliard,codcentrocostos FROM detallecomprobante WHERE codempresa=" + codempresa.ToString() + " and numerocomprobante= " + numerocomprobante.ToString();
			tabla = datos.DatosTabla(xsql);
			return tabla;
		}


		/// <summary>
		/// Uses the same voucher and company filter as ObtenerTodosPaginado, but returns only four
		/// columns, renamed Cuenta, Descripcion, Debe and Haber.
		/// </summary>
		public System.Data.DataTable ObtenerTodosPaginadoLimpio(int numerocomprobante, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			tabla = datos.DatosTabla("SELECT codcuenta as Cuenta, dbo.FNombrecuenta(detallecomprobante.codcuenta," + codempresa.ToString() + ") as Descripcion,Debe,Haber FROM detallecomprobante WHERE codempresa=" + codempresa.ToString() + " and numerocomprobante= " + numerocomprobante.ToString());
			return tabla;
		}


		/// <summary>
		/// Passes origen, nroorigen and codempresa, in that order, to the stored procedure
		/// spDetalleComprobante; the returned columns are whatever the procedure yields.
		/// </summary>
		public System.Data.DataTable ObtenerDetalleContabilizacion(string origen,int nroorigen, int codempresa)
		{			
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			tabla = datos.DatosTabla(" exec spDetalleComprobante '" + (origen ?? "").Replace("'", "''") + "'," + nroorigen.ToString() + "," + codempresa.ToString());
			return tabla;
		}

		/// <summary>
		/// Finds the voucher by origen and nroorigen like the three-argument ObtenerTodos, but
		/// falls back to voucher number -4 when none matches. It also adds Centro: the matching
		/// CentroCostos description, or an empty string when there is none.
		/// </summary>
		public System.Data.DataTable ObtenerDetalleContabilizacionOLD(string origen, int nroorigen, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			// Lines with a non-zero debe come first, then rows sort by account, then by larger
			// debe and haber. For example, line A (account 2.1, haber 50) and line B (account 5.1,
			// debe 50) come out as B before A, even though B's account sorts later.
			tabla = datos.DatosTabla("SELECT codcuenta,descripcion,debe,haber,dbo.FNombrecuenta(detallecomprobante.codcuenta," + codempresa.ToString() + ") AS descripcioncuenta,auxiliard,ISNULL((SELECT TOP 1 descripcion FROM CentroCostos WHERE codempresa=DetalleComprobante.codempresa AND codcentrocostos=DetalleComprobante.codcentrocostos),'') AS Centro FROM detallecomprobante WHERE codempresa=" + codempresa.ToString() + " AND numerocomprobante=ISNULL((SELECT numerocomprobante FROM comprobante WHERE origen='" + (origen ?? "").Replace("'", "''") + "' AND nroorigen=" + nroorigen.ToString() + " AND codempresa=" + codempresa.ToString() + "),-4) ORDER BY CASE WHEN ISNULL(debe,0)<>0 THEN 0 ELSE 1 END,codcuenta ASC,debe DESC,haber DESC; ");
			return tabla;
		}


		/// <summary>
		/// Returns only lines with debe above zero, sorted by account; ObtenerHaber runs the same
		/// query for haber. A line whose amounts are zero or negative appears in neither result.
		/// </summary>
		public System.Data.DataTable ObtenerDebe(int numerocomprobante, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			string xsql = "";
			xsql = " SELECT codcuenta,descripcion,debe,haber, dbo.FNombrecuenta(detallecomprobante.codcuenta," + codempresa.ToString() + ") as descripcioncuenta, auxiliard,codcentrocostos FROM detallecomprobante WHERE codempresa=" + codempresa.ToString() + " and numerocomprobante= " + numerocomprobante.ToString() + " and debe>0 order by codcuenta ";
			tabla = datos.DatosTabla(xsql);
			return tabla;
		}
		public System.Data.DataTable ObtenerHaber(int numerocomprobante, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			string xsql = "";
			xsql = " SELECT codcuenta,descripcion,debe,haber, dbo.FNombrecuenta(detallecomprobante.codcuenta," + codempresa.ToString() + ") as descripcioncuenta, auxiliard,codcentrocostos FROM detallecomprobante WHERE codempresa=" + codempresa.ToString() + " and numerocomprobante= " + numerocomprobante.ToString() + " and haber>0 order by codcuenta ";
			tabla = datos.DatosTabla(xsql);
			return tabla;
		}
		/// <summary>
		/// Returns true when at least one row carries all six key values. Counting answers the
		/// question without loading the line.
		/// </summary>
		public bool ExisteReg(int registro, int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
		{

			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataRow filax;
			filax = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecomprobante where registro=" + registro.ToString() + " and numerocomprobante=" + numerocomprobante.ToString() + " and mes=" + mes.ToString() + " and año=" + año.ToString() + " and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString());
			if (int.Parse(filax["cantreg"].ToString()) > 0)
				return true;
			else
			    return false;
		}

		/// <summary>
		/// Inserts the current field values as a new line. Each amount is written with ToString and
		/// every comma replaced by a dot, so a decimal-comma culture still yields a SQL numeric
		/// literal (1234,5 becomes 1234.5). Text values have single quotes doubled.
		/// </summary>
		public void Agregar()
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			string xsql = "insert into detallecomprobante(codcuenta, descripcion,debe,haber, registro,numerocomprobante,mes,año,ejercicio,codempresa, auxiliard,codcentrocostos) values ('" + (pcodcuenta ?? "").Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pdebe.ToString().Replace(",", ".") + "," + phaber.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pnumerocomprobante.ToString() + "," + pmes.ToString() + "," + paño.ToString() + "," + pejercicio.ToString() + "," + pcodempresa.ToString() + ",'" + (pauxiliard == null ? "" : pauxiliard).Replace("'", "''") + "','" + (pcodcentrocostos == null ? "" : pcodcentrocostos).Replace("'", "''") + "')";
			datos.ActualizarTabla(xsql);
		}
		/// <summary>
		/// Rewrites every column of the line matched by the current key fields. Because the WHERE
		/// uses the same six fields the SET writes, key columns keep their values; changing a key
		/// property before calling this targets a different line, or none.
		/// </summary>
		public void Modificar()
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			string xsql = "update detallecomprobante set codcuenta='" + (pcodcuenta ?? "").Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "',debe=" + pdebe.ToString().Replace(",", ".") + ",haber=" + phaber.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",numerocomprobante=" + pnumerocomprobante.ToString() + ",mes=" + pmes.ToString() + ",año=" + paño.ToString() + ",ejercicio=" + pejercicio.ToString() + ",codempresa=" + pcodempresa.ToString() + ",auxiliard='" + (pauxiliard == null ? "" : pauxiliard).Replace("'", "''") + "',codcentrocostos='" + (pcodcentrocostos == null ? "" : pcodcentrocostos).Replace("'", "''") + "' where registro=" + pregistro.ToString() + " and numerocomprobante=" + pnumerocomprobante.ToString() + " and mes=" + pmes.ToString() + " and año=" + paño.ToString() + " and ejercicio=" + pejercicio.ToString() + " and codempresa=" + pcodempresa.ToString();
			datos.ActualizarTabla(xsql);
		}
		/// <summary>
		/// Removes all lines carrying this voucher number for the company in a single statement.
		/// </summary>
		public void Eliminar(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			string xsql = "Delete  detallecomprobante where numerocomprobante=" + numerocomprobante.ToString() + " and codempresa=" + codempresa.ToString();
			datos.ActualizarTabla(xsql);
		}

		/// <summary>
		/// Deletes, within one period and company, the lines of every voucher whose comprobante
		/// header has codtipocomprobante equal to codtipo. The subquery ties each line to its
		/// header by number, month, year, exercise and company, so vouchers of other types in the
		/// same period stay.
		/// </summary>
		public void EliminarTipo(string codtipo,int mes, int año, int ejercicio, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string xsql = "Delete  detallecomprobante where  detallecomprobante.mes=" + mes.ToString() + " and detallecomprobante.año=" + año.ToString() + " and detallecomprobante.ejercicio=" + ejercicio.ToString() + " and detallecomprobante.codempresa=" + codempresa.ToString()
                        +" and detallecomprobante.numerocomprobante in ( select c.numerocomprobante from comprobante c where c.codtipocomprobante='" + (codtipo ?? "").Replace("'", "''") +"' and c.numerocomprobante=detallecomprobante.numerocomprobante" 
                        +" and c.mes=detallecomprobante.mes and c.año=detallecomprobante.año and c.ejercicio=detallecomprobante.ejercicio and c.codempresa=detallecomprobante.codempresa)";
			datos.ActualizarTabla(xsql);
		}

	}
}
