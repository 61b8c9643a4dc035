/*
 * Reads the lines of the DetalleComprobanteFiscal table for one voucher. The class exposes
 * settable properties for key and amount values, and its one query method creates its own
 * DBAccess.DBDatos and returns the rows as a DataTable.
 */
namespace Entidades
{
	public class DetalleComprobanteFiscal
	{
		public DetalleComprobanteFiscal()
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



		/// <summary>
		/// Filters by all five voucher key columns and returns the lines in registro order.
		/// descripcioncuenta is the description from the first plancontable row with the same
		/// account and company, and is NULL when there is none. The line's own descripcion is
		/// returned beside it.
		/// </summary>
		public System.Data.DataTable ObtenerTodos(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
		{
			DBAccess.DBDatos datos = new DBAccess.DBDatos();
			System.Data.DataTable tabla;
			tabla = datos.DatosTabla("SELECT codcuenta,'descripcioncuenta'=(select top 1 p.descripcion from plancontable p where p.codcuenta=DetalleComprobanteFiscal.codcuenta and p.codempresa=DetalleComprobanteFiscal.codempresa), descripcion,debe,haber FROM DetalleComprobanteFiscal where numerocomprobante=" + numerocomprobante.ToString() + " and mes=" + mes.ToString() + " and año=" + año.ToString() + " and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString() + "order by registro");
			return tabla;
		}


	}
}
