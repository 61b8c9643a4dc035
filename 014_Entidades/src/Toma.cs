/*
 * Maps one row of the toma table, keyed by codtoma together with codempresa, to an object whose
 * fields feed SQL built by string concatenation. The (int, int) constructor loads a row into the
 * fields, and Agregar or Modificar write those fields back. The other methods are queries or
 * procedure calls that ignore instance state and take the company explicitly. Every method creates
 * its own DBDatos, where RegistroTabla yields one row or null and DatosTabla a whole table.
 */
using System;
using System.Linq;

using DBAccess;
using System.Data;

namespace Entidades
{
    public class Toma
    {
        private int pcodtoma;
        private DateTime pfecemis;
        private String pdescripcion;
        private int pcodempresa;
        private String pcodtipoajusteentrada;
        private String pcodtipoajustesalida;
        private int pcodajuste;


        public int codtoma
        {
            get { return pcodtoma; }
            set { pcodtoma = value; }
        }

        public DateTime fecemis
        {
            get { return pfecemis; }
            set { pfecemis = value; }
        }

        public String descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public String codtiopoajusteentrada
        {
            get { return pcodtipoajusteentrada; }
            set { pcodtipoajusteentrada = value; }
        }

        public String codtiopoajustesalida
        {
            get { return pcodtipoajustesalida; }
            set { pcodtipoajustesalida = value; }
        }

        public int codajuste
        {
            get { return pcodajuste; }
            set { pcodajuste = value; }
        }
       
        public Toma() { }

        /// <summary>
        /// Loads the record for the given pair. When none matches, the text fields become empty and
        /// the numeric ones zero instead of throwing.
        /// </summary>
        public Toma(int codtoma, int codempresa)
        {

            DBDatos mydatos = new DBDatos();
            DataRow myrow = mydatos.RegistroTabla("SELECT codtoma,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste from toma" +
                " where codtoma=" + codtoma + " and codempresa=" + codempresa);

            if (myrow != null)
            {

                this.pcodtoma = int.Parse(myrow["codtoma"].ToString());
                // ToString of a database NULL is an empty string, so this test catches NULL and
                // uses a fixed literal date, since Convert.ToDateTime would fail on an empty
                // string.
                if (myrow["fecemis"].ToString().Equals(""))
                    this.pfecemis = Convert.ToDateTime("01/01/1901");
                else
                    this.pfecemis = Convert.ToDateTime(myrow["fecemis"].ToString());
                this.pdescripcion = myrow["descripcion"].ToString();
                this.pcodempresa = int.Parse(myrow["codempresa"].ToString());
                this.pcodtipoajusteentrada = myrow["codtipoajusteentrada"].ToString();
                this.pcodtipoajustesalida = myrow["codtipoajustesalida"].ToString();
                // Same NULL handling for codajuste: an empty value maps to 0 before int.Parse,
                // which would throw on an empty string.
                if (myrow["codajuste"].ToString().Equals(""))
                    this.pcodajuste = 0;
                else
                    this.pcodajuste = int.Parse(myrow["codajuste"].ToString());
            }
            else
            {

                this.pcodajuste = 0;
                this.pfecemis = Convert.ToDateTime("01/01/1901");
                this.pdescripcion = "";
                this.pcodempresa = 0;
                this.pcodempresa = 0;
                this.pcodtipoajusteentrada = "";
                this.pcodtipoajustesalida = "";
                 
            }
        }

