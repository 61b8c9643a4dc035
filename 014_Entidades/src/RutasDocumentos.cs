/*
 * Keeps one row per company in the RutasDocumentos table, holding eight text columns. The keyed
 * constructor loads that row or clears every field. Agregar and Modificar write the current field
 * values, with each text passed through S. Guardar chooses between them by checking whether a row
 * already exists for pcodempresa.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;
namespace Entidades
{
	public class RutasDocumentos
	{
		/// Campos
		private int pcodempresa;
		private string pfactCompra;
		private string pfactEmitida;
		private string pRetEmitidas;
		private string pRetRecibidas;
		private string pNCEmitidas;
		private string pNCRecibidas;
		private string pLQEmitidas;
		private string pLQRecibidas;

		/// Propiedades
		public int codempresa
		{
			set{pcodempresa = value;}
			get{return pcodempresa;}
		}
		public string factCompra
		{
			set{pfactCompra = value;}
			get{return pfactCompra;}
		}
		public string factEmitida
		{
			set{pfactEmitida = value;}
			get{return pfactEmitida;}
		}
		public string RetEmitidas
		{
			set{pRetEmitidas = value;}
			get{return pRetEmitidas;}
		}
		public string RetRecibidas
		{
			set{pRetRecibidas = value;}
			get{return pRetRecibidas;}
		}
		public string NCEmitidas
		{
			set{pNCEmitidas = value;}
			get{return pNCEmitidas;}
		}
		public string NCRecibidas
		{
			set{pNCRecibidas = value;}
			get{return pNCRecibidas;}
		}
		public string LQEmitidas
		{
			set{pLQEmitidas = value;}
			get{return pLQEmitidas;}
		}
		public string LQRecibidas
		{
			set{pLQRecibidas = value;}
			get{return pLQRecibidas;}
		}

		/// Constructor
		public RutasDocumentos()
		{
			// Every text field starts as "", so a new object can be written without further
			// assignment.
			pcodempresa = 0;
			pfactCompra = "";
			pfactEmitida = "";
			pRetEmitidas = "";
			pRetRecibidas = "";
			pNCEmitidas = "";
			pNCRecibidas = "";
			pLQEmitidas = "";
			pLQRecibidas = "";
		}

		/// Constructor que carga por defecto los campos según el registro



		public RutasDocumentos(int codempresa)
		{
			// On a miss, pcodempresa becomes 0 rather than the requested code. Guardar on such an
			// object targets company 0 unless codempresa is set first.
			DBDatos dbDatos = new DBDatos();
			string SqlQuery = "SELECT codempresa,factCompra,factEmitida,RetEmitidas,RetRecibidas,NCEmitidas,NCRecibidas,LQEmitidas,LQRecibidas FROM RutasDocumentos WHERE codempresa = " + codempresa.ToString() ;
			DataRow dr = dbDatos.RegistroTabla(SqlQuery);
			if(dr != null) 
			{
				// Converts the column value directly, without going through its string form as the
				// other entity constructors do.
				pcodempresa = System.Convert.ToInt32(dr["codempresa"]);
				pfactCompra = dr["factCompra"].ToString();
				pfactEmitida = dr["factEmitida"].ToString();
				pRetEmitidas = dr["RetEmitidas"].ToString();
				pRetRecibidas = dr["RetRecibidas"].ToString();
				pNCEmitidas = dr["NCEmitidas"].ToString();
				pNCRecibidas = dr["NCRecibidas"].ToString();
				pLQEmitidas = dr["LQEmitidas"].ToString();
				pLQRecibidas = dr["LQRecibidas"].ToString();
			}
			else
			{
					pcodempresa = 0;
					pfactCompra = "";
					pfactEmitida = "";
					pRetEmitidas = "";
					pRetRecibidas = "";
					pNCEmitidas = "";
					pNCRecibidas = "";
					pLQEmitidas = "";
					pLQRecibidas = "";
			}
		}

		/// <summary>
		/// Turns null into "" and doubles single quotes; every text field in Agregar and Modificar
		/// goes through it.
		/// </summary>
		private string S(string v) { return (v ?? "").Replace("'", "''"); }

		/// Contador de registros
		public int CantReg(int codempresa)
		{
			DBDatos dbDatos = new DBDatos();
			string SqlQuery = "SELECT ISNULL(COUNT(*),0) AS cantreg FROM RutasDocumentos WHERE codempresa=" + codempresa;
			// COUNT(*) always yields one row, so the result is indexed without a null check.
			return int.Parse(dbDatos.RegistroTabla(SqlQuery)["cantreg"].ToString());
		}
		public bool ExisteReg(int codempresa)
		{
			DBDatos dbDatos = new DBDatos();
			string SqlQuery = "SELECT ISNULL(COUNT(*),0) AS cantreg FROM RutasDocumentos WHERE codempresa=" + codempresa;
			// True when at least one row exists for the company.
			return int.Parse(dbDatos.RegistroTabla(SqlQuery)["cantreg"].ToString()) > 0;
		}
		public DataTable ObtenerTodos(int codempresa)
		{
			DBDatos dbDatos = new DBDatos();
			string SqlQuery = "SELECT codempresa,factCompra,factEmitida,RetEmitidas,RetRecibidas,NCEmitidas,NCRecibidas,LQEmitidas,LQRecibidas FROM RutasDocumentos WHERE codempresa=" + codempresa.ToString() + " ORDER BY codempresa";
			return dbDatos.DatosTabla(SqlQuery);
		}

		/// Insert, update y delete.

		
		public void Agregar()
		{
			DBDatos dbDatos = new DBDatos();
			// The company is written as an unquoted number and the eight texts as quoted literals.
			string SqlQuery = "INSERT INTO RutasDocumentos(codempresa,factCompra,factEmitida,RetEmitidas,RetRecibidas,NCEmitidas,NCRecibidas,LQEmitidas,LQRecibidas) VALUES ("
				+ pcodempresa.ToString() + ",'" + S(pfactCompra) + "','" + S(pfactEmitida) + "','" + S(pRetEmitidas) + "','" + S(pRetRecibidas) + "','" + S(pNCEmitidas) + "','" + S(pNCRecibidas) + "','" + S(pLQEmitidas) + "','" + S(pLQRecibidas) + "')";
			dbDatos.ActualizarTabla(SqlQuery);
		}

		
		public void Modificar()
		{
			DBDatos dbDatos = new DBDatos();
			// Rewrites all eight texts; codempresa only selects the row and is never changed.
			string SqlQuery = "UPDATE RutasDocumentos SET factCompra='" + S(pfactCompra) + "',factEmitida='" + S(pfactEmitida) + "',RetEmitidas='" + S(pRetEmitidas) + "',RetRecibidas='" + S(pRetRecibidas) + "',NCEmitidas='" + S(pNCEmitidas) + "',NCRecibidas='" + S(pNCRecibidas) + "',LQEmitidas='" + S(pLQEmitidas) + "',LQRecibidas='" + S(pLQRecibidas) + "' WHERE codempresa=" + pcodempresa ;
			dbDatos.ActualizarTabla(SqlQuery);
		}

		/// UPSERT y DELETE
		public void Guardar()
		{
			// Runs the count query and then one write, updating when a row exists for pcodempresa
			// and inserting otherwise.
			if(ExisteReg(pcodempresa)) Modificar(); else Agregar();
		}

		public void Eliminar(int codempresa)
		{
			DBDatos dbDatos = new DBDatos();
			// Unlike Mesas and Salon, Eliminar deletes by the argument, not the instance company.
			string SqlQuery = "DELETE FROM RutasDocumentos WHERE codempresa=" + codempresa ;
			dbDatos.ActualizarTabla(SqlQuery);
		}
	}
}
