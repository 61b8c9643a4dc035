/*
 * Maps beneficiario rows of one company to an object and back. The lookup constructor fills the
 * private fields from a single row, Agregar and Modificar write those same fields back as
 * concatenated SQL text, and the other methods run counts, lists and deletes keyed on code and
 * company. Every method opens its own DBAccess.DBDatos, so no connection or transaction is shared
 * between two calls. Most quoted strings go through Esc, while the integer company code is
 * appended as it is.
 */
using System;
using System.Linq;
using System.Data;
namespace Entidades
{
    public class Beneficiario
    {
        private string pcodbeneficiario;
        public string codbeneficiario
        {
            get { return pcodbeneficiario; }
            set { pcodbeneficiario = value; }
        }
        private string pnombre;
        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }

        private string pdireccion;
        public string direccion
        {
            get { return pdireccion; }
            set { pdireccion = value; }
        }
        private string ptlf;
        public string tlf
        {
            get { return ptlf; }
            set { ptlf = value; }
        }
        private string pruc;
        public string ruc
        {
            get { return pruc; }
            set { pruc = value; }
        }
        private string paux;
        public string aux
        {
            get { return paux; }
            set { paux = value; }
        }
        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null turns into an empty string rather than NULL.
        /// </summary>
        private static string Esc(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

  
        public Beneficiario()
        {

        }
       
        /// <summary>
        /// Looks up one row by code and company. When no row comes back, every string field is set
        /// to "" and codempresa to 0, so an empty codbeneficiario marks "not found". The code is
        /// kept from the argument, not read from the row. int.Parse throws if the stored codempresa
        /// is null, because DBNull prints as "".
        /// </summary>
        public Beneficiario( string codbeneficiario, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            DataRow dr = aux.RegistroTabla("SELECT codbeneficiario,nombre,direccion,tlf,ruc,aux,codempresa FROM beneficiario where codbeneficiario='" + Esc(codbeneficiario) + "' and codempresa=" + codempresa);
            if (dr != null)
            {
              
                this.pcodbeneficiario = codbeneficiario;
                this.pnombre = dr["nombre"].ToString();
                this.pdireccion = dr["direccion"].ToString();
                this.ptlf = dr["tlf"].ToString();
                this.pruc = dr["ruc"].ToString();
                this.paux = dr["aux"].ToString();
                this.pcodempresa = int.Parse(dr["codempresa"].ToString());

            }
            else
            {
              
                this.pcodbeneficiario = "";
                this.pnombre = "";
                this.pdireccion = "";
                this.ptlf = "";
                this.pruc = "";
                this.paux = "";
                this.pcodempresa = 0;
            }
        }

        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // The single returned row always carries the cantreg column, which is parsed straight
            // to int; isnull turns a missing count into 0.
            return int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg FROM Beneficiario where codempresa=" + codempresa)["cantreg"].ToString());

        }


        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // descripcionbeneficiario joins name and code for display, e.g. nombre "Norte" and
            // code "001" give "Norte - 001"; rows are ordered by code as text.
            return aux.DatosTabla("SELECT codbeneficiario,nombre,direccion,tlf,ruc,aux,nombre + ' - ' +codbeneficiario as descripcionbeneficiario FROM beneficiario where  codempresa=" + codempresa + " order by codbeneficiario");


        }

        /// <summary>
        /// SqlQuery is pasted verbatim between WHERE and codempresa=, so it must be empty or a
        /// condition that ends in a connector, e.g. "nombre like '%a%' and "; it is not escaped.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery,  int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            return aux.DatosTabla("SELECT codbeneficiario,nombre,direccion,tlf,ruc,aux,nombre + ' - ' +codbeneficiario as descripcionbeneficiario FROM beneficiario where  " + SqlQuery + " codempresa=" + codempresa + " order by codbeneficiario");
        }
        public bool ExisteReg(string codbeneficiario, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // True when at least one row matches code and company, false when the count is 0.
            if (int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg FROM beneficiario where codbeneficiario='" + Esc(codbeneficiario) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }



        }
        /// <summary>
        /// Inserts the current field values. Because of Esc, null string fields are stored as empty
        /// strings, not NULL.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            string SqlQuery = "insert into beneficiario(codbeneficiario,nombre,direccion,tlf,ruc,aux,codempresa) values('" + Esc(pcodbeneficiario) + "','" + Esc(pnombre) + "','" + Esc(pdireccion) + "','" + Esc(ptlf) + "','" + Esc(pruc) + "','" + Esc(paux) + "'," + pcodempresa + ")";
            aux.ActualizarTabla(SqlQuery);

        }
        public void Modificar()
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // The WHERE clause uses the same code and company it assigns, so this rewrites only
            // the other columns; if no row matches, nothing changes and no error is raised.
            string SqlQuery = "update beneficiario set codbeneficiario='" + Esc(pcodbeneficiario) + "', nombre='" + Esc(pnombre) + "',direccion='" + Esc(pdireccion) + "',tlf='" + Esc(ptlf) + "',ruc='" + Esc(pruc) + "',aux='" + Esc(paux) + "',codempresa=" + pcodempresa + " where codbeneficiario='" + Esc(pcodbeneficiario) + "' and codempresa=" + pcodempresa;
            aux.ActualizarTabla(SqlQuery);

        }
        public void Eliminar(string codbeneficiario, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // T-SQL accepts DELETE without FROM; only the row with this code in this company is
            // removed.
            string SqlQuery = "Delete beneficiario where codbeneficiario='" + Esc(codbeneficiario) + "' and codempresa=" + codempresa;
            aux.ActualizarTabla(SqlQuery);

        }

        public DataTable ObtenerTodosNombre(string nombre,int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Matches the name anywhere in the text through %...% on both sides; nombre.Replace is
            // called directly, so nombre must not be null.
            return aux.DatosTabla("SELECT codbeneficiario,nombre,ruc from beneficiario where nombre like '%" + nombre.Replace("'","''") + "%' and codempresa=" + codempresa + " order by codbeneficiario");
        }

        public DataTable ObtenerTercerosClienteProveedores(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Lists third parties from Cliente tagged 'C' and from Proveedor tagged 'P'. Clients
            // whose ruc equals the fixed value in the filter are left out. UNION drops fully
            // duplicate rows, but a client and a supplier with the same name and RUC both stay,
            // since their Tipo differs.
            return aux.DatosTabla("select Nombre,RUC,'C' as Tipo from Cliente where codempresa=" + codempresa + " and ruc<>'9999999999999' union select Nombre,RUC,'P' as Tipo from Proveedor where codempresa=" + codempresa);
        }
    }
}
