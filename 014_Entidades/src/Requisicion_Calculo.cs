/*
 * Maps the Requisicion_Calculo table to a record whose values are all strings, and runs its SQL
 * through DBDatos. RegistroTabla handles single-row reads and counts, and ActualizarTabla handles
 * the insert and the delete. Callers fill the properties by hand or through the one-argument
 * constructor, then call Agregar to write them as one row. Text parameters pass through SqlTexto
 * before they are spliced into the SQL. Every column value is held and written as text, including
 * numeric-looking ones such as stock or total.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;

namespace Entidades
{
    public class Requisicion_Calculo
    {
        /// <summary>
        /// Backing fields for the public properties; each holds a column value as text, exactly as
        /// it was read or set.
        /// </summary>
        string pcodarticulo;
        string pcodmedida;
        string prequerido;
        string pcob2;
        string pcodfabricante;
        string pcotizacion;
        string ppaquete;
        string ptotalmasiva;
        string pstock;
        string pmedia;
        string pcob1;
        string pduv;
        string pcodproveedor1;
        string pcodproveedor2;
        string ptotal;

        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }

        public string requerido
        {
            get { return prequerido; }
            set { prequerido = value; }
        }

        public string cob2
        {
            get { return pcob2; }
            set { pcob2 = value; }
        }

        public string codfabricante
        {
            get { return pcodfabricante; }
            set { pcodfabricante = value; }
        }

        public string cotizacion
        {
            get { return pcotizacion; }
            set { pcotizacion = value; }
        }

        public string paquete
        {
            get { return ppaquete; }
            set { ppaquete = value; }
        }

        public string totalmasiva
        {
            get { return ptotalmasiva; }
            set { ptotalmasiva = value; }
        }

        public string stock
        {
            get { return pstock; }
            set { pstock = value; }
        }

        public string media
        {
            get { return pmedia; }
            set { pmedia = value; }
        }

        public string cob1
        {
            get { return pcob1; }
            set { pcob1 = value; }
        }

        public string duv
        {
            get { return pduv; }
            set { pduv = value; }
        }

        public string codproveedor1
        {
            get { return pcodproveedor1; }
            set { pcodproveedor1 = value; }
        }

        public string codproveedor2
        {
            get { return pcodproveedor2; }
            set { pcodproveedor2 = value; }
        }

        public string total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }

        

        /// <summary>
        /// Leaves every field null; Agregar still works because SqlTexto turns null into an empty
        /// literal.
        /// </summary>
        public Requisicion_Calculo()
        {
        }

        /// <summary>
        /// Loads the row that RegistroTabla returns for an unfiltered select of the whole table.
        /// The query names extra columns such as clase and ubicacion, but only the fifteen columns
        /// that have a backing field are copied.
        /// </summary>
        public Requisicion_Calculo(string noasignar)
        {
            DBDatos cnn = new DBDatos();
            DataRow drw = cnn.RegistroTabla("SELECT codarticulo,codmedida,requerido,cob2,codfabricante,cotizacion, paquete,totalmasiva,stock,media,cob1,duv,codproveedor1,codproveedor2,codproveedor2gasto,codproveedor2acumulada,clase, codempresa,ubicacion,total FROM Requisicion_Calculo");
            // When no row comes back, every field is set to an empty string rather than left null.
            if (drw != null)
            {
                // ToString on a database null yields an empty string, so null columns read as "".
                pcodarticulo = drw["codarticulo"].ToString();
                pcodmedida = drw["codmedida"].ToString();
                prequerido = drw["requerido"].ToString();
                pcob2 = drw["cob2"].ToString();
                pcodfabricante = drw["codfabricante"].ToString();
                pcotizacion = drw["cotizacion"].ToString();
                ppaquete = drw["paquete"].ToString();
                ptotalmasiva = drw["totalmasiva"].ToString();
                pstock = drw["stock"].ToString();
                pmedia = drw["media"].ToString();
                pcob1 = drw["cob1"].ToString();
                pduv = drw["duv"].ToString();
                pcodproveedor1 = drw["codproveedor1"].ToString();
                pcodproveedor2 = drw["codproveedor2"].ToString();
                ptotal = drw["total"].ToString();
                
            }
            else
            {
                pcodarticulo = "";
                pcodmedida = "";
                prequerido = "";
                pcob2 = "";
                pcodfabricante = "";
                pcotizacion = "";
                ppaquete = "";
                ptotalmasiva = "";     
                pstock = "";
                pmedia = "";
                pcob1 = "";
                pduv = "";
                pcodproveedor1 = "";
                pcodproveedor2 = "";
                ptotal = "";
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// a'b becomes a''b. Null becomes an empty string.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Counts all rows of the table through isnull(count(*),0) and parses the cantreg column,
        /// giving 0 on an empty table.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            return int.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg from Requisicion_Calculo ")["cantreg"].ToString());
        }

        /// <summary>
        /// True when at least one row matches both the escaped article code and the company number.
        /// codempresa is an int, so it goes into the SQL unquoted.
        /// </summary>
        public bool ExisteReg(string codarticulo, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            if (int.Parse(cnn.RegistroTabla("select isnull(count(*),0) as cantreg from Requisicion_Calculo where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0) { return true; } else { return false; }
        }

        /// <summary>
        /// Inserts one row from the current fields, each written as a quoted text literal whatever
        /// the column type.
        /// </summary>
        public void Agregar()
        {
            DBDatos cnn = new DBDatos();
            // Every field, codmedida included, is escaped through SqlTexto, so an unset field
            // becomes an empty literal.
            string sinst = "insert into Requisicion_Calculo(codarticulo,codmedida,requerido,cob2,codfabricante,cotizacion,paquete,totalmasiva,stock,media,cob1,duv,codproveedor1,codproveedor2,total) values('" + SqlTexto(pcodarticulo) + "','" + SqlTexto(pcodmedida) + "','" + SqlTexto(prequerido) + "','" + SqlTexto(pcob2) + "','" + SqlTexto(pcodfabricante) + "','" + SqlTexto(pcotizacion) + "','" + SqlTexto(ppaquete) + "','" + SqlTexto(ptotalmasiva) + "','" + SqlTexto(pstock) + "','" + SqlTexto(pmedia) + "','" + SqlTexto(pcob1) + "','" + SqlTexto(pduv) + "','" + SqlTexto(pcodproveedor1) + "','" + SqlTexto(pcodproveedor2) + "','" + SqlTexto(ptotal) + "')";
            cnn.ActualizarTabla(sinst);
        }

        /// <summary>
        /// Runs a Delete with no where clause, so every row of Requisicion_Calculo is removed.
        /// </summary>
        public void Eliminar()
        {
            DBDatos cnn = new DBDatos();
            string ssent = "Delete Requisicion_Calculo ";
            cnn.ActualizarTabla(ssent);
        }
    }
}
