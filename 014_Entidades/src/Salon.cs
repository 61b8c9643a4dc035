/*
 * Maps rows of the Salon table, keyed by id_Salon and company, to an object whose nombre property
 * reads and writes the salon column. It follows the same scheme as Mesas: a keyed constructor,
 * concatenated SQL through DBDatos, and writes that use the instance's pcodempresa. Two methods
 * read comanda and cliente instead of Salon.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class Salon
    {
        private string pid_Salon, pnombre, pestado, pcodsucursal;
        private int pcodempresa;

        public string id_Salon { get { return pid_Salon; } set { pid_Salon = value; } }
        public string nombre { get { return pnombre; } set { pnombre = value; } }
        public string estado { get { return pestado; } set { pestado = value; } }
        public string codsucursal { get { return pcodsucursal; } set { pcodsucursal = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        public Salon() { }

        private static string S(string v) { return (v ?? "").Replace("'", "''"); }

        public Salon(string id_Salon, int codEmpresa)
        {
            DBDatos dbDatos = new DBDatos();
            // The salon column is aliased as nombre so the row can be read by that name.
            string SqlQuery = "SELECT id_Salon,salon as nombre,estado,codempresa,codsucursal FROM Salon where id_Salon='" + S(id_Salon) + "' and codempresa=" + codEmpresa;
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            // On a miss, every string becomes "" and the company becomes 0.
            if (dr != null) { pid_Salon = id_Salon; pnombre = dr["nombre"].ToString(); pestado = dr["estado"].ToString(); pcodempresa = Convert.ToInt32(dr["codempresa"].ToString()); pcodsucursal = dr["codsucursal"].ToString(); }
            else { pid_Salon = ""; pnombre = ""; pestado = ""; pcodempresa = 0; pcodsucursal = ""; }
        }

        public int CantReg(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // COUNT(*) returns a row even for zero salons, so dr is used directly.
            string SqlQuery = "select isnull(count(*),0) as cantreg FROM Salon where codempresa = " + codempresa;
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            return int.Parse(dr["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            string SqlQuery = "SELECT id_Salon,Salon as  Nombre, Estado,codsucursal FROM Salon where codempresa = " + codempresa + " order by id_Salon";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable ObtenerTodos_Grid(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Shows estado 'I' as INACTIVO and any other value, including NULL, as ACTIVO. It adds
            // the branch name from Sucursal, or "" when no branch matches.
            string SqlQuery = "SELECT id_Salon,Salon as Nombre,case when estado='I' then 'INACTIVO' ELSE 'ACTIVO' END AS Estado,codsucursal, isnull((select sucursal from Sucursal where codempresa=" + codempresa + " and codsucursal=salon.codsucursal),'') as Sucursal FROM Salon where codempresa = " + codempresa + " order by id_Salon";
            return dbDatos.DatosTabla(SqlQuery);
        }
	public DataTable ObtenerTodoscodsucursal(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Returns the same query as Mesas.ObtenerTodosOrdenes: comanda rows not in status
            // 'PAG', labelled with the client name plus two spaces.
            string SqlQuery = "select (select nombre from cliente where codempresa=" + codempresa + " and codcliente=comanda.codcliente) + '  ' ,nrocontrol,codcomanda,Total from comanda where codempresa=" + codempresa + " and status <>'PAG'";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable ObtenerTodoscodsucursal_Concodsucursal(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Returns the same query as Mesas.ObtenerTodosOrdenes_ConOrdenes: 'PDE' rows with the
            // total appended to the label.
            string SqlQuery = "select (select nombre from cliente where codempresa=" + codempresa + " and codcliente=comanda.codcliente) + '  ' + convert(varchar(99),total),nrocontrol,codcomanda from comanda where codempresa=" + codempresa + " and status ='PDE'";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable CboBanco(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Unlike the other lists, this one keeps only salons with estado 'A'.
            string SqlQuery = "SELECT id_Salon as Codigo , salon as Nombre FROM Salon where codempresa = " + codempresa + " and estado='A' order by id_Salon";
            return dbDatos.DatosTabla(SqlQuery);
        }

        public DataTable ObtenerTodosBusqueda(string SqlQuery)
        {
            DBDatos dbDatos = new DBDatos();
            // The caller's text must be empty or end with a conjunction, because " 1=1" follows it
            // directly.
            string SqlQuery1 = "SELECT id_Salon,salon as Nombre, estado FROM Salon where " + SqlQuery + " 1=1 order by id_Salon";
            return dbDatos.DatosTabla(SqlQuery1);
        }

        public int ObtenerUltnum(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Non-numeric ids convert to NULL and are ignored, so ids "2", "5" and "X" give 5, and
            // no numeric id gives 0.
            string SqlQuery = "select isnull(max(try_convert(int,id_Salon)),0) from Salon where codempresa=" + codempresa;
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            return dr == null ? 0 : int.Parse(dr[0].ToString());
        }
        public string ObtenerUltimoCod(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Orders ids as strings, so "9" ranks above "10".
            string SqlQuery = "select top 1 id_Salon from Salon where codempresa=" + codempresa + " order by id_Salon desc ";
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            return dr == null ? "" : dr["id_Salon"].ToString();
        }
        public bool ExisteReg(string id_Salon)
        {
            DBDatos dbDatos = new DBDatos();
            // The company comes from the instance field.
            string SqlQuery = "select isnull(count(*),0) as cantreg FROM Salon where id_Salon='" + S(id_Salon) + "' and codempresa=" + pcodempresa;
            if (int.Parse(dbDatos.RegistroTabla(SqlQuery)["cantreg"].ToString()) > 0) return true;
            return false;
        }

        public void Agregar()
        {
            DBDatos dbDatos = new DBDatos();
            // nombre, estado and codsucursal call Replace directly and must be non-null.
            string SqlQuery = "insert into Salon(id_Salon,salon,estado,codempresa,codsucursal) values('" + S(pid_Salon) + "','" + pnombre.Replace("'", "''") + "','" + pestado.Replace("'", "''") + "'," + pcodempresa + ",'" + pcodsucursal.Replace("'", "''") + "')";
            dbDatos.ActualizarTabla(SqlQuery);
        }
        public void Modificar()
        {
            DBDatos dbDatos = new DBDatos();
            // Unlike Mesas.Modificar, this also writes estado, and it leaves id_Salon unchanged.
            string SqlQuery = "update Salon set salon='" + pnombre.Replace("'", "''") + "',estado='" + pestado.Replace("'", "''") + "',codsucursal='" + pcodsucursal.Replace("'", "''") + "' where id_Salon='" + S(pid_Salon) + "' and codempresa=" + pcodempresa;
            dbDatos.ActualizarTabla(SqlQuery);
        }
        public void ModificarEstado()
        {
            DBDatos dbDatos = new DBDatos();
            // Writes only estado, for the current id and company.
            string SqlQuery = "update Salon set estado='" + pestado.Replace("'", "''") + "' where id_Salon='" + S(pid_Salon) + "' and codempresa=" + pcodempresa;
            dbDatos.ActualizarTabla(SqlQuery);
        }
        public void Eliminar(string id_Salon)
        {
            DBDatos dbDatos = new DBDatos();
            // The id comes from the argument, but the company comes from pcodempresa.
            string SqlQuery = "Delete Salon where id_Salon='" + S(id_Salon) + "' and codempresa=" + pcodempresa;
            dbDatos.ActualizarTabla(SqlQuery);
        }
    }
}
