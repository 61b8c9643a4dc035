/*
 * Maps one service reception ticket of the MantenimientoRecepcion table and reads or writes that
 * table by building SQL text that DBDatos runs. Rows are keyed by codempresa plus codficha.
 * Agregar numbers a new ticket itself. Each later step of the ticket (diagnosis, invoice,
 * notification, pickup, no-solution flag) is its own update, keyed by arguments rather than by the
 * properties. Text goes through Escapar before it is quoted, and doubles have any comma turned
 * into a period.
 */
using System.Linq;
using System.Data;
using DBAccess;
namespace Entidades
{
    /// <summary>
    /// Each property wraps the private field of the same name with a p prefix, and the SQL methods
    /// read those fields directly.
    /// </summary>
    public class MantenimientoRecepcion
    {
		private int pcodempresa;
		public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

		private int pcodficha;
		public int codficha { get { return pcodficha; } set { pcodficha = value; } }

		private string pcodcliente;
		public string codcliente { get { return pcodcliente; } set { pcodcliente = value; } }

		private string pcliente;
		public string cliente { get { return pcliente; } set { pcliente = value; } }

		private string particulo;
		public string articulo { get { return particulo; } set { particulo = value; } }

		private string pimei;
		public string imei { get { return pimei; } set { pimei = value; } }

		private string pdescripcion;
		public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
		
		private string precibe;
		public string recibe { get { return precibe; } set { precibe = value; } }
		
		private string ptecnico;
		public string tecnico { get { return ptecnico; } set { ptecnico = value; } }

		private string ptipo;
		public string tipo { get { return ptipo; } set { ptipo = value; } }

		private string pmarca;
		public string marca { get { return pmarca; } set { pmarca = value; } }

		private string pdiagnostico1;
		public string diagnostico1 { get { return pdiagnostico1; } set { pdiagnostico1 = value; } }

		private string pdiagnostico2;
		public string diagnostico2 { get { return pdiagnostico2; } set { pdiagnostico2 = value; } }

		private string pentrega;
		public string entrega { get { return pentrega; } set { pentrega = value; } }

		/// <summary>
		/// None of the four date fields is written from here: the SQL stamps fechaR, fechaD, fechaN
		/// and fechaRetiro with getdate() in Agregar, UpdateFactura or ModificarDiagnostico1,
		/// RegistraNotifica and RegistraRetiro.
		/// </summary>
		private System.DateTime pfechaR;
		public System.DateTime fechaR { get { return pfechaR; } set { pfechaR = value; } }

		private System.DateTime pfechaD;
		public System.DateTime fechaD { get { return pfechaD; } set { pfechaD = value; } }

		private System.DateTime pfechaN;
		public System.DateTime fechaN { get { return pfechaN; } set { pfechaN = value; } }

		private System.DateTime pfechaRetiro;
		public System.DateTime fechaRetiro { get { return pfechaRetiro; } set { pfechaRetiro = value; } }

		private int pretiro;
		public int retiro { get { return pretiro; } set { pretiro = value; } }

		private int psatisfaccion;
		public int satisfaccion { get { return psatisfaccion; } set { psatisfaccion = value; } }

		private int preincidente;
		public int reincidente { get { return preincidente; } set { preincidente = value; } }

		private double pvalorReparacion;
		public double valorReparacion { get { return pvalorReparacion; } set { pvalorReparacion = value; } }

		public MantenimientoRecepcion()
		{
		}

		/// <summary>
		/// Turns null into an empty string and doubles every single quote, so a'b becomes a''b;
		/// callers add the surrounding quotes themselves.
		/// </summary>
		private static string Escapar(string valor)
		{
			return (valor ?? "").Replace("'", "''");
		}

