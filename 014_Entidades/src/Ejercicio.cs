/*
 * Reads and writes fiscal-period rows of the Ejercicio table for one company, and looks up month
 * and year data in detalleEjercicio. The constructor with arguments loads one row into the private
 * fields. Agregar and Modificar write those same fields back. Every other method takes its keys as
 * arguments, runs one query and returns a count, flag, number or DataTable. Each method opens its
 * own DBDatos and builds its SQL by joining strings, so the only state shared between calls is the
 * five fields.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;



namespace Entidades
{
    public class Ejercicio
    {
        /// <summary>
        /// Backing fields for the properties. Agregar and Modificar read these fields directly, so
        /// whatever a caller assigns through the properties is what gets saved.
        /// </summary>
        private int pejercicio ;
        private DateTime pfechainicial ;
        private DateTime pfechafinal;
        private string pstatus;
        private int pcodempresa;
        public int ejercicio { get { return pejercicio; } set {  pejercicio = value; } }
        public DateTime fechainicial { get { return pfechainicial; } set { pfechainicial = value; } }
        public DateTime fechafinal { get { return pfechafinal; } set { pfechafinal = value; } }
        public string status { get { return pstatus; } set { pstatus = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }



        public Ejercicio()
        {

        }


        /// <summary>
        /// Loads the row keyed by ejercicio and codempresa. When no row comes back, the fields get
        /// neutral defaults: 0, a fixed placeholder date and status "N".
        /// </summary>
        public Ejercicio(int ejercicio, int codempresa)
        {
            DBDatos theDatos=new DBDatos ();
            DataRow dr=theDatos.RegistroTabla("SELECT ejercicio,fechainicial,fechafinal,status, codempresa FROM Ejercicio where ejercicio='" + ejercicio + "' and codempresa=" + codempresa);


            if (dr != null)
            {
                // Takes the period number from the argument, not from the returned row.
                this.pejercicio = ejercicio;
                // An empty or NULL date column becomes the same placeholder date, so the DateTime
                // fields are always set.
                if (dr["fechainicial"].ToString() == "")
                {
                    this.pfechainicial = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pfechainicial = Convert.ToDateTime(dr["fechainicial"].ToString());
                }
                if (dr["fechafinal"].ToString() == "")
                {
                    this.pfechafinal = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pfechafinal = Convert.ToDateTime(dr["fechafinal"].ToString());
                }
               this.pstatus = dr["status"].ToString();
               // This line throws if the codempresa column is empty.
               this.pcodempresa = int.Parse(dr["codempresa"].ToString());
             }
            else
            {
                this.pejercicio  =0;
                this.pfechainicial  =Convert.ToDateTime("01/01/1901");
                this.pfechafinal =Convert.ToDateTime("01/01/1901");
                this.pstatus= "N";
                this.pcodempresa = 0;
            }
            
        }


          public int CantReg(int codempresa)
        {
            DBDatos theDatos =new DBDatos();
           // count(*) returns 0 when no rows match, so a company with no periods yields 0, not an
           // error.
           return  int.Parse(theDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Ejercicio where codempresa=" + codempresa)[ "cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos theDatos =new DBDatos();
            return theDatos.DatosTabla("SELECT ejercicio,fechainicial,fechafinal,status FROM ejercicio where  codempresa=" + codempresa + " order by ejercicio");
        }


         /// <summary>
         /// SqlQuery is placed directly before "codempresa=". It must therefore be empty or end
         /// with a connector, for example "status='A' and ", or the WHERE clause is malformed.
         /// </summary>
         public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBDatos theDatos=new DBDatos ();

            return theDatos.DatosTabla("SELECT ejercicio,fechainicial,fechafinal,status FROM ejercicio where " + SqlQuery + "  codempresa=" + codempresa + " order by ejercicio");

        }


         public bool ExisteReg(int ejercicio, int codempresa)
        {

            DBDatos theDatos=new DBDatos ();

           
            // Any count above zero means the key pair exists, so duplicate rows still return true.
            int existe=int.Parse(theDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Ejercicio where ejercicio=" + ejercicio + " and codempresa=" + codempresa)["cantreg"].ToString());

            if (existe > 0)
            {
                return true;
            }
            else
            {
                return false;
            }




        }



         /// <summary>
         /// Returns the smallest period number above the given one for the company, or 0 if there
         /// is none. For example, if the stored periods are 3, 5 and 8 and the input is 5, the
         /// result is 8.
         /// </summary>
         public int EjercicioProximo(int ejercicio, int codempresa)
        {
            DBDatos theDatos=new DBDatos ();
            DataRow dr=theDatos.RegistroTabla("select top 1 ejercicio FROM Ejercicio where ejercicio>" + ejercicio + " and codempresa=" + codempresa + " order by ejercicio asc");


            if (dr != null)
            {
                return int.Parse(dr[ "ejercicio"].ToString());
            }
            else
            {
                return 0;
            }



        }


        public void Agregar()
        {

            DBDatos theDatos=new DBDatos ();
            string SqlQuery;
            // Dates are written as yyyyMMdd without separators. A null status is stored as an
            // empty string, and single quotes in the status are doubled.
            SqlQuery="insert into ejercicio(ejercicio,fechainicial,fechafinal,status,codempresa) values(" + this.pejercicio + "," + "'" + this.pfechainicial.ToString("yyyyMMdd") + "','" + this.pfechafinal.ToString("yyyyMMdd") + "','" + (this.pstatus ?? "").Replace("'", "''") + "'," + this.pcodempresa + ")";
            theDatos.ActualizarTabla(SqlQuery);

        }

        public void Modificar()
        {
            DBDatos theDatos=new DBDatos ();

                string SqlQuery;
                // The WHERE clause uses the same fields the statement sets. This rewrites the row
                // whose key matches the current fields and cannot move a row to a different period
                // or company.
                SqlQuery = "update ejercicio set ejercicio=" + this.pejercicio + ", fechainicial='" + this.pfechainicial.ToString("yyyyMMdd") + "',fechafinal='" + this.pfechafinal.ToString("yyyyMMdd") + "',status='" + (this.pstatus ?? "").Replace("'", "''") + "', codempresa=" + this.pcodempresa + " where ejercicio=" + this.pejercicio + " and codempresa=" + this.pcodempresa;
                theDatos.ActualizarTabla(SqlQuery);

              
          
          
        }

        public void Cerrar(string estado,int anio,int codempresa)
        {
            DBDatos theDatos = new DBDatos();

            string SqlQuery;
            // Arguments go to spCerrarAbrirPeriodo in the order year, state, company.
            SqlQuery = "exec spCerrarAbrirPeriodo " + anio + ",'"+ (estado ?? "").Replace("'", "''") +"' ," + codempresa;

            theDatos.ActualizarTabla(SqlQuery);



        }

          public void Eliminar(int ejercicio, int codempresa)
        {
            DBDatos theDatos=new DBDatos ();
                string SqlQuery;
                SqlQuery = "Delete ejercicio where ejercicio='" + ejercicio + "' and codempresa=" + codempresa;
                theDatos.ActualizarTabla(SqlQuery);

              
          
          
        }




          public int ObtenerEjercicio(int mes, int año, int codempresa)
          {
              DBDatos theDatos = new DBDatos();
              // Maps a month and year to its period number through detalleEjercicio. If no detail
              // row matches, the method returns 0.
              DataRow dr = theDatos.RegistroTabla("select top 1 ejercicio FROM detalleEjercicio where codempresa=" + codempresa + " and mes=" + mes + " and año=" + año);

                if (dr == null)
                {
                    return 0;
                }
                return int.Parse(dr["ejercicio"].ToString());



            }

          public int PeridoCerrado(int año, int codempresa)
          {
              DBDatos theDatos = new DBDatos();
              // Returns the period number of a detail row with status 'C' for the year, or 0. The
              // query uses top 1 without an order, so when several rows match, the row returned is
              // not fixed.
              DataRow dr = theDatos.RegistroTabla("select top 1 ejercicio FROM detalleEjercicio where codempresa=" + codempresa + " and año=" + año + " and status='C'");

                if (dr == null)
                {
                    return 0;
                }
                return int.Parse(dr["ejercicio"].ToString());



            }



        public DataTable ValidezPeriodo(int mes, int año, int codempresa)
        {
            DBDatos theDatos=new DBDatos ();

            // Returns the status rows from both queries, with duplicates kept by union all. The
            // año argument is matched against the ejercicio column, and mes against registro. The
            // result can hold zero, one or more rows.
            return theDatos.DatosTabla("SELECT status FROM Ejercicio where ejercicio=" + año + " and codempresa=" + codempresa + " union all SELECT status FROM DetalleEjercicio where registro=" + mes + " and ejercicio=" + año + " and codempresa=" + codempresa);


        }


        public DataTable PeriodosAbiertos(int anioActual, int codempresa)
        {
            DBDatos theDatos=new DBDatos ();

            // Lists the company's periods whose status is not 'C' and whose number is at most
            // anioActual. No sort order is requested.
            return theDatos.DatosTabla("select Ejercicio from Ejercicio where status<>'C' and codempresa=" + codempresa + " and ejercicio<=" + anioActual);


        }





    }
}
