/*
 * Handles employee movement rows in RhMovimientos, each keyed by codmovimiento within a
 * codempresa. An instance carries one row: the (codmovimiento, codempresa) constructor loads it,
 * and ObtenerNumero yields the next number for a new one. Agregar and Modificar write the fields
 * back as SQL text escaped by SqlTexto. Listing goes through plain selects, while paging, position
 * lookup, annulment and reactivation go through stored procedures that receive only codes and
 * sizes.
 */
using System;
using DBAccess;
using System.Data;


namespace Entidades
{
    public class RhMovimientos
    {
        #region "propiedades" //Atributos
        private int pcodmovimiento;
        private int pcodigo;
        private string pdescripcion;
        private string pcodempleado;
        private string pequipo;
        private DateTime pfecha;
        /// <summary>
        /// Loaded by the constructor, but not written by Agregar or Modificar and not selected by
        /// the list queries.
        /// </summary>
        private DateTime pfechainc;
        private double pvalor;
        private string pusuario;
        private int panulado;
        private int pdescontado;
        private int pcodempresa;
        private string ptipoMov;
        private string pcodcuenta;
        private string pcajabco;
        private string pcoddescuento;

        public int codmovimiento
        {
            set { pcodmovimiento = value; }
            get { return pcodmovimiento; }
        }

        public int codigo
        {
            set { pcodigo = value; }
            get { return pcodigo; }
        }

        public string descripcion
        {
            set { pdescripcion = value; }
            get { return pdescripcion; }
        }

        public string codempleado
        {
            set { pcodempleado = value; }
            get { return pcodempleado; }
        }

        public string equipo
        {
            set { pequipo = value; }
            get { return pequipo; }
        }

        public DateTime fecha
        {
            set { pfecha = value; }
            get { return pfecha; }
        }

        public DateTime fechainc
        {
            set { pfechainc = value; }
            get { return pfechainc; }
        }

        public double valor
        {
            set { pvalor = value; }
            get { return pvalor; }
        }

        public string usuario
        {
            set { pusuario = value; }
            get { return pusuario; }
        }

        public int anulado
        {
            set { panulado = value; }
            get { return panulado; }
        }

