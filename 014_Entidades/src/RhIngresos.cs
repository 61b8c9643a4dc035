/*
 * Manages employee income entries in RhIngresos, each keyed by codingreso within a codempresa. An
 * instance mirrors one row: the (codingreso, codempresa) constructor loads it, Agregar inserts its
 * fields and Modificar rewrites them. AgregarDevolucion fills the fields itself, taking the next
 * number from ObtenerNumero before it calls Agregar. Concepts are RhAuxiliares rows of tipo INGR,
 * which ObtenerConceptos lists, ExisteConcepto checks and ObtenerPorEmpleado joins by name.
 * SumaConcepto and SumaGravable total one month's non-annulled values, and Anular and Activar
 * toggle anulado without loading the row.
 */
namespace Entidades
{
    using System;
    using System.Data;

    /// <summary>
    /// Ingresos registrados por empleado.
    /// </summary>
    public class RhIngresos
    {
        #region propiedades

        private int pcodingreso;
        private int pcodempresa;
        private string pcodempleado;
        private string pcodconcepto;
        private string pdescripcion;
        private double pvalor;
        /// <summary>
        /// A value of 1 marks an entry that SumaGravable counts; AgregarDevolucion always writes 0.
        /// </summary>
        private int pgravable;
        /// <summary>
        /// A value of 1 marks an annulled entry, which both sums skip. Anular sets it to 1 and
        /// Activar sets it to 0.
        /// </summary>
        private int panulado;
        private string pusuario;
        private string pequipo;
        private DateTime pfecha;
        /// <summary>
        /// Written only by Agregar. AgregarDevolucion sets it to the current time, and Modificar
        /// leaves the stored value unchanged.
        /// </summary>
        private DateTime pfechainc;
        private int paplicado;
        private string pcodcuenta;

        public int codingreso { set { pcodingreso = value; } get { return pcodingreso; } }
        public int codempresa { set { pcodempresa = value; } get { return pcodempresa; } }
        public string codempleado { set { pcodempleado = value; } get { return pcodempleado; } }
        public string codconcepto { set { pcodconcepto = value; } get { return pcodconcepto; } }
        public string descripcion { set { pdescripcion = value; } get { return pdescripcion; } }
        public double valor { set { pvalor = value; } get { return pvalor; } }
        public int gravable { set { pgravable = value; } get { return pgravable; } }
        public int anulado { set { panulado = value; } get { return panulado; } }
        public string usuario { set { pusuario = value; } get { return pusuario; } }
        public string equipo { set { pequipo = value; } get { return pequipo; } }
        public DateTime fecha { set { pfecha = value; } get { return pfecha; } }
        public DateTime fechainc { set { pfechainc = value; } get { return pfechainc; } }
        public int aplicado { set { paplicado = value; } get { return paplicado; } }
        public string codcuenta { set { pcodcuenta = value; } get { return pcodcuenta; } }

        #endregion

        #region Métodos básicos

        /// <summary>
        /// Leaves every string field null. Agregar and Modificar call Replace directly on
        /// codempleado, codconcepto, descripcion, usuario, equipo and codcuenta, so all six must be
        /// set before either call.
        /// </summary>
        public RhIngresos() { }

        /// <summary>
        /// Loads one row. When none matches, numbers and text are reset, gravable defaults to 1 and
        /// both dates take a fixed default. No field is left null, so Agregar can run on the
        /// result.
        /// </summary>
        public RhIngresos(int codingreso, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow fila = datos.RegistroTabla(
                "SELECT codingreso,codempresa,codempleado,codconcepto,descripcion,valor,gravable,anulado,usuario,equipo,fecha,fechainc,aplicado,codcuenta " +
                "FROM RhIngresos where codingreso=" + codingreso + " and codempresa=" + codempresa);
            if (fila != null)
            {
                pcodingreso = codingreso;
                pcodempresa = codempresa;
                pcodempleado = fila["codempleado"].ToString();
                pcodconcepto = fila["codconcepto"].ToString();
                pdescripcion = fila["descripcion"].ToString();
                pvalor = double.Parse(fila["valor"].ToString());
                pgravable = int.Parse(fila["gravable"].ToString());
                panulado = int.Parse(fila["anulado"].ToString());
                pusuario = fila["usuario"].ToString();
                pequipo = fila["equipo"].ToString();
                // A NULL column reads as empty text, which here becomes the fixed default date
                // instead of reaching Convert.ToDateTime; fechainc follows the same rule.
                pfecha = fila["fecha"].ToString() == "" ? Convert.ToDateTime("01/01/1901") : Convert.ToDateTime(fila["fecha"].ToString());
                pfechainc = fila["fechainc"].ToString() == "" ? Convert.ToDateTime("01/01/1901") : Convert.ToDateTime(fila["fechainc"].ToString());
                paplicado = int.Parse(fila["aplicado"].ToString());
                pcodcuenta = fila["codcuenta"].ToString();
            }
            else
            {
                pcodingreso = 0; pcodempresa = 0; pcodempleado = ""; pcodconcepto = "";
                pdescripcion = ""; pvalor = 0; pgravable = 1; panulado = 0; pusuario = ""; pequipo = "";
                pfecha = Convert.ToDateTime("01/01/1901"); pfechainc = Convert.ToDateTime("01/01/1901");
                paplicado = 0; pcodcuenta = "";
            }
        }

        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Returns the number of entries for the company; count(*) yields 0 when there are
            // none.
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM RhIngresos where codempresa=" + codempresa)["cantreg"].ToString());
        }

