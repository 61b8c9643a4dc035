/*
 * Holds the quality codes of one item for one company, as stored in the ArticuloCualidades table:
 * six text codes and four integer codes. The two-argument constructor reads the row through
 * DBDatos.RegistroTabla, or falls back to default values when none is found. Agregar inserts the
 * current field values as a new row, and Modificar rewrites the quality columns of the row
 * matching codarticulo and codempresa. Every text value passes through Texto before it is spliced
 * into the SQL text. Each method creates its own DBDatos, and the only shared state is the
 * object's fields.
 */
using DBAccess;
using System;


namespace Entidades
{
    public class ArticuloCualidades
    {     
        /// <summary>
        /// pcodarticulo and pcodempresa together select the row: Modificar uses them only in its
        /// WHERE clause, so changing them points the update at a different row instead of renaming
        /// it.
        /// </summary>
        private string pcodarticulo;
        private string pcodcualidad1;
        private string pcodcualidad2;
        private string pcodcualidad3;
        private string pcodcualidad4;
        private string pcodcualidad5;
        private string pcodcualidad6;
        /// <summary>
        /// Codes 7 to 10 are integers and are written unquoted in the SQL. When they are loaded,
        /// they go through Int32.Parse, so a column value whose text is not a whole number throws
        /// FormatException.
        /// </summary>
        private int pcodcualidad7;
        private int pcodcualidad8;
        private int pcodcualidad9;
        private int pcodcualidad10;
        private int pcodempresa;

        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        public string codcualidad1
        {
            get { return pcodcualidad1; }
            set { pcodcualidad1 = value; }
        }
        public string codcualidad2
        {
            get { return pcodcualidad2; }
            set { pcodcualidad2 = value; }
        }
        public string codcualidad3
        {
            get { return pcodcualidad3; }
            set { pcodcualidad3 = value; }
        }
        public string codcualidad4
        {
            get { return pcodcualidad4; }
            set { pcodcualidad4 = value; }
        }
        public string codcualidad5
        {
            get { return pcodcualidad5; }
            set { pcodcualidad5 = value; }
        }
        public string codcualidad6
        {
            get { return pcodcualidad6; }
            set { pcodcualidad6 = value; }
        }
        public int codcualidad7
        {
            get { return pcodcualidad7; }
            set { pcodcualidad7 = value; }
        }
        public int codcualidad8
        {
            get { return pcodcualidad8; }
            set { pcodcualidad8 = value; }
        }
        public int codcualidad9
        {
            get { return pcodcualidad9; }
            set { pcodcualidad9 = value; }
        }
        public int codcualidad10
        {
            get { return pcodcualidad10; }
            set { pcodcualidad10 = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public ArticuloCualidades()
        {           
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside its quoted SQL literal, for example
        /// O'Neil becomes O''Neil. A null stays null, and concatenating null gives an empty string,
        /// so '' is written.
        /// </summary>
        private static string Texto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Loads the item's row for this company. If there is no row, it builds an empty object
        /// with only codarticulo and codempresa set.
        /// </summary>
        public ArticuloCualidades(string codarticulo, int codempresa)
        {
            DBDatos dB = new DBDatos();
            // The key is the escaped item code in quotes plus the company number unquoted.
            // RegistroTabla yields one row or null, and null selects the defaults path below.
            System.Data.DataRow dr = dB.RegistroTabla("SELECT codarticulo,codcualidad1,codcualidad2,codcualidad3,codcualidad4,codcualidad5,codcualidad6,codcualidad7,codcualidad8,codcualidad9,codcualidad10,codempresa FROM ArticuloCualidades where codarticulo='" + Texto(codarticulo) + "' and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                pcodarticulo = dr["codarticulo"].ToString();
                pcodcualidad1 = dr["codcualidad1"].ToString();
                pcodcualidad2 = dr["codcualidad2"].ToString();
                pcodcualidad3 = dr["codcualidad3"].ToString();
                pcodcualidad4 = dr["codcualidad4"].ToString();
                pcodcualidad5 = dr["codcualidad5"].ToString();
                pcodcualidad6 = dr["codcualidad6"].ToString();
                // ToString on the column value and then Int32.Parse throws if the text is not a
                // whole number.
                pcodcualidad7 = Int32.Parse(dr["codcualidad7"].ToString());
                pcodcualidad8 = Int32.Parse(dr["codcualidad8"].ToString());
                pcodcualidad9 = Int32.Parse(dr["codcualidad9"].ToString());
                pcodcualidad10 = Int32.Parse(dr["codcualidad10"].ToString());
                pcodempresa = Int32.Parse(dr["codempresa"].ToString());
                // Returning here keeps the defaults below from overwriting the values just loaded.
                return;
            }

            //crear el objeto vacío
            pcodarticulo = codarticulo;
            // The defaults are empty strings and zeros rather than nulls, so the getters of a new
            // object return "" and 0.
            pcodcualidad1 = "";
            pcodcualidad2 = "";
            pcodcualidad3 = "";
            pcodcualidad4 = "";
            pcodcualidad5 = "";
            pcodcualidad6 = "";
            pcodcualidad7 = 0;
            pcodcualidad8 = 0;
            pcodcualidad9 = 0;
            pcodcualidad10 = 0;
            // In the empty object, codempresa takes the codempresa argument, so Agregar writes the
            // row under the requested company.
            pcodempresa = codempresa;
        }

        /// <summary>
        /// Inserts without first checking whether the key already exists, so calling it on a loaded
        /// object depends on the table's constraints for what happens.
        /// </summary>
        public void Agregar()
        {
            DBDatos db = new DBDatos();
            // The Replace of "," on the integers has no effect on whole numbers.
            string sql = "insert into ArticuloCualidades(codarticulo,codcualidad1,codcualidad2,codcualidad3,codcualidad4,codcualidad5,codcualidad6,codcualidad7,codcualidad8,codcualidad9,codcualidad10,codempresa) " +
                    "values('" + Texto(pcodarticulo) + "','" + Texto(pcodcualidad1) + "','" + Texto(pcodcualidad2) + "','" + Texto(pcodcualidad3) + "','" + Texto(pcodcualidad4) + "','" + Texto(pcodcualidad5) + "','" + Texto(pcodcualidad6) + "'," +
                    "" + pcodcualidad7.ToString().Replace(",", ".") + "," + pcodcualidad8.ToString().Replace(",", ".") + "," + pcodcualidad9.ToString().Replace(",", ".") + "," + pcodcualidad10.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ")";

            db.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            DBDatos db = new DBDatos();
            // The SET list leaves out codarticulo and codempresa because they form the WHERE key.
            // If no row has that key, the statement matches zero rows.
            string sql = "update ArticuloCualidades set codcualidad1='" + Texto(pcodcualidad1) + "', codcualidad2 = '" + Texto(pcodcualidad2) + "', codcualidad3='" + Texto(pcodcualidad3) + "',codcualidad4 = '" + Texto(pcodcualidad4) + "', codcualidad5 = '" + Texto(pcodcualidad5) + "', codcualidad6 = '" + Texto(pcodcualidad6) + "',codcualidad7 = " + pcodcualidad7.ToString() + ", codcualidad8 = " + pcodcualidad8.ToString() + ", codcualidad9 = " + pcodcualidad9.ToString() + ", codcualidad10 = " + pcodcualidad10.ToString() +
                    " where codarticulo='" + Texto(pcodarticulo) + "' and codempresa=" + pcodempresa.ToString();
            db.ActualizarTabla(sql);
        }
    }


}