        public int descontado
        {
            set { pdescontado = value; }
            get { return pdescontado; }
        }

        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }
        }

        public string tipoMov
        {
            set { ptipoMov = value; }
            get { return ptipoMov; }
        }

        public string codcuenta
        {
            set { pcodcuenta = value; }
            get { return pcodcuenta; }
        }

        public string cajabco
        {
            set { pcajabco = value; }
            get { return pcajabco; }
        }

        public string coddescuento
        {
            set { pcoddescuento = value; }
            get { return pcoddescuento; }
        }
        #endregion "propiedades"

        #region "Metodos Generales"

        public RhMovimientos()
        {
         
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, e.g. a'b becomes a''b; null
        /// becomes empty text.
        /// </summary>
        private static string SqlTexto(string texto)
        {
            return texto == null ? "" : texto.Replace("'", "''");
        }

        /// <summary>
        /// Loads one movement. When no row matches, all fields are reset to empty text, zero or a
        /// fixed default date, so the instance holds no nulls.
        /// </summary>
        public RhMovimientos(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow Fila = datos.RegistroTabla("SELECT codmovimiento,codigo,descripcion,codempleado,equipo,fecha,fechainc, valor,usuario,anulado,descontado,tipoMov,codcuenta,cajabco,codempresa,coddescuento FROM RhMovimientos where codmovimiento='" + codmovimiento + "' and codempresa=" + codempresa + "");

            if (Fila != null)
            {
                pcodmovimiento = codmovimiento;
                pcodigo = int.Parse(Fila["codigo"].ToString());
                pdescripcion = Fila["descripcion"].ToString();
                pcodempleado = Fila["codempleado"].ToString();
                pequipo = Fila["equipo"].ToString();
                // A NULL date reads as empty text and takes the fixed default date instead of
                // reaching Convert.ToDateTime.
                if (Fila["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(Fila["fecha"].ToString());
                }
                if (Fila["fechainc"].ToString() == "")
                {
                    pfechainc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechainc = Convert.ToDateTime(Fila["fechainc"].ToString());
                }
                pvalor = double.Parse(Fila["valor"].ToString());
                pusuario = Fila["usuario"].ToString();
                panulado = int.Parse(Fila["anulado"].ToString());
                pdescontado = int.Parse(Fila["descontado"].ToString());
                ptipoMov = Fila["tipoMov"].ToString();
                pcodcuenta = Fila["codcuenta"].ToString();
                pcajabco = Fila["cajabco"].ToString();
                pcoddescuento = Fila["coddescuento"].ToString();
                // codempresa is taken from the argument; the WHERE clause makes it equal to the
                // row's value.
                pcodempresa = codempresa;
            }
            else
            {
                pcodmovimiento = 0;
                pcodigo = 0;
                pdescripcion = "";
                pcodempleado = "";
                pequipo = "";
                pfecha = Convert.ToDateTime("01/01/1901");
                pfechainc = Convert.ToDateTime("01/01/1901");
                pvalor = 0;
                pusuario = "";
                panulado = 0;
                pdescontado = 0;
                ptipoMov = "";
                pcodcuenta = "";
                pcajabco = "";
                pcoddescuento = "";
                pcodempresa = 0;
            }
        }

        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Returns the number of movements for the company; count(*) yields 0 when there are
            // none.
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM RhMovimientos where codempresa=" + codempresa + "")["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Ordered by codigo rather than by codmovimiento; fechainc is not selected.
            return datos.DatosTabla("SELECT codmovimiento,codigo,descripcion,codempleado,equipo,fecha, valor,usuario,anulado,descontado, codempresa, tipoMov,codcuenta,cajabco,coddescuento FROM RhMovimientos where  codempresa=" + codempresa + " order by codigo");
        }


        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Returns the highest codmovimiento for the company plus one, e.g. 41 gives 42. With
            // no rows, isnull yields 0 and the result is 1.
            return int.Parse(datos.RegistroTabla(
                "declare @numero int=0 set @numero= isnull((select top 1 codmovimiento from RhMovimientos where codempresa= " + codempresa + "  order by codmovimiento desc),0) select @numero + 1 "
                )[0].ToString());
        }



        public DataTable ObtenerTodosBusqueda(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Runs the same query in the same order as ObtenerTodos; it takes no search filter.
            return datos.DatosTabla("SELECT codmovimiento,codigo,descripcion,codempleado,equipo,fecha, valor,usuario,anulado,descontado, codempresa,tipoMov,codcuenta,cajabco,coddescuento FROM RhMovimientos where  codempresa=" + codempresa + " order by codigo");
        }

        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Leaves paging entirely to a stored procedure that receives only the company number;
            // no page size or page choice is passed from here.
            return datos.DatosTabla("exec spRhMovimientosPaginado  " + codempresa + "");
        }

        /// <summary>
        /// Computes the page count from strsql and fetches the page from strsql2, in two separate
        /// calls. strsql is pasted before the company filter, so it must be empty or end with AND.
        /// strsql2 goes to the stored procedure as one quoted argument.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Page count is the ceiling of rows over page size, done with integer arithmetic. 25
            // rows at 10 per page gives (25-1)/10+1 = 3, 20 rows gives 19/10+1 = 2, and no rows
            // gives -1/10+1 = 1 because SQL Server truncates toward zero. A registrospagina of 0
            // makes this query divide by zero.
            DataRow totalpagina = datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM RhMovimientos where " + strsql + " codempresa=" + codempresa + "");
            totalpaginas = int.Parse(totalpagina["totalpaginas"].ToString());
            return datos.DatosTabla("exec spRhMovimientosPaginadobusqueda '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina + "");
        }

        public void ObtenerPosicion(int codmovimiento, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // The procedure's first column is read as the page number and its second as the row
            // within that page, for the given page size.
            DataRow fila1 = datos.RegistroTabla("exec dbo.spRhMovimientosUbicacionPaginado " + codempresa + "," + codmovimiento + "," + registrospagina + "");
            pagina = int.Parse(fila1[0].ToString());
            fila = int.Parse(fila1[1].ToString());
        }


        public bool ExisteReg(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM RhMovimientos where codmovimiento=" + codmovimiento + " and codempresa=" + codempresa + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Agregar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
          string query;
            // fechainc is not in the column list, so it gets no value from here. codigo is written
            // inside quotes, and valor has commas swapped for dots, e.g. 250,5 becomes 250.5.
            // Dates use the unseparated yyyyMMdd form.
            query = "insert into RhMovimientos(codmovimiento,codigo,descripcion,codempleado,equipo,fecha,valor,usuario,anulado,descontado,codempresa,tipoMov,codcuenta,cajabco,coddescuento) values(" + pcodmovimiento + ",'" + pcodigo + "','" + SqlTexto(pdescripcion) + "','" + SqlTexto(pcodempleado) + "','" + SqlTexto(pequipo) + "','" + pfecha.ToString("yyyyMMdd") + "'," + pvalor.ToString().Replace(",", ".") + ",'" + SqlTexto(pusuario) + "'," + panulado + "," + pdescontado + "," + pcodempresa + ",'" + SqlTexto(ptipoMov) + "','" + SqlTexto(pcodcuenta) + "','" + SqlTexto(pcajabco) + "','" + SqlTexto(pcoddescuento) + "')";
                
            datos.ActualizarTabla(query);  
        }

        public void Modificar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string query;
            // The WHERE uses the codmovimiento property and pcodempresa, and codempresa is set to
            // that same value, so only the non-key columns change. fechainc is not touched.
            query = "update RhMovimientos set codigo=" + pcodigo + ",descripcion='" + SqlTexto(pdescripcion) + "',codempleado='" + SqlTexto(pcodempleado) + "',equipo='" + SqlTexto(pequipo) + "',fecha='" + pfecha.ToString("yyyyMMdd") + "',valor=" + pvalor.ToString().Replace(",", ".") + ",usuario='" + SqlTexto(pusuario) + "',anulado=" + panulado + ",descontado=" + pdescontado + ",codempresa=" + pcodempresa + ",tipoMov='" + SqlTexto(ptipoMov) + "',codcuenta='" + SqlTexto(pcodcuenta) + "',cajabco='" + SqlTexto(pcajabco) + "',coddescuento='" + SqlTexto(pcoddescuento) + "' where codmovimiento=" + codmovimiento + " and codempresa=" + pcodempresa + "";
            datos.ActualizarTabla(query);
        }

        public void AnularMOv(int anulado, int codmovi, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string query;
            // The procedure receives codmovi first and anulado second, which is a different order
            // from the method's parameters.
            query = " exec spRhAnulaMovimientoEmpleado " + codmovi + " ," + anulado + " ," + codempresa + "";
            datos.ActualizarTabla(query);
        }

        public void Eliminar(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string query;
            query = "Delete RhMovimientos where codmovimiento=" + codmovimiento + " and codempresa=" + codempresa + "";
            // Deletes the row outright, unlike AnularMOv and AnularMovimiento, which go through
            // stored procedures.
            datos.ActualizarTabla(query);
        }

        public void AnularMovimiento(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Runs the procedure through RegistroTabla and discards whatever row it returns.
            datos.RegistroTabla("exec dbo.spAnularMovimientoCaja " + codmovimiento + ", " + codempresa + " ");
        }

        public void ActivarMovimiento(int codmovimiento, int codempresa, out int resultado)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow fila = datos.RegistroTabla("exec dbo.spActivarMovimientoCaja " + codmovimiento + ", " + codempresa + " ");
            // resultado is column 0 of the procedure's returned row, parsed as an integer; the
            // procedure decides what the number means.
            resultado = int.Parse(fila[0].ToString());
        }

        #endregion
    }
}
