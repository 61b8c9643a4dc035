/*
 * Maps records of the transportistaplaca table, keyed by codPlaca and codempresa, each holding a
 * name and identification plus client and supplier codes. The (string, int) constructor loads one
 * record, and Agregar and Modificar write the fields back. The remaining methods count, list, look
 * up and delete records for a company. Text values reach the SQL through Escapar, which doubles
 * single quotes.
 */
using System;
using System.Linq;

using DBAccess;
using System.Data;

namespace Entidades
{
    public class TransportistaPlaca
    {

        private string pcodPlaca;
        private string pnombre;
        private string pidentificacion;
        private int pcodempresa;
        private string pcodproveedor;
        private string pcodcliente;


        public string codPlaca
        {
            get { return pcodPlaca; }
            set { pcodPlaca = value; }
        }

        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }

        public string identificacion
        {
            get { return pidentificacion; }
            set { pidentificacion = value; }
        }

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }

        public string codcliente
        {
            get { return pcodcliente; }
            set { pcodcliente = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public TransportistaPlaca()
        {

        }

        /// <summary>
        /// The key and company in the loaded object come from the arguments, not the row. When no
        /// record matches, every text field is empty and codempresa is 0.
        /// </summary>
        public TransportistaPlaca(string codPlaca, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            DataRow myrow = mydatos.RegistroTabla("SELECT codPlaca,nombre,identificacion,codproveedor,codcliente FROM transportistaplaca where codPlaca='" + Escapar(codPlaca) + "' and codempresa=" + codempresa);
            if (myrow != null)
            {
                this.pcodPlaca = codPlaca;
                this.pnombre = myrow["nombre"].ToString();
                this.pidentificacion = myrow["identificacion"].ToString();
                this.pcodcliente = myrow["codcliente"].ToString();
                this.pcodproveedor = myrow["codproveedor"].ToString();
                this.pcodempresa = codempresa;
            }
            else
            {

                this.pcodPlaca = "";
                this.pnombre = "";
                this.pidentificacion = "";
                this.pcodcliente = "";
                this.pcodproveedor = "";
                this.pcodempresa = 0;
            }
        }

        /// <summary>
        /// Doubles single quotes for a T-SQL literal and maps null to an empty string, so a'b
        /// becomes a''b.
        /// </summary>
        private static string Escapar(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        public int CantReg(int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            return int.Parse(mydatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM transportistaplaca where codempresa=" + codempresa)["cantreg"].ToString());
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // Client and supplier names are looked up per row within the same company. isnull
            // turns a missing match into an empty string.
            return mydatos.DatosTabla("SELECT codPlaca,nombre,identificacion," +
                " 'Cliente'=isnull((select top 1 nombre from cliente where codempresa=" + codempresa + " and cliente.codcliente=TransportistaPlaca.codcliente),'') ," +
                " 'Proveedor'=isnull((select top 1 nombre from Proveedor where codempresa=" + codempresa + " and Proveedor.codproveedor=TransportistaPlaca.codproveedor),'') , " +
                " codcliente,codproveedor FROM transportistaplaca where " +
                " codempresa=" + codempresa + " order by codPlaca");
        }
        
        public DataTable Cbo(int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // Rows come back in no set order, with the columns renamed Codigo and Nombre.
            return mydatos.DatosTabla("SELECT codPlaca as Codigo,Nombre FROM transportistaplaca where " +
                " codempresa=" + codempresa + " ");
        }

        public DataTable CboCliente(string codcliente, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // Lists only the plates whose codcliente equals the given code, with that client's
            // name as Propietario.
            return mydatos.DatosTabla("SELECT codPlaca as Codigo,Nombre, " +
                "'Propietario'=isnull((select top 1 nombre from cliente where codempresa=" + codempresa + " and cliente.codcliente=TransportistaPlaca.codcliente),'') " +
                " FROM transportistaplaca where codcliente='" + Escapar(codcliente) + "' and " +
                " codempresa=" + codempresa + " order by codPlaca");
        }

        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // SqlQuery is inserted directly before codempresa, so it must be empty or a condition
            // ending in a connector such as "and ". descripciontransportista joins the name and
            // the code, so name X with code 7 gives "X - 7".
            return mydatos.DatosTabla("SELECT codPlaca,nombre,identificacion, nombre + ' - ' +codPlaca as descripciontransportista " +
                " FROM transportistaplaca where " + SqlQuery + " codempresa=" + codempresa + " order by codPlaca");
        }

        public bool ExisteReg(string codPlaca, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            if (int.Parse(mydatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM transportistaplaca where codPlaca='" + Escapar(codPlaca) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }
        public string ObtenerCodPorPlaca(string placa, string codPlacaExcluir, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // Finds another record of the company whose nombre equals placa, skipping the record
            // codPlacaExcluir. It returns that record's code, or an empty string when there is
            // none. Both strings must be non-null, since Replace is called on them directly.
            DataRow myrow = mydatos.RegistroTabla("SELECT TOP 1 codPlaca FROM transportistaplaca where nombre='" + placa.Replace("'", "''") + "' and codempresa=" + codempresa + " and codPlaca<>'" + codPlacaExcluir.Replace("'", "''") + "'");
            if (myrow == null)
                return "";
            return myrow[0].ToString();
        }

        public void Agregar()
        {
            DBDatos mydatos = new DBDatos();
            string strsql = "insert into transportistaplaca(codPlaca,nombre,identificacion,codproveedor,codcliente,codempresa) " +
                " values('" + Escapar(pcodPlaca) + "','" + Escapar(pnombre) + "','" + Escapar(pidentificacion) + "','" + Escapar(pcodproveedor) + "','" + Escapar(pcodcliente) + "'," + pcodempresa + ")";
            mydatos.ActualizarTabla(strsql);
        }

        public void Modificar()
        {
            DBDatos mydatos = new DBDatos();
            // The WHERE clause matches the same pcodPlaca and pcodempresa written in SET, so the
            // record is updated in place and its key stays unchanged.
            string strsql = "update transportistaplaca set codPlaca='" + Escapar(pcodPlaca) + "', nombre='" + Escapar(pnombre) + "',identificacion='" + Escapar(pidentificacion) + "' " +
                " ,codcliente='" + Escapar(pcodcliente) + "' " +
                " ,codproveedor='" + Escapar(pcodproveedor) + "', " +
                " codempresa=" + pcodempresa + " where codPlaca='" + Escapar(pcodPlaca) + "' and codempresa=" + pcodempresa;
            mydatos.ActualizarTabla(strsql);
        }
        public void Eliminar(string codPlaca, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            string strsql = "Delete transportistaplaca where codPlaca='" + Escapar(codPlaca) + "' and codempresa=" + codempresa;
            mydatos.ActualizarTabla(strsql);
        }

        public string ObtenerUltnum(int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // Only the first row of the descending order is read. That gives the highest codplaca
            // by the column's sort order, or "0" when the company has none.
            DataRow myrow = mydatos.RegistroTabla("select codplaca from transportistaplaca where codempresa= " + codempresa
                + " order by codplaca desc");
            if (myrow == null)
                return "0";
            else
                return myrow[0].ToString();
        }

    }
}