		/// <summary>
		/// The new number is counted within the company: max(codficha)+1 is NULL when the company
		/// has no tickets, and isnull turns that into 1, so an existing maximum of 41 gives 42 and
		/// none gives 1. pcodficha is neither used nor updated with the chosen number. adelanto is
		/// the only value taken as an argument.
		/// </summary>
		public void Agregar(double adelanto)
		{
			string comandoSQL;
		
			// double.ToString() follows the current culture, so 12,5 becomes 12.5 after Replace;
			// left as a comma it would split the value list.
			comandoSQL = "insert into MantenimientoRecepcion(codficha,codcliente,cliente,descripcion,articulo,imei,tecnico,tipo,marca,Recibe,reincidente,fechaR,codempresa,valorReparacion,adelanto) values (isnull((select max(codficha)+1 from MantenimientoRecepcion where codempresa="+pcodempresa.ToString()+"),1),'"+Escapar(pcodcliente)+ "','"+Escapar(pcliente)+ "','"+Escapar(pdescripcion)+ "','"+Escapar(particulo)+ "','"+Escapar(pimei)+ "','"+Escapar(ptecnico)+ "','"+Escapar(ptipo)+ "','"+Escapar(pmarca)+ "','"+Escapar(precibe)+ "'," + preincidente.ToString() + ",getdate()," +pcodempresa.ToString()+ ", "+pvalorReparacion.ToString().Replace(",",".")+ ", "+adelanto.ToString().Replace(",",".")+ ")";
			DBDatos dBDatos = new DBDatos();
			dBDatos.ActualizarTabla(comandoSQL);
		}


        /// <summary>
        /// Needs pcodempresa and pcodficha set to find the row. recibe, adelanto, the diagnoses,
        /// delivery data and dates are left as they are, and reincidente is written as a quoted
        /// literal.
        /// </summary>
        public void Modificar()
        {
            string comandoSQL;

            comandoSQL = "update MantenimientoRecepcion SET codcliente='" + Escapar(pcodcliente) + "',cliente='" + Escapar(pcliente) + "',descripcion='" + Escapar(pdescripcion) + "',articulo='" + Escapar(particulo) + "',imei='" + Escapar(pimei) + "',tecnico='" + Escapar(ptecnico) + "',tipo='" + Escapar(ptipo) + "',marca='" + Escapar(pmarca) + "',reincidente='" + preincidente.ToString() + "',valorReparacion=" + pvalorReparacion.ToString().Replace(",", ".") + " where codempresa=" + pcodempresa.ToString() + " and codficha="+ pcodficha.ToString();

			DBDatos dBDatos = new DBDatos();
			dBDatos.ActualizarTabla(comandoSQL);
        }

        /// <summary>
        /// Returns the matching rows as a DataTable, including notificacion, sinSolucion and
        /// adelanto, which have no property; this object's fields are neither read nor filled.
        /// </summary>
        public DataTable Top1(int codficha, int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();

            string raizSQL = "select codempresa,codficha,codcliente,cliente,articulo,imei,descripcion,recibe,tecnico,tipo,marca,diagnostico1,diagnostico2,entrega,fechaR,fechaD,fechaN,fechaRetiro,retiro,satisfaccion,notificacion,sinSolucion,valorReparacion,adelanto from MantenimientoRecepcion where codempresa=" + codempresa.ToString() + " and codficha=" + codficha.ToString();

            return dBDatos.DatosTabla(raizSQL);
        }
        

        /// <summary>
        /// Newest ticket first, with display headings. Cliente is the free-text cliente when
        /// codcliente is empty, otherwise the name from the cliente table, or '' when no client
        /// matches. Tecnico comes from Auxiliar rows with tipo1 'TECN' and Marca from marca, both
        /// falling back to ''. Facturado is SI whenever factura is non-zero.
        /// </summary>
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            return dBDatos.DatosTabla(" Select codficha as Ficha,Articulo as 'Artículo', case when codcliente='' then cliente else isnull((select nombre from cliente where codempresa=MantenimientoRecepcion.codempresa and cliente.codcliente=MantenimientoRecepcion.codcliente),'') end as Cliente, imei as 'IMEI / Nro Serie / Chasis',Descripcion, isnull((select nombre from Auxiliar where codempresa=MantenimientoRecepcion.codempresa and tipo1='TECN' and codigo=tecnico),'') as Tecnico, isnull((select nombre from marca where codempresa=MantenimientoRecepcion.codempresa and codmarca=marca),'') as Marca, fechaR as 'Fecha Recepción', case when factura=0 then '' else 'SI' end as 'Facturado' ,Factura from MantenimientoRecepcion where codempresa=" + codempresa.ToString() + " order by codficha desc ");
        }

