/*
 * Maps rows of the Auxiliar table, identified by codigo, tipo1 and codempresa, to an object and
 * back, and supplies queries that return DataTables for grids and combo boxes. Every method opens
 * its own DBDatos and builds its SQL by string concatenation, passing most text values through
 * Escapar so embedded quotes stay inside the literal. The keyed constructors load one row into the
 * private fields, and Agregar and Modificar write those fields back. A caller either fills the
 * properties after the empty constructor, or loads a row, changes properties and saves. The other
 * methods read only their arguments, not instance state.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Esta clase implementa la funciones de negocio de una auxiliar
    /// </summary>
    public class Auxiliar
    {
        //declarar atributos de  la tabla Auxiliar

        private string pcodigo;
        private string pnombre;
        private string pdescripcion;
        /// <summary>
        /// The three valor fields go into the SQL of Agregar and Modificar as unquoted numeric
        /// literals, not as strings.
        /// </summary>
        private double pvalor1;
        private double pvalor2;
        private double pvalor3;
        private string ptipo1;
        private string ptipo2;
        /// <summary>
        /// Company number; it appears unquoted in every WHERE clause, and the keyed constructors
        /// set it even when no row is found.
        /// </summary>
        private int pcodempresa;

        #region "Propiedades"
        /// <summary>
        /// Properties only read and write the backing fields; nothing reaches the database until
        /// Agregar or Modificar runs.
        /// </summary>
        public string codigo
        {
            get
            {
                return pcodigo;
            }
            set
            {
                pcodigo = value;
            }
        }

        public string nombre
        {
            get
            {
                return pnombre;
            }
            set
            {
                pnombre = value;
            }
        }

        public string descripcion
        {
            get
            {
                return pdescripcion;
            }
            set
            {
                pdescripcion = value;
            }
        }

        public double valor1
        {
            get
            {
                return pvalor1;
            }
            set
            {
                pvalor1 = value;
            }
        }

        public double valor2
        {
            get
            {
                return pvalor2;
            }
            set
            {
                pvalor2 = value;
            }
        }

        public double valor3
        {
            get
            {
                return pvalor3;
            }
            set
            {
                pvalor3 = value;
            }
        }

        public string tipo1
        {
            get
            {
                return ptipo1;
            }
            set
            {
                ptipo1 = value;
            }
        }


        public string tipo2
        {
            get
            {
                return ptipo2;
            }
            set
            {
                ptipo2 = value;
            }
        }

        public int codempresa
        {
            get
            {
                return pcodempresa;
            }
            set
            {
                pcodempresa = value;
            }
        }
        #endregion

        /// <summary>
        /// Leaves strings null and numbers zero, so properties should be set before Agregar. A null
        /// string still becomes '' in the SQL, because Escapar returns null and concatenating null
        /// yields an empty string.
        /// </summary>
        public Auxiliar()
        {
           

        }//fin constructor 

        /// <summary>
        /// Loads the row matching codigo, tipo1 and codempresa. When none matches, text fields
        /// become "" and numbers 0, so a caller can test codigo == "" to detect absence.
        /// </summary>
        public Auxiliar(string codigo, string tipo1, int codempresa)
        {
           
            DBDatos conectar = new DBDatos();
            DataRow datos = conectar.RegistroTabla("SELECT codigo,nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa FROM Auxiliar where codigo='" + Escapar(codigo) + "' and tipo1='" + Escapar(tipo1) + "' and codempresa=" + codempresa.ToString());
            // Set before the branch, so codempresa keeps the argument whether or not a row was
            // found.
            this.pcodempresa = codempresa;

            if (datos != null)
            {
                // codigo and tipo1 are copied from the arguments rather than read from the row.
                this.ptipo1 = tipo1;
                this.pcodigo = codigo;
                this.pnombre = datos["nombre"].ToString();
                this.pdescripcion = datos["descripcion"].ToString();
                // The column value is turned into text and parsed with the current culture. A NULL
                // column gives "", which makes double.Parse throw FormatException and aborts the
                // constructor.
                this.pvalor1 = double.Parse(datos["valor1"].ToString());
                this.pvalor2 = double.Parse(datos["valor2"].ToString());
                this.pvalor3 = double.Parse(datos["valor3"].ToString());
                this.ptipo2 = datos["tipo2"].ToString();
               
            }

            else
            {
                // Reset every field, so an instance reused after a failed lookup carries no stale
                // values.
                this.ptipo1 = "";
                this.pcodigo = "";
                this.pnombre = "";
                this.pdescripcion = "";
                this.pvalor1 = 0;
                this.pvalor2 = 0;
                this.pvalor3 = 0;
                this.ptipo2 = "";

            }//fin de la busqueda

        }//fin constructor 
        /// <summary>
        /// Same lookup as the three-argument constructor with an extra tipo2 filter; tipo2 is still
        /// read back from the row.
        /// </summary>
        public Auxiliar(string codigo, string tipo1,string tipo2, int codempresa)
        {
           
            DBDatos conectar = new DBDatos();
            DataRow datos = conectar.RegistroTabla("SELECT codigo,nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa FROM Auxiliar where codigo='" + Escapar(codigo) + "' and tipo1='" + Escapar(tipo1) + "' and tipo2='"+ Escapar(tipo2) + "' and codempresa=" + codempresa.ToString());
            this.pcodempresa = codempresa;

            if (datos != null)
            {
                this.ptipo1 = tipo1;
                this.pcodigo = codigo;
                this.pnombre = datos["nombre"].ToString();
                this.pdescripcion = datos["descripcion"].ToString();
                this.pvalor1 = double.Parse(datos["valor1"].ToString());
                this.pvalor2 = double.Parse(datos["valor2"].ToString());
                this.pvalor3 = double.Parse(datos["valor3"].ToString());
                this.ptipo2 = datos["tipo2"].ToString();

            }

            else
            {
                this.ptipo1 = "";
                this.pcodigo = "";
                this.pnombre = "";
                this.pdescripcion = "";
                this.pvalor1 = 0;
                this.pvalor2 = 0;
                this.pvalor3 = 0;
                this.ptipo2 = "";
            }//fin de la busqueda

        }//fin constructor 

        /// <summary>
        /// Adds a descripcion filter on top of codigo, tipo1, tipo2 and codempresa; descripcion is
        /// read back from the row.
        /// </summary>
        public Auxiliar(string codigo, string tipo1, string tipo2, string descripcion, int codempresa)
        {
            DBDatos conectar = new DBDatos();
            DataRow datos = conectar.RegistroTabla("SELECT codigo,nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa FROM Auxiliar where codigo='" + Escapar(codigo) + "' and tipo1='" + Escapar(tipo1) + "' and tipo2='" + Escapar(tipo2) + "' and descripcion='" + Escapar(descripcion) + "' and codempresa=" + codempresa.ToString());
            this.pcodempresa = codempresa;

            if (datos != null)
            {
                this.ptipo1 = tipo1;
                this.pcodigo = codigo;
                this.pnombre = datos["nombre"].ToString();
                this.pdescripcion = datos["descripcion"].ToString();
                this.pvalor1 = double.Parse(datos["valor1"].ToString());
                this.pvalor2 = double.Parse(datos["valor2"].ToString());
                this.pvalor3 = double.Parse(datos["valor3"].ToString());
                this.ptipo2 = datos["tipo2"].ToString();

            }

            else
            {
                this.ptipo1 = "";
                this.pcodigo = "";
                this.pnombre = "";
                this.pdescripcion = "";
                this.pvalor1 = 0;
                this.pvalor2 = 0;
                this.pvalor3 = 0;
                this.ptipo2 = "";
            }//fin de la busqueda
        }//fin constructor

        /// <summary>
        /// Counts the rows of one tipo1 for a company. count(*) yields 0 when nothing matches, so
        /// the result is 0 rather than an error.
        /// </summary>
        public int CantReg(string tipo1, int codempresa)
        {
            int registros;
            DBDatos conectar = new DBDatos();
            DataRow registro = conectar.RegistroTabla("select isnull(count(*),0) as cantreg FROM Auxiliar where tipo1='" + Escapar(tipo1) + "' and codempresa=" + codempresa.ToString());
            registros = int.Parse(registro["cantreg"].ToString());
            return registros;
        }

        /// <summary>
        /// True when at least one row has this key, e.g. a count of 1 returns true and 0 returns
        /// false.
        /// </summary>
        public bool ExisteReg(string codigo, string tipo1, int codempresa)
        {
            DBDatos conectar = new DBDatos();
            DataRow registro = conectar.RegistroTabla("select isnull(count(*),0) as cantreg FROM Auxiliar where codigo='" + Escapar(codigo) + "' and tipo1='" + Escapar(tipo1) + "' and codempresa=" + codempresa.ToString());
            if (int.Parse(registro["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }//fin ExisteReg

        /// <summary>
        /// Same existence check, but against ArqueoAux2, whose column is named tipo instead of
        /// tipo1.
        /// </summary>
        public bool ExisteRegPronosticos(string codigo, string tipo1, int codempresa)
        {
            DBDatos conectar = new DBDatos();
            DataRow registro = conectar.RegistroTabla("select COUNT(*) as cantreg from ArqueoAux2 where codigo='" + Escapar(codigo) + "' and tipo='" + Escapar(tipo1) + "' and codempresa=" + codempresa.ToString());
            if (int.Parse(registro["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }//fin ExisteRegPronosticos

        /// <summary>
        /// Returns all columns of every row of one tipo1 for a company, with no ordering.
        /// </summary>
        public DataTable ObtenerTodos(string tipo1, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("SELECT Codigo,Nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa  FROM Auxiliar where tipo1='" + Escapar(tipo1) + "' and codempresa=" + codempresa.ToString());

            return datos;
        }//fin ObtenerTodos

        /// <summary>
        /// SqlQuery is pasted raw between "where" and "codempresa=", so it must end with "and ".
        /// For example, "tipo1='X' and " with company 3 gives "where tipo1='X' and  codempresa=3
        /// order by codigo". An empty string filters by company only.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla(
                "SELECT codigo,nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa FROM Auxiliar where " + SqlQuery + " codempresa=" + codempresa.ToString() + " order by codigo");

            return datos;
        }//fin ObtenerTodosBusqueda

        /// <summary>
        /// Like ObtenerTodos with an exact tipo2 match; an empty tipo2 matches only rows whose
        /// tipo2 is empty.
        /// </summary>
        public DataTable ObtenerTodos2(string tipo1, string tipo2, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("SELECT Codigo,Nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa FROM Auxiliar where tipo1='" + Escapar(tipo1) + "' and tipo2='" + Escapar(tipo2) + "' and codempresa=" + codempresa.ToString());

            return datos;
        }//fin ObtenerTodos2

        /// <summary>
        /// Exact match on descripcion, tipo1 and tipo2 within a company.
        /// </summary>
        public DataTable ObtenerTodos3(string descripcion, string tipo1, string tipo2, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("SELECT Codigo,Nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa FROM Auxiliar where descripcion='" + Escapar(descripcion) + "' and tipo1='" + Escapar(tipo1) + "' and tipo2='" + Escapar(tipo2) + "' and codempresa=" + codempresa.ToString());

            return datos;
        }//fin ObtenerTodos3

         

        /// <summary>
        /// Returns only Codigo and Nombre, the value and text columns a combo box binds to.
        /// </summary>
        public DataTable Cbo1(string tipo1, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("SELECT Codigo,Nombre FROM Auxiliar where tipo1='" + Escapar(tipo1) + "' and codempresa=" + codempresa.ToString());

            return datos;
        }//fin Cbo1

        /// <summary>
        /// Calls the stored procedure spAuxiliarContable with tipo1 and codempresa as positional
        /// arguments; the returned columns depend on that procedure.
        /// </summary>
        public DataTable CboAuxContable(string tipo1, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("exec spAuxiliarContable '" + Escapar(tipo1) + "'," + codempresa.ToString());

            return datos;
        }//fin CboAuxContable

        /// <summary>
        /// Aliases codpais as Codigo so the table has the same column names as the Auxiliar combo
        /// lists.
        /// </summary>
        public DataTable CboPaises()
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("SELECT codpais as Codigo,Nombre FROM RhPais ");

            return datos;
        }//fin CboPaises

        /// <summary>
        /// Runs the same RhPais query as CboPaises.
        /// </summary>
        public DataTable ObtenerDestinos()
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("SELECT codpais as Codigo,Nombre FROM RhPais ");

            return datos;
        }//fin ObtenerDestinos

        public DataTable Cbo2(string tipo1, string tipo2, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("declare @tipo_2 varchar(90) ='" + Escapar(tipo2) + "' SELECT Codigo,Nombre FROM Auxiliar where tipo1='" + Escapar(tipo1) + "' and (@tipo_2='' or tipo2=@tipo_2) and codempresa=" + codempresa.ToString());
            return datos;
        }//fin Cbo2

        /// <summary>
        /// descripcion and tipo2 are optional in the same way as in Cbo2. Provincia comes from
        /// another Auxiliar row of the same company with tipo1 'PROV' whose codigo equals this
        /// row's descripcion; top 1 picks one such row, and the column is NULL when none exists.
        /// </summary>
        public DataTable Cbo3(string descripcion, string tipo1, string tipo2, int codempresa)
        {
            DataTable datos;

            DBDatos conectar = new DBDatos();
            datos = conectar.DatosTabla("declare @descripcion varchar(90) ='" + Escapar(descripcion) + "',@tipo2_ varchar(90) ='" + Escapar(tipo2) + "'" +
                "SELECT Codigo,Nombre,(select top 1 aux.nombre from Auxiliar aux where aux.codempresa=auxiliar.codempresa and auxiliar.descripcion=aux.codigo and aux.tipo1='PROV') as Provincia " +
                "FROM Auxiliar where (@descripcion='' or descripcion=@descripcion) and tipo1='" + Escapar(tipo1) + "' and (@tipo2_='' or tipo2=@tipo2_) and codempresa=" + codempresa.ToString());
            return datos;
        }//fin Cbo3

        /// <summary>
        /// Inserts the current field values as a new row. Any duplicate-key or constraint error
        /// comes from ActualizarTabla.
        /// </summary>
        public void Agregar()
        {

            DBDatos conectar = new DBDatos();
            // double.ToString uses the current culture, so 1.5 may come out as "1,5". Replacing
            // the comma turns it into "1.5", which SQL reads as a number.
            String SQLString = "INSERT INTO dbo.Auxiliar (codigo,nombre,descripcion,valor1,valor2,valor3,tipo1,tipo2,codempresa) VALUES ('" + Escapar(this.pcodigo) + "','" + Escapar(this.pnombre) + "','" + Escapar(this.pdescripcion) + "'," + this.pvalor1.ToString().Replace(",", ".") + "," + this.pvalor2.ToString().Replace(",", ".") + "," + this.pvalor3.ToString().Replace(",", ".") + ",'" + Escapar(this.ptipo1) + "','" + Escapar(this.ptipo2) + "'," + this.pcodempresa.ToString() + ")";
            conectar.ActualizarTabla(SQLString);

        }//fin Agregar

        /// <summary>
        /// Updates the row whose key equals the current codigo, tipo1 and codempresa.
        /// </summary>
        public void Modificar()
        {
            DBDatos conectar = new DBDatos();
            // The WHERE clause uses the same fields that SET assigns, so changing codigo, tipo1 or
            // codempresa on the object makes the statement look for a row under the new key, not
            // the old one.
            string SQLString = "UPDATE Auxiliar SET codigo = '" + Escapar(this.pcodigo) + "' ,nombre = '" + Escapar(this.pnombre) + "' ,descripcion = '" + Escapar(this.pdescripcion) + "' ,valor1 = " + this.pvalor1.ToString().Replace(",", ".") + " ,valor2 = " + this.pvalor2.ToString().Replace(",", ".") + " ,valor3 = " + this.pvalor3.ToString().Replace(",", ".") + " ,tipo1 = '" + Escapar(this.ptipo1) + "' ,tipo2 = '" + Escapar(this.ptipo2) + "' ,codempresa = " + this.pcodempresa.ToString() + " WHERE  codigo='" + Escapar(this.pcodigo) + "' and tipo1='" + Escapar(this.ptipo1) + "' and codempresa=" + this.pcodempresa.ToString();
            conectar.ActualizarTabla(SQLString);

        }//fin Modificar

        /// <summary>
        /// Deletes by the given key, not by the instance fields; a key that matches nothing deletes
        /// nothing.
        /// </summary>
        public void Eliminar(string codigo, string tipo1, int codempresa)
        {

            DBDatos conectar = new DBDatos();
            string SQLString = "Delete Auxiliar where codigo='" + Escapar(codigo) + "' and tipo1='" + Escapar(tipo1) + "' and codempresa=" + codempresa.ToString();
            conectar.ActualizarTabla(SQLString);

        }//fin Eliminar

        /// <summary>
        /// Returns the codigo from the row RegistroTabla gives back for this tipo1 sorted
        /// descending, or "0" when the company has no rows of that tipo1.
        /// </summary>
        public string ObtenerUltnum(string tipo1, int codempresa)
        {
            DBDatos conectar = new DBDatos();
            DataRow datos = conectar.RegistroTabla("select codigo from Auxiliar where tipo1='" + Escapar(tipo1) + "' and codempresa= " + codempresa.ToString() + " order by codigo desc");
            if (datos == null)
            {
                return "0";
            }
            else
            {
                // Column index 0 is codigo, the only column selected.
                return datos[0].ToString();
            }
        }//fin ObtenerUltnum

        /// <summary>
        /// Doubles each single quote so the value fits inside a SQL string literal, e.g. a'b
        /// becomes a''b; null is passed through as null.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }








    }//fin clase
}