        /// <summary>
        /// Doubles every single quote so a value fits inside a T-SQL string literal, and turns null
        /// into an empty string; for example a'b becomes a''b.
        /// </summary>
        private static string Escapar(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        public int CantReg(int codempresa)
        {

            DBDatos mydatos = new DBDatos();
            // COUNT(*) always returns exactly one row, so indexing the result never meets a null
            // row here.
            return int.Parse(mydatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM toma where codempresa=" + codempresa)["cantreg"].ToString());
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // Rows come back ordered by codajuste, not by codtoma.
            return mydatos.DatosTabla("SELECT codtoma,fecemis,descripcion,codtipoajusteentrada,codtipoajustesalida,codajuste FROM toma where " +
                " codempresa=" + codempresa + " order by codajuste");
        }

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos mydatos = new DBDatos();
            // Integer ceiling division on the server. With 25 rows and 10 per page, (25-1)/10 + 1
            // = 3; with 20 rows, 19/10 + 1 = 2; with no rows, -1/10 truncates to 0, giving 1 page.
            // registrospagina must be nonzero.
            DataRow myrow = mydatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas " +
                " FROM toma where " +
                " codempresa=" + codempresa);
            totalpaginas = int.Parse(myrow["totalpaginas"].ToString());

            return mydatos.DatosTabla("exec spTomapaginado  " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos mydatos = new DBDatos();
            // strsql is spliced directly in front of codempresa, so it must be empty or a
            // condition ending in a connector such as "and ".
            DataRow myrow = mydatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas " +
                " FROM toma where " + strsql + " codempresa=" + codempresa);
            totalpaginas = int.Parse(myrow["totalpaginas"].ToString());

            // strsql2 reaches the search procedure as a quoted text argument, while the page count
            // above uses strsql. The count matches the returned rows only when both filters select
            // the same records.
            return mydatos.DatosTabla("exec spTomapaginadobusqueda '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }

        public bool ExisteReg(int codtoma, int codempresa)
        {

            DBDatos mydatos = new DBDatos();
            if (int.Parse(mydatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Toma where codtoma=" + codtoma + " and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Reports whether any toma of the company already points at the given adjustment code.
        /// </summary>
        public bool ExisteRegAjuste(int codajuste, int codempresa)
        {

            DBDatos mydatos = new DBDatos();
            if (int.Parse(mydatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Toma where codajuste=" + codajuste + " and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }
        public void Agregar()
        {
            DBDatos mydatos = new DBDatos();
            // Dates are written as yyyyMMdd, which SQL Server reads the same way whatever its
            // language setting. descripcion is escaped with Replace directly, so it must not be
            // null, unlike the adjustment type codes that go through Escapar.
            string strsql = "insert into Toma(codtoma,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste) values (" + pcodtoma + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") +
                "', " + pcodempresa + ", '" + Escapar(pcodtipoajusteentrada) + "','" + Escapar(pcodtipoajustesalida) + "'," + pcodajuste + ")";
            mydatos.ActualizarTabla(strsql);
        }

        public int ObtenerNumero(int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // The next number is the first column of the row that spcorreToma returns for the
            // company.
            return int.Parse(mydatos.RegistroTabla("exec spcorreToma " + codempresa+ " ")[0].ToString());
        }

        public void ObtenerPosicion(int codtoma, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos mydatos = new DBDatos();
            // The procedure returns the page in column 0 and the row within that page in column 1,
            // for the given toma and page size.
            DataRow myrow = mydatos.RegistroTabla("exec dbo.spTomaUbicacionPaginado " + codempresa + "," + codtoma + "," + registrospagina);
            pagina = int.Parse(myrow[0].ToString());
            fila = int.Parse(myrow[1].ToString());
        }

        public void Modificar()
        {
            DBDatos mydatos = new DBDatos();
            // The WHERE clause uses the same pcodtoma and pcodempresa that SET writes, so the
            // loaded record is updated in place and its key cannot change through this method.
            string strsql = "update toma set codtoma=" + pcodtoma + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "'," +
                "descripcion='" + pdescripcion.Replace("'", "''") + "', codempresa=  " + pcodempresa + ",codtipoajusteentrada='" + Escapar(pcodtipoajusteentrada) + "'," +
                "codtipoajustesalida='" + Escapar(pcodtipoajustesalida) + "',codajuste='" + pcodajuste + "' " +
                " where codtoma='" + pcodtoma + "' and codempresa=" + pcodempresa;
            mydatos.ActualizarTabla(strsql);
        }

        public void Eliminar(int codtoma, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            string strsql = "Delete Toma where codtoma=" + codtoma + " and codempresa=" + codempresa;
            mydatos.ActualizarTabla(strsql);
        }
        public void CrearAjustePorToma(int codtoma, int codempresa, out int codajuste)
        {
            DBDatos mydatos = new DBDatos();
            // The procedure returns the code of the adjustment it creates from the toma in the
            // first column of its single row.
            DataRow myrow = mydatos.RegistroTabla("exec dbo.spCrearAjustePorToma " + codtoma + "," + codempresa);
            codajuste = int.Parse(myrow[0].ToString());
        }
    }
}