        /// <summary>
        /// Returns the highest codingreso for the company plus one, e.g. 41 gives 42. With no rows,
        /// isnull turns the missing value into 0 and the result is 1.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return int.Parse(datos.RegistroTabla(
                "declare @numero int=0 set @numero= isnull((select top 1 codingreso from RhIngresos where codempresa= " + codempresa + " order by codingreso desc),0) select @numero + 1 ")[0].ToString());
        }

        // Catálogo de conceptos (auxiliares tipo INGR)
        public DataTable ObtenerConceptos(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // parametro1 is returned under the name Gravable exactly as the auxiliary row stores
            // it.
            return datos.DatosTabla(
                "SELECT codigo as Codigo, nombre as Nombre, parametro1 as Gravable FROM RhAuxiliares " +
                "where tipo='INGR' and codempresa=" + codempresa + " order by codigo");
        }

        // Ingresos del empleado: más reciente primero, con el nombre del concepto
        public DataTable ObtenerPorEmpleado(string codempleado, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // The concept name is looked up per entry by a subquery. A code with no matching INGR
            // row gets an empty name instead of dropping the entry. Ties on fecha are ordered by
            // higher codingreso first. codempleado must not be null, because Replace is called on
            // it.
            return datos.DatosTabla(
                "SELECT i.codingreso, i.codconcepto, " +
                "isnull((select top 1 a.nombre from RhAuxiliares a where a.tipo='INGR' and a.codigo=i.codconcepto and a.codempresa=i.codempresa),'') as concepto, " +
                "i.descripcion, i.valor, i.gravable, i.fecha, i.codcuenta, i.anulado " +
                "FROM RhIngresos i where i.codempleado='" + codempleado.Replace("'", "''") + "' and i.codempresa=" + codempresa +
                " order by i.fecha desc, i.codingreso desc");
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Returns every entry of the company in codingreso order, annulled ones included.
            return datos.DatosTabla(
                "SELECT codingreso,codempresa,codempleado,codconcepto,descripcion,valor,gravable,anulado,usuario,equipo,fecha,fechainc,aplicado,codcuenta " +
                "FROM RhIngresos where codempresa=" + codempresa + " order by codingreso");
        }

        public bool ExisteReg(int codingreso, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM RhIngresos where codingreso=" + codingreso + " and codempresa=" + codempresa)["cantreg"].ToString()) > 0;
        }

        public bool ExisteConcepto(string codconcepto, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Checks the INGR catalog in RhAuxiliares, not RhIngresos, so it tells whether a
            // concept code is defined for the company. codconcepto must not be null.
            return int.Parse(datos.RegistroTabla(
                "select isnull(count(*),0) as cantreg FROM RhAuxiliares where tipo='INGR' and codigo='" +
                codconcepto.Replace("'", "''") + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0;
        }

        public void Agregar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // pvalor is printed in the current culture and then has commas swapped for dots, so
            // 1500,75 becomes 1500.75. Default double formatting adds no thousand separators, so
            // that comma can only be the decimal one. Dates use the unseparated yyyyMMdd form,
            // which SQL Server reads the same under any language setting.
            string query =
                "insert into RhIngresos(codingreso,codempresa,codempleado,codconcepto,descripcion,valor,gravable,anulado,usuario,equipo,fecha,fechainc,aplicado,codcuenta) values(" +
                pcodingreso + "," + pcodempresa + ",'" + pcodempleado.Replace("'", "''") + "','" + pcodconcepto.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," +
                pvalor.ToString().Replace(",", ".") + "," + pgravable + "," + panulado + ",'" + pusuario.Replace("'", "''") + "','" + pequipo.Replace("'", "''") + "','" +
                pfecha.ToString("yyyyMMdd") + "','" + pfechainc.ToString("yyyyMMdd") + "'," + paplicado + ",'" + pcodcuenta.Replace("'", "''") + "')";
            datos.ActualizarTabla(query);
        }

        /// <summary>Registra una devolución no gravable en la fecha indicada.</summary>
        public int AgregarDevolucion(string codempleado, double valor, DateTime fecha, string descripcion, string usuario, int codempresa, string codconcepto = "DEV")
        {
            // The number is read first so it can be both inserted and returned. Every field is
            // overwritten, so any row this instance held before is replaced. Null text arguments
            // become empty text, or DEV for the concept. gravable is forced to 0, so SumaGravable
            // never counts these entries, and equipo records the local machine name.
            pcodingreso = ObtenerNumero(codempresa); pcodempresa = codempresa;
            pcodempleado = codempleado ?? ""; pcodconcepto = codconcepto ?? "DEV";
            pdescripcion = descripcion ?? ""; pvalor = valor; pgravable = 0; panulado = 0;
            pusuario = usuario ?? ""; pequipo = Environment.MachineName;
            pfecha = fecha; pfechainc = DateTime.Now; paplicado = 0; pcodcuenta = "";
            Agregar();
            return pcodingreso;
        }

        public void Modificar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // The row is found by pcodingreso and pcodempresa, and neither is changed. fechainc
            // and aplicado are not in the SET list, so they keep their stored values.
            string query =
                "update RhIngresos set codempleado='" + pcodempleado.Replace("'", "''") + "',codconcepto='" + pcodconcepto.Replace("'", "''") +
                "',descripcion='" + pdescripcion.Replace("'", "''") + "',valor=" + pvalor.ToString().Replace(",", ".") + ",gravable=" + pgravable +
                ",anulado=" + panulado + ",usuario='" + pusuario.Replace("'", "''") + "',equipo='" + pequipo.Replace("'", "''") +
                "',fecha='" + pfecha.ToString("yyyyMMdd") + "',codcuenta='" + pcodcuenta.Replace("'", "''") +
                "' where codingreso=" + pcodingreso + " and codempresa=" + pcodempresa;
            datos.ActualizarTabla(query);
        }

        /// <summary>Solo cambia el flag de anulado.</summary>
        public void Anular(int codingreso, int codempresa)
        {
            // Only anulado changes. The entry remains, but SumaConcepto and SumaGravable skip it
            // until Activar sets the flag back to 0.
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            datos.ActualizarTabla("update RhIngresos set anulado=1 where codingreso=" + codingreso + " and codempresa=" + codempresa);
        }

        public void Activar(int codingreso, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            datos.ActualizarTabla("update RhIngresos set anulado=0 where codingreso=" + codingreso + " and codempresa=" + codempresa);
        }

        /// <summary>Suma no anulada de un concepto en un mes.</summary>
        public double SumaConcepto(string codempleado, string concepto, int mes, int anio, int codempresa)
        {
            // Filters by the month and year of fecha, so mes 3 matches only the third month of
            // anio. isnull returns 0 when nothing matches, and a missing row also yields 0.0.
            // codempleado and concepto must not be null.
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow fila = datos.RegistroTabla(
                "select isnull(sum(valor),0) as suma FROM RhIngresos where codempresa=" + codempresa +
                " and codempleado='" + codempleado.Replace("'", "''") + "' and codconcepto='" + concepto.Replace("'", "''") +
                "' and month(fecha)=" + mes + " and year(fecha)=" + anio + " and anulado=0");
            return fila == null ? 0.0 : Convert.ToDouble(fila["suma"].ToString());
        }

        /// <summary>Suma gravable no anulada de un mes.</summary>
        public double SumaGravable(string codempleado, int mes, int anio, int codempresa)
        {
            // Uses the same month filter as SumaConcepto but covers all concepts with gravable=1.
            // Entries added by AgregarDevolucion, which carry gravable 0, never count.
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow fila = datos.RegistroTabla(
                "select isnull(sum(valor),0) as suma FROM RhIngresos where codempresa=" + codempresa +
                " and codempleado='" + codempleado.Replace("'", "''") + "' and gravable=1 and month(fecha)=" + mes + " and year(fecha)=" + anio + " and anulado=0");
            return fila == null ? 0.0 : Convert.ToDouble(fila["suma"].ToString());
        }

        public void SembrarConceptos(int codempresa)
        {
            // Hands the company number to a stored procedure; nothing comes back to the caller.
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            datos.ActualizarTabla("exec dbo.spRhSembrarConceptosIngreso " + codempresa);
        }

        #endregion
    }
}
