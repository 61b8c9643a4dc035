/*
 * Maps rows of the Mesas table to an object whose properties mirror its columns, always scoped by
 * a company code. Every read and write is built as concatenated SQL text and passed to DBDatos.
 * The keyed constructor loads one row or clears every field. ExisteReg, Agregar, Modificar,
 * ModificarEstado and Eliminar take the company from the instance field pcodempresa, so it must be
 * set or loaded before they are called. Some list methods read the comanda and cliente tables
 * rather than Mesas.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class Mesas
    {
        private string pcodmesas, pnombre, pestado, pcodsalon, pordenes;
        private int pcodempresa;

        public string codmesas { get { return pcodmesas; } set { pcodmesas = value; } }
        public string nombre { get { return pnombre; } set { pnombre = value; } }
        public string estado { get { return pestado; } set { pestado = value; } }
        public string codsalon { get { return pcodsalon; } set { pcodsalon = value; } }
        public string ordenes { get { return pordenes; } set { pordenes = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        public Mesas() { }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote so the value can sit
        /// between quotes in a SQL literal; for example, O'Neil becomes O''Neil.
        /// </summary>
        private static string S(string v) { return (v ?? "").Replace("'", "''"); }

        public Mesas(string codmesas, int codEmpresa)
        {
            DBDatos dbDatos = new DBDatos();
            // The string key is quoted through S, while the integer company code is concatenated
            // directly.
            string SqlQuery = "SELECT codmesas,nombre,estado,ordenes,codsalon,codempresa FROM Mesas where codmesas='" + S(codmesas) + "' and codempresa=" + codEmpresa;
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            // On a hit, pcodmesas keeps the argument rather than the stored column, and the
            // company is parsed from its string form. On a miss, every string field becomes "" and
            // the company becomes 0, so an unmatched code never leaves null fields.
            if (dr != null) { pcodmesas = codmesas; pnombre = dr["nombre"].ToString(); pestado = dr["estado"].ToString(); pordenes = dr["ordenes"].ToString(); pcodsalon = dr["codsalon"].ToString(); pcodempresa = Convert.ToInt32(dr["codempresa"].ToString()); }
            else { pcodmesas = ""; pnombre = ""; pestado = ""; pordenes = ""; pcodsalon = ""; pcodempresa = 0; }
        }

        public int CantReg(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // An aggregate COUNT(*) returns one row even when nothing matches, so dr is read
            // without a null check. A company with no tables gives 0.
            string SqlQuery = "select isnull(count(*),0) as cantreg FROM Mesas where codempresa = " + codempresa;
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            return int.Parse(dr["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            string SqlQuery = "SELECT codmesas, Nombre, Estado FROM Mesas where codempresa = " + codempresa + " order by codmesas";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable ObtenerTodos_Grid(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Same rows and order as ObtenerTodos, plus the codsalon and ordenes columns.
            string SqlQuery = "SELECT codmesas, Nombre, Estado,codsalon,ordenes FROM Mesas where codempresa = " + codempresa + " order by codmesas";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable ObtenerTodos_SoloPendientes(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Keeps only tables whose code appears as nrocontrol in a comanda row of the same
            // company with status 'PDE', so comanda.nrocontrol is compared against codmesas.
            string SqlQuery = "SELECT codmesas, Nombre, Estado FROM Mesas where codempresa = " + codempresa + "  and codmesas in (select nrocontrol from comanda where codempresa=mesas.codempresa and status='PDE') order by codmesas";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable ObtenerTodosOrdenes(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // The first column has no alias: it is the client's name followed by two spaces. It
            // covers every comanda of the company whose status is anything other than 'PAG'.
            string SqlQuery = "select (select nombre from cliente where codempresa=" + codempresa + " and codcliente=comanda.codcliente) + '  ' ,nrocontrol,codcomanda,Total from comanda where codempresa=" + codempresa + " and status <>'PAG'";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable ObtenerTodosOrdenes_ConOrdenes(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Differs from ObtenerTodosOrdenes in two ways: the total is converted to varchar and
            // appended to the label instead of returned as its own column, and only status 'PDE'
            // is included.
            string SqlQuery = "select (select nombre from cliente where codempresa=" + codempresa + " and codcliente=comanda.codcliente) + '  ' + convert(varchar(99),total),nrocontrol,codcomanda from comanda where codempresa=" + codempresa + " and status ='PDE'";
            return dbDatos.DatosTabla(SqlQuery);
        }
        public DataTable CboBanco(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Returns the code aliased as Codigo together with Nombre, for all tables of the
            // company, ordered by code.
            string SqlQuery = "SELECT codmesas as Codigo , Nombre FROM Mesas where codempresa = " + codempresa + " order by codmesas";
            return dbDatos.DatosTabla(SqlQuery);
        }

        public DataTable ObtenerTodosBusqueda(string SqlQuery)
        {
            DBDatos dbDatos = new DBDatos();
            // The caller's text goes right after WHERE and is followed by " 1=1", so it must be
            // empty or end with a conjunction. For example, "estado='A' and " gives where
            // estado='A' and 1=1, and "" returns every row.
            string SqlQuery1 = "SELECT codmesas,nombre, Nombre, estado FROM Mesas where " + SqlQuery + " 1=1 order by codmesas";
            return dbDatos.DatosTabla(SqlQuery1);
        }

        public int ObtenerUltnum(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // TRY_CONVERT yields NULL for codes that are not numeric, so MAX only sees numeric
            // codes. Codes "1", "7" and "A2" give 7, and no numeric code gives 0.
            string SqlQuery = "select isnull(max(try_convert(int,codmesas)),0) from Mesas where codempresa=" + codempresa;
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            return dr == null ? 0 : int.Parse(dr[0].ToString());
        }
        public string ObtenerUltimoCod(int codempresa)
        {
            DBDatos dbDatos = new DBDatos();
            // Ordering is by string, not number, so "9" sorts above "10". This result can
            // therefore differ from ObtenerUltnum.
            string SqlQuery = "select top 1 codmesas from mesas where codempresa=" + codempresa + " order by codmesas desc ";
            DataRow dr = dbDatos.RegistroTabla(SqlQuery);
            return dr == null ? "" : dr["codmesas"].ToString();
        }
        public bool ExisteReg(string codmesas)
        {
            DBDatos dbDatos = new DBDatos();
            // The company comes from the instance field, not from a parameter.
            string SqlQuery = "select isnull(count(*),0) as cantreg FROM Mesas where codmesas='" + S(codmesas) + "' and codempresa=" + pcodempresa;
            if (int.Parse(dbDatos.RegistroTabla(SqlQuery)["cantreg"].ToString()) > 0) return true;
            return false;
        }

        public void Agregar()
        {
            DBDatos dbDatos = new DBDatos();
            // The code goes through S, but nombre, estado, codsalon and ordenes call Replace
            // directly, so those four must be non-null before inserting.
            string SqlQuery = "insert into Mesas(codmesas,nombre,estado,codempresa,codsalon,ordenes) values('" + S(pcodmesas) + "','" + pnombre.Replace("'", "''") + "','" + pestado.Replace("'", "''") + "'," + pcodempresa + ",'" + pcodsalon.Replace("'", "''") + "','" + pordenes.Replace("'", "''") + "')";
            dbDatos.ActualizarTabla(SqlQuery);
        }
        public void Modificar()
        {
            DBDatos dbDatos = new DBDatos();
            // The row is matched on pcodmesas and codmesas is written back with that same value,
            // so this call never changes a table's code. estado is not written here;
            // ModificarEstado handles it.
            string SqlQuery = "update Mesas set codmesas='" + S(pcodmesas) + "', nombre='" + pnombre.Replace("'", "''") + "',codsalon='" + pcodsalon.Replace("'", "''") + "',ordenes='" + pordenes.Replace("'", "''") + "' where codmesas='" + S(pcodmesas) + "' and codempresa=" + pcodempresa;
            dbDatos.ActualizarTabla(SqlQuery);
        }
        public void ModificarEstado()
        {
            DBDatos dbDatos = new DBDatos();
            // Writes only estado, for the current code and company.
            string SqlQuery = "update Mesas set estado='" + pestado.Replace("'", "''") + "' where codmesas='" + S(pcodmesas) + "' and codempresa=" + pcodempresa;
            dbDatos.ActualizarTabla(SqlQuery);
        }
        public void Eliminar(string codmesas)
        {
            DBDatos dbDatos = new DBDatos();
            // The code comes from the argument, but the company comes from the instance field.
            string SqlQuery = "Delete Mesas where codmesas='" + S(codmesas) + "' and codempresa=" + pcodempresa;
            dbDatos.ActualizarTabla(SqlQuery);
        }
    }
}