        /// <summary>
        /// criterio is appended unchanged after the client filter, so it must be empty or a whole
        /// extra condition such as ' and retiro=0'. Under SQL Server's default + rules, a NULL
        /// articulo, imei or descripcion makes the combined descripcion NULL.
        /// </summary>
        public DataTable BucarRecepciones(string criterio,string codcliente,int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();

            return dBDatos.DatosTabla(" SELECT codficha,fechaR,articulo + ' ' + imei + ' Falla: ' + descripcion as descripcion,valorReparacion, case when factura=0 then '' else 'SI' end as 'Facturado'  FROM MantenimientoRecepcion where codempresa=" + codempresa.ToString() + " and codcliente='"+Escapar(codcliente)+"' " + criterio + " order by fechaR desc");
        }

        /// <summary>
        /// Here criterio directly follows the company number with no space, so a non-empty value
        /// must begin with one, for example ' and factura=0'.
        /// </summary>
        public DataTable BucarRecepciones(string criterio, int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();

            return dBDatos.DatosTabla(" SELECT codficha,fechaR,articulo + ' ' + imei + ' Falla: ' + descripcion as descripcion,valorReparacion, case when factura=0 then '' else 'SI' end as 'Facturado'   FROM MantenimientoRecepcion where codempresa=" + codempresa.ToString() + criterio + " order by fechaR desc");
        }

        /// <summary>
        /// Once factura is non-zero, the listings show the ticket as Facturado SI; fechaD is
        /// stamped with the server time.
        /// </summary>
        public void UpdateFactura(int codficha, int codfactura,int codempresa)

        {
            string comandoSQL;
            comandoSQL = "update MantenimientoRecepcion set factura=" + codfactura.ToString() + ",fechaD=getdate() where codficha=" + codficha.ToString() + " and codempresa=" + codempresa.ToString();
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);

        }
        /// <summary>
        /// ModificarDiagnostico1 also resets fechaD, so fechaD holds the time of whichever of this
        /// method and UpdateFactura ran last.
        /// </summary>
        public void ModificarDiagnostico1(int codficha, string diagnostico1, int codempresa)

        {
            string comandoSQL;
            comandoSQL = "update MantenimientoRecepcion set diagnostico1='" + Escapar(diagnostico1) + "',fechaD=getdate() where codficha=" + codficha.ToString() + " and codempresa=" + codempresa.ToString();
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);

        }

        /// <summary>
        /// Unlike ModificarDiagnostico1, this leaves fechaD unchanged.
        /// </summary>
        public void ModificarDiagnostico2(int codficha, string diagnostico2, int codempresa)
        {
            string comandoSQL;
            comandoSQL = "update MantenimientoRecepcion set diagnostico2='" + Escapar(diagnostico2) + "' where codficha=" + codficha.ToString() + " and codempresa=" + codempresa.ToString();
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);
        }

        /// <summary>
        /// Sets retiro to 1 and stamps fechaRetiro; calling it again overwrites entrega,
        /// satisfaccion and the date.
        /// </summary>
        public void RegistraRetiro(int codficha, string entrega, int satisfaccion,int codempresa)
        {
            string comandoSQL;
            comandoSQL = "update MantenimientoRecepcion set entrega='" + Escapar(entrega) + "', fechaRetiro=getdate(),satisfaccion="+ satisfaccion.ToString()+" ,retiro=1  where codficha=" + codficha.ToString() + " and codempresa=" + codempresa.ToString();
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);
        }

        /// <summary>
        /// fechaN is re-stamped on every call.
        /// </summary>
        public void RegistraNotifica(int codficha,int notificacion, int codempresa)

        {
            string comandoSQL;
            comandoSQL = "update MantenimientoRecepcion set notificacion=" + notificacion.ToString()+",fechaN=getdate()  where codficha=" + codficha.ToString() + " and codempresa=" + codempresa.ToString();
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);

        }
        public void RegistraSinSolucion(int codficha, int sinSolucion, int codempresa)

        {
            string comandoSQL;
            comandoSQL = "update MantenimientoRecepcion set sinSolucion=" + sinSolucion.ToString() + " where codficha=" + codficha.ToString() + " and codempresa=" + codempresa.ToString();
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);

        }






    }
}
