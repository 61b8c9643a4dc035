/*
 * Maps one row of the activo table, keyed by codactivo together with codempresa, onto an object
 * whose fields mirror the table's columns. The two-argument constructor loads a row into the
 * fields, and Agregar and Modificar write the fields back. The other methods take the key as
 * arguments and leave the fields alone. Each method that reaches the database creates its own
 * DBDatos and sends SQL text built by concatenation, with single quotes doubled in string fields
 * and codactivo arguments. Paging takes two steps: a count query gives the page total through the
 * out parameter, then a stored procedure returns the requested page.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    
      public class Activo
      {
        /// <summary>
        /// Backing fields hold the loaded or assigned column values. With the default constructor
        /// the string fields start as null, and Agregar and Modificar call Replace on them, so
        /// every string property must be assigned before either is called.
        /// </summary>
        private string pcodactivo;
        public string codactivo
        {
            get { return pcodactivo; }
            set { pcodactivo = value; }
        }

        private string pdescripcion;
        public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }

        private string pcodtipo;
        public string codtipo { get { return pcodtipo; } set { pcodtipo = value; } }

        private string pserial;
        public string serial { get { return pserial; } set { pserial = value; } }

        private DateTime pfechacompra;
        public DateTime fechacompra { get { return pfechacompra; } set { pfechacompra = value; } }

        private DateTime pfechainicio;
        public DateTime fechainicio { get { return pfechainicio; } set { pfechainicio = value; } }

        private double pcosto;
        public double costo { get { return pcosto; } set { pcosto = value; } }
        
        private double presiduo;
        public double residuo { get { return presiduo; } set { presiduo = value; } }

        private string pmetodo;
        public string metodo { get { return pmetodo; } set { pmetodo = value; } }

        private int pvidautil;
        public int vidautil { get { return pvidautil; } set { pvidautil = value; } }

        /// <summary>
        /// Held as an int and read with int.Parse, so the column must come back as a whole number.
        /// </summary>
        private int pdesincorporado;
        public int desincorporado { get { return pdesincorporado; } set { pdesincorporado = value; } }

        private DateTime pfecharetiro;
        public DateTime fecharetiro { get { return pfecharetiro; } set { pfecharetiro = value; } }

        private string pmotivoretiro;
        public string motivoretiro { get { return pmotivoretiro; } set { pmotivoretiro = value; } }

        private string pcodcuenta;
        public string codcuenta { get { return pcodcuenta; } set { pcodcuenta = value; } }

        private string pcodcuentagasto;
        public string codcuentagasto { get { return pcodcuentagasto; } set { pcodcuentagasto = value; } }

        private string pcodcuentaacumulada;
        /// <summary>
        /// The public property is spelled codcuentaacumlada while the field and the column use
        /// codcuentaacumulada; callers must use the property spelling as it stands.
        /// </summary>
        public string codcuentaacumlada { get { return pcodcuentaacumulada; } set { pcodcuentaacumulada = value; } }

        private int pcodempresa;
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        private string pclase;
        public string clase { get { return pclase; } set { pclase = value; } }

        private string pubicacion;
        public string ubicacion { get { return pubicacion; } set { pubicacion = value; } }

      

        public Activo() { }

        public Activo(string codactivo,int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Selects the row by code and company, doubling any single quote in the code so a
            // value such as O'Neil stays inside the SQL literal as O''Neil.
            DataRow dra = datD.RegistroTabla("SELECT codactivo,descripcion,codtipo,serial,fechacompra,fechainicio, costo,residuo,metodo,vidautil,desincorporado,fecharetiro,motivoretiro,codcuenta,codcuentagasto,codcuentaacumulada,clase, codempresa,ubicacion FROM activo where codactivo='" + codactivo.Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            if (dra != null)
            {
                // The code and company come from the arguments, not from the row, which matches
                // them because of the WHERE clause.
                pcodactivo = codactivo;
                pdescripcion = dra["descripcion"].ToString();
                pcodtipo = dra["codtipo"].ToString();
                pserial = dra["serial"].ToString();

                // A DBNull column turns into "" through ToString, so an empty date is replaced by
                // the 01/01/1901 placeholder. That value reads the same whether the culture puts
                // day or month first, and Agregar or Modificar store it back as 19010101.
                if (dra["fechacompra"].ToString() == "")
                {
                    pfechacompra = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechacompra = Convert.ToDateTime(dra["fechacompra"].ToString());
                }

                if (dra["fechainicio"].ToString() == "")
                {
                    pfechainicio = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechainicio = Convert.ToDateTime(dra["fechainicio"].ToString());
                }


                // These numeric columns are parsed from their text under the current culture, so
                // each must be non-null: an empty string would make Parse throw.
                pcosto = double.Parse(dra["costo"].ToString());
                presiduo = double.Parse(dra["residuo"].ToString());
                pmetodo = dra["metodo"].ToString();
                pvidautil = int.Parse(dra["vidautil"].ToString());
                pdesincorporado = int.Parse(dra["desincorporado"].ToString());

                if (dra["fecharetiro"].ToString() == "")
                {
                    pfecharetiro = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecharetiro = Convert.ToDateTime(dra["fecharetiro"].ToString());
                }

                
                pmotivoretiro = dra["motivoretiro"].ToString();
                pcodcuenta = dra["codcuenta"].ToString();
                pcodcuentagasto = dra["codcuentagasto"].ToString();
                pcodcuentaacumulada = dra["codcuentaacumulada"].ToString();
                pcodempresa = codempresa;
                pclase = dra["clase"].ToString();
                pubicacion = dra["ubicacion"].ToString();

            }
            else
            {
                // When no row matches, every field is reset to empty strings, zeros and the 1901
                // placeholder date. Callers can therefore detect a miss by an empty codactivo
                // instead of catching an exception.
                pcodactivo = "";
                pdescripcion = "";
                pcodtipo = "";
                pserial = "";
                pfechacompra = Convert.ToDateTime("01/01/1901");
                pfechainicio = Convert.ToDateTime("01/01/1901");
                pcosto = 0;
                presiduo = 0;
                pmetodo = "";
                pvidautil = 0;
                pdesincorporado = 0;
                pfecharetiro = Convert.ToDateTime("01/01/1901");
                pmotivoretiro = "";
                pcodcuenta = "";
                pcodcuentagasto = "";
                pcodcuentaacumulada = "";
                clase = "";
                // On a miss the company is reset to 0, whereas a hit keeps the codempresa
                // argument.
                pcodempresa = 0;
                pubicacion = "";
            }
        }

        public int CantReg(int codempresa)
        {
            DBDatos datD = new DBDatos();
            // count(*) already yields 0 when the company has no assets, so the result is always a
            // row with a parseable integer.
            DataRow dra = datD.RegistroTabla("select isnull(count(*),0) as cantreg FROM activo where codempresa=" + codempresa.ToString());
            return int.Parse(dra["cantreg"].ToString());
        }

    
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos datD = new DBDatos();
            DataTable datT = datD.DatosTabla("SELECT codactivo,descripcion,codTipo,serial,fechacompra, fechainicio, costo,residuo,metodo,vidautil,desincorporado,fecharetiro,motivoretiro,codcuenta,codcuentagasto,codcuentaacumulada,clase, codempresa,ubicacion FROM activo where  codempresa=" + codempresa.ToString() + " order by codactivo");
            return datT;
        }

        public DataTable ObtenerTodosBusqueda(int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Runs the same query and ordering as ObtenerTodos.
            DataTable datT = datD.DatosTabla("SELECT codactivo,descripcion,codTipo,serial,fechacompra, fechainicio, costo,residuo,metodo,vidautil,desincorporado,fecharetiro,motivoretiro,codcuenta,codcuentagasto,codcuentaacumulada,clase, codempresa,ubicacion FROM activo where  codempresa=" + codempresa.ToString() + " order by codactivo");
            return datT;
        }

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
		{
            totalpaginas = 0;
			DBDatos datD = new DBDatos();
			// SQL Server integer division gives the ceiling of count / page size. For example, 25
			// rows at 10 per page gives (25-1)/10 + 1 = 2 + 1 = 3 pages. With 0 rows, -1/10
			// truncates to 0, so the result is still 1 page. A page size of 0 makes the server
			// raise a divide-by-zero error.
			DataRow dra = datD.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM activo where  codempresa=" + codempresa.ToString());
            totalpaginas =int.Parse(dra["totalpaginas"].ToString());

            // The procedure receives company, requested page and page size, in that order.
            DataTable datT = datD.DatosTabla("exec spActivopaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString() );
            return datT;
        }

        public DataTable ObtenerTodosPaginado(string strsql,string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos datD = new DBDatos();
            // strsql is spliced in directly before "codempresa=", so it must be empty or end with
            // a connector such as "... and " for the WHERE clause to parse.
            DataRow dra = datD.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM activo where "+ strsql +  " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dra["totalpaginas"].ToString());

            // strsql2 goes to the search procedure as its first argument inside single quotes,
            // followed by company, page and page size.
            DataTable datT = datD.DatosTabla("exec spActivopaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return datT;
        }

        public void ObtenerPosicion(string codactivo, int codempresa, int registrospagina, out int pagina, out int fila)
        {

            DBDatos datD = new DBDatos();
            // The procedure is expected to return one row. Columns are read by position, the page
            // number from the first column and the row within that page from the second, so their
            // order in the procedure's result matters.
            DataRow dra = datD.RegistroTabla("exec dbo.spActivoUbicacionPaginado " + codempresa.ToString() + ",'" + codactivo.Replace("'", "''") + "'," + registrospagina.ToString());
            pagina = int.Parse(dra[0].ToString());
            fila = int.Parse(dra[1].ToString());
        }

        public bool ExisteReg(string codactivo, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Counts matching rows and reports whether there is at least one. A code that differs
            // only in quotes is escaped the same way as in the constructor.
            DataRow dra = datD.RegistroTabla("select isnull(count(*),0) as cantreg FROM activo where codactivo='" + codactivo.Replace("'","''")  + "' and codempresa=" + codempresa.ToString());
            if (int.Parse(dra["cantreg"].ToString()) > 0)
                return true; else
                return false;
        }

        public bool TieneDepreciaciones(string codactivo,int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Looks in DepreciacionActivo rather than activo, counting the depreciation rows
            // recorded for this asset and company.
            DataRow dra = datD.RegistroTabla("select isnull(count(*),0) as cantreg FROM DepreciacionActivo where codactivo='" + codactivo.Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            return  int.Parse(dra["cantreg"].ToString()) > 0;
               
        }

        public void Agregar()
        {
            DBDatos dat = new DBDatos();
            // Dates are written as yyyyMMdd, a form SQL Server reads the same under any language
            // setting. Doubles are formatted in the current culture and then have commas turned
            // into dots, so 1234,5 becomes the SQL literal 1234.5.
            string strsql = "insert into activo(codactivo,descripcion,codTipo,serial,fechacompra,fechainicio,costo,residuo,metodo,vidautil,desincorporado,fecharetiro,motivoretiro,codcuenta,codcuentagasto,codcuentaacumulada,clase,codempresa,ubicacion) values('" +
            pcodactivo.Replace("'","''") + "','" + pdescripcion.Replace("'", "''") + "','" + pcodtipo.Replace("'", "''") + "','" + pserial.Replace("'", "''") +
            "','" + pfechacompra.ToString("yyyyMMdd") + "','" + pfechainicio.ToString("yyyyMMdd") + "'," + pcosto.ToString().Replace(",",".") + "," + presiduo.ToString().Replace(",", ".")  + ",'" + pmetodo.Replace("'", "''") + "'," + pvidautil.ToString() + "," + pdesincorporado.ToString() + ",'" +
            pfecharetiro.ToString("yyyyMMdd") + "','" + pmotivoretiro.Replace("'", "''") + "','" + pcodcuenta.Replace("'", "''") + "','" + pcodcuentagasto.Replace("'", "''") + "','" + pcodcuentaacumulada.Replace("'", "''") + "','" +
            pclase.Replace("'", "''") + "'," + pcodempresa.ToString() + ",'" + pubicacion.Replace("'", "''") + "')";
            dat.ActualizarTabla(strsql);
        }

        public void Modificar()
        {
            DBDatos dat = new DBDatos();
            // The WHERE clause uses the same pcodactivo and pcodempresa as the SET clause, so this
            // can change every other column but cannot move a row to a new code or company.
            // Changing codactivo before calling simply matches no row.
            string strsql = "update activo set codactivo='" + pcodactivo.Replace("'", "''") + "',descripcion='" +
            pdescripcion.Replace("'", "''") + "',codtipo='" + pcodtipo.Replace("'", "''") + "',serial='" + pserial.Replace("'", "''") + "',fechacompra='" + pfechacompra.ToString("yyyyMMdd") + "',fechainicio='" + pfechainicio.ToString("yyyyMMdd") +
            "',costo=" + pcosto.ToString().Replace(",", ".") + ",residuo=" + presiduo.ToString().Replace(",", ".") + ",metodo='" + pmetodo.Replace("'", "''") + "',vidautil=" + pvidautil.ToString()  + ",desincorporado=" + pdesincorporado.ToString() + ",fecharetiro='" +
            pfecharetiro.ToString("yyyyMMdd") + "',motivoretiro='" + pmotivoretiro.Replace("'", "''") + "',codcuenta='" + pcodcuenta.Replace("'", "''") + "',codcuentagasto='" + pcodcuentagasto.Replace("'", "''") + "',codcuentaacumulada='" +
            pcodcuentaacumulada.Replace("'", "''") + "',clase='" + pclase.Replace("'", "''") + "',codempresa=" + pcodempresa.ToString() + " ,ubicacion='" + pubicacion.Replace("'", "''") + "' where codactivo='" + pcodactivo.Replace("'", "''") + "' and codempresa=" + pcodempresa.ToString();
            dat.ActualizarTabla(strsql);
        }

        public void Eliminar(string codactivo, int codempresa)
        {
            DBDatos dat = new DBDatos();
            // Deletes by the arguments, not by the object's fields. T-SQL accepts "Delete activo"
            // without FROM.
            string strsql = "Delete activo where codactivo='" + codactivo.Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
            dat.ActualizarTabla(strsql);
        }

		
	}
}
