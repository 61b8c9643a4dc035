/*
 * Keeps the periods of a company's fiscal year (ejercicio), one row per registro with mes, año,
 * numerocomprobante, status and indicador. They are read and written through SQL strings run by
 * DBDatos. A period with status 'A' is handled as the active one: the single-argument constructor,
 * ObtenerPeriodo and EsActivo all filter on it. Agregar and Modificar send the current field
 * values, so registro, ejercicio and codempresa must be set first. Two stored procedures are also
 * launched from here, and their results are ignored.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class DetalleEjercicio
    {
        /// <summary>
        /// The fields without the activo suffix describe one stored period. ejercicioactivo,
        /// mesactivo and añoactivo are filled only by the constructor that looks up the status 'A'
        /// period.
        /// </summary>
        private int pregistro;
        private int pmes;
        private int paño;
        private int pnumerocomprobante;
        private string pstatus;
        private string pindicador;
        private int pejercicio;
        private int pcodempresa;
        private int pejercicioactivo;
        private int pmesactivo;
        private int pañoactivo;

        public int registro{ get { return pregistro; } set { pregistro = value; } }
        public int mes{ get { return pmes; } set { pmes = value; } }
        public int año{ get { return paño; } set { paño = value; } }
        public int numerocomprobante{ get { return pnumerocomprobante; } set { pnumerocomprobante = value; } }
        public string status{ get { return pstatus; } set { pstatus = value; } }
        public string indicador { get { return pindicador; } set { pindicador = value; } }
        public int ejercicio{ get { return pejercicio; } set { pejercicio = value; } }
        public int codempresa{ get { return pcodempresa; } set { pcodempresa = value; } }
        public int ejercicioactivo{ get { return pejercicioactivo; } set { pejercicioactivo = value; } }
        public int mesactivo{ get { return pmesactivo; } set { pmesactivo = value; } }
        public int añoactivo{ get { return pañoactivo; } set { pañoactivo = value; } }

        

        public DetalleEjercicio()
        {
        }

        /// <summary>
        /// Doubles single quotes so status and indicador stay within their SQL literals. A null
        /// value becomes an empty string.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        public DetalleEjercicio(int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Reads the company's period with status 'A' into the activo fields. RegistroTabla
            // hands back a single DataRow, so if several periods were marked 'A', only one of them
            // is loaded.
            DataRow dr = cDatos.RegistroTabla("SELECT ejercicio,mes,año FROM DetalleEjercicio where status='A' and codempresa="+codempresa.ToString());
            if (dr != null)
            {
                // carga los datos en el objeto
                pejercicioactivo = int.Parse(dr["ejercicio"].ToString());
                pmesactivo = int.Parse(dr["mes"].ToString());
                pañoactivo = int.Parse(dr["año"].ToString());
            }
            else
            {
                //carga valores nulos al objeto
                pejercicio = 0;
                pmes = 0;
                paño = 0;
            }
        }

        // Este es el constructor que utilizaremos para mostrar por la rejilla el detalle tal y
        // como como fué guardado en la tabla
        public DetalleEjercicio(int registro, int ejercicio, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Loads one period by registro within the fiscal year and company. The key fields come
            // from the arguments, and when nothing matches all fields are reset to zero or empty.
            DataRow dr = cDatos.RegistroTabla(@"SELECT registro,mes,año,numerocomprobante,status,indicador,ejercicio,codempresa FROM DetalleEjercicio where registro=" + registro.ToString() + @" and ejercicio=" + ejercicio.ToString() + @" and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                // carga los datos en el objeto
                pregistro=registro;
                pejercicio=ejercicio;
                pcodempresa = codempresa;
                // int.Parse works on the string form, so a NULL mes, año or numerocomprobante (an
                // empty string) throws.
                pmes = int.Parse(dr["mes"].ToString());
                paño = int.Parse(dr["año"].ToString());
                pnumerocomprobante = int.Parse(dr["numerocomprobante"].ToString());
                pstatus = dr["status"].ToString();
                pindicador = dr["indicador"].ToString();
            }
            else
            {
                //carga valores nulos al objeto
                pregistro = 0;
                pejercicio = 0;
                pcodempresa = 0;
                pmes = 0;
                paño = 0;
                pnumerocomprobante = 0;
                pstatus = "";
                pindicador = "";
            }
        }

        public int CantReg(int  ejercicio,int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Counts the periods defined for the fiscal year. count(*) always returns a row, so a
            // result of 0 means there are none.
            DataRow dr = cDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleEjercicio where ejercicio=" + ejercicio.ToString() + " and codempresa="+codempresa.ToString());
            return int.Parse(dr["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int ejercicio, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Lists every period of the fiscal year for the company, whatever its calendar year.
            return cDatos.DatosTabla("SELECT registro,mes,año,numerocomprobante,status,indicador FROM Detalleejercicio where ejercicio="+ejercicio.ToString()+"  and codempresa="+codempresa.ToString()+" order by registro ");
        }

        public DataTable ObtenerPeriodo(int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Unlike the constructor, this returns every status 'A' row as a table, so the caller
            // can see whether more than one period is marked.
            return cDatos.DatosTabla("SELECT ejercicio,mes,año FROM DetalleEjercicio where status='A' and codempresa="+codempresa.ToString());
        }

        public bool ExisteReg(int registro, int ejercicio, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Returns true when the registro already exists in that fiscal year for the company.
            DataRow dr = cDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleEjercicio where registro="+registro.ToString()+ @" and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public bool ExisteReg2(int mes,int año, int ejercicio, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Searches by calendar month and year instead of registro. This shows whether a given
            // mes and año already belongs to the fiscal year under any registro.
            DataRow dr = cDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleEjercicio where mes="+mes.ToString()+" and año=" + año.ToString() + @" and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public bool EsActivo(int mes,int año, int ejercicio, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Runs the same test as ExisteReg2 with status 'A' added. It returns true only if that
            // exact month and year is the active period.
            DataRow dr = cDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleEjercicio where status='A' and mes=" + mes.ToString() + " and año=" + año.ToString() + @" and ejercicio=" + ejercicio.ToString() + " and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public void Agregar()
        {
            DBDatos cDatos = new DBDatos();
            // Inserts the period from the fields. Nothing here checks for an existing registro, so
            // a repeat is left to the database.
            string sql = @"insert into Detalleejercicio(registro,mes,año,numerocomprobante,status,indicador,ejercicio,codempresa) values("+pregistro.ToString()+@","+pmes.ToString()+@","+paño.ToString()+@", "+pnumerocomprobante.ToString()+@", '"+Escapar(pstatus)+@"','"+Escapar(pindicador)+@"',"+pejercicio.ToString()+@","+pcodempresa.ToString()+" )";
            cDatos.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            DBDatos cDatos = new DBDatos();
            // The WHERE uses the same registro, ejercicio and codempresa written in the SET.
            // Changing those properties therefore redirects the update to another row instead of
            // renaming the loaded one.
            string sql = @"update Detalleejercicio set registro="+pregistro.ToString()+@",mes="+pmes.ToString()+@",año="+paño.ToString()+@", numerocomprobante="+pnumerocomprobante.ToString()+@", status='"+Escapar(pstatus)+@"',indicador='"+Escapar(pindicador)+@"',ejercicio="+pejercicio.ToString()+",codempresa="+pcodempresa.ToString()+" where registro= " + pregistro.ToString() + @" and ejercicio="+pejercicio.ToString()+@" and codempresa="+pcodempresa.ToString();
            cDatos.ActualizarTabla(sql);
        }

        public void Eliminar(int registro, int ejercicio, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Removes one period. Unlike the queries above, ejercicio is sent as a quoted literal.
            string sql = @"Delete Detalleejercicio where registro=" + registro.ToString() + @" and ejercicio='" + ejercicio.ToString() + @"' and codempresa="+codempresa.ToString();
            cDatos.ActualizarTabla(sql);
        }
        public void Eliminar(int ejercicio, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Removes every period of the fiscal year for the company.
            string sql = @"Delete Detalleejercicio where  ejercicio='" + ejercicio.ToString() + @"' and codempresa=" + codempresa.ToString();
            cDatos.ActualizarTabla(sql);
        }

        public void ActualizaEjercicio(int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Runs the stored procedure dbo.ActualizaEjercicio for the company through
            // RegistroTabla. The row it returns, if any, is discarded.
            cDatos.RegistroTabla(@"exec dbo.ActualizaEjercicio "+codempresa.ToString());
        }

        public  void PromediodeVenta(int mes,int año,int codempresa){
            DBDatos cDatos = new DBDatos();
            // Runs dbo.spArticuloPromediodeVenta with the arguments in the order mes, año,
            // codempresa. Nothing is returned to the caller.
            cDatos.RegistroTabla(@"exec dbo.spArticuloPromediodeVenta " + mes.ToString() + "," + año.ToString() + "," + codempresa.ToString());
        }

    }

}
