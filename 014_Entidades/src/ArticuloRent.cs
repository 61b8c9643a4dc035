/*
 * Holds ten double values, renta1 to renta10, for one company. The parameterless constructor
 * leaves them all at 0. The int constructor fills them from the ArticuloRent row for that
 * codempresa through DBDatos.RegistroTabla, and sets all ten to 0 when no row comes back. Nothing
 * in this class writes the values back to the table.
 */
using System;

using DBAccess;
using System.Data;
using ClosedXML.Excel;
namespace Entidades
{
    public class ArticuloRent
    {
        #region DECLARACION
        /// <summary>
        /// Backing fields for renta1 to renta10. Setting a property changes only this object, not
        /// the database.
        /// </summary>
        private double prenta1;
        private double prenta2;
        private double prenta3;
        private double prenta4;
        private double prenta5;
        private double prenta6;
        private double prenta7;
        private double prenta8;
        private double prenta9;
        private double prenta10;
        #endregion

        #region Campos

        /// <summary>
        /// Representa la propiedad renta1
        /// </summary>
        public double renta1
        {
            set { prenta1 = value; }
            get { return prenta1; }

        }

        /// <summary>
        /// Representa la propiedad renta2
        /// </summary>
        public double renta2
        {
            set { prenta2 = value; }
            get { return prenta2; }

        }
        /// <summary>
        /// Representa la propiedad renta3
        /// </summary>
        public double renta3
        {
            set { prenta3 = value; }
            get { return prenta3; }

        }

        /// <summary>
        /// Representa la propiedad renta4
        /// </summary>
        public double renta4
        {
            set { prenta4 = value; }
            get { return prenta4; }

        }
        /// <summary>
        /// Representa la propiedad renta5
        /// </summary>
        public double renta5
        {
            set { prenta5 = value; }
            get { return prenta5; }

        }


        /// <summary>
        /// Representa la propiedad renta6
        /// </summary>
        public double renta6
        {
            set { prenta6 = value; }
            get { return prenta6; }

        }

        /// <summary>
        /// Representa la propiedad renta7
        /// </summary>
        public double renta7
        {
            set { prenta7 = value; }
            get { return prenta7; }

        }
        /// <summary>
        /// Representa la propiedad renta8
        /// </summary>
        public double renta8
        {
            set { prenta8 = value; }
            get { return prenta8; }

        }

        /// <summary>
        /// Representa la propiedad renta9
        /// </summary>
        public double renta9
        {
            set { prenta9 = value; }
            get { return prenta9; }

        }
        /// <summary>
        /// Representa la propiedad renta10
        /// </summary>
        public double renta10
        {
            set { prenta10 = value; }
            get { return prenta10; }

        }

        #endregion
        /// <summary>
        /// Leaves all ten values at the double default of 0 and never touches the database.
        /// </summary>
        public ArticuloRent() { }

        /// <summary>
        /// Dado el codempresa, carga las rentas
        /// </summary>
        public ArticuloRent(int codempresa)
        {

            DBDatos db = new DBDatos();

            // The column names in this select must match the names read by reg[...] below.
            // Renaming one side alone makes the indexer throw.
            DataRow reg = db.RegistroTabla("SELECT renta1" +
                ",renta2" +
                ",renta3" +
                ",renta4" +
                ",renta5" +
                ",renta6" +
                ",renta7" +
                ",renta8" +
                ",renta9" +
                ",renta10 FROM ArticuloRent where codempresa=" + codempresa.ToString());
            // Each cell is converted to text and parsed with the current culture, so the decimal
            // separator matches on both steps. A NULL column becomes an empty string, which
            // Double.Parse rejects with a FormatException.
            if (reg != null)
            {
                this.prenta1 = Double.Parse(reg["renta1"].ToString());
                this.prenta2 = Double.Parse(reg["renta2"].ToString());
                this.prenta3 = Double.Parse(reg["renta3"].ToString());
                this.prenta4 = Double.Parse(reg["renta4"].ToString());
                this.prenta5 = Double.Parse(reg["renta5"].ToString());
                this.prenta6 = Double.Parse(reg["renta6"].ToString());
                this.prenta7 = Double.Parse(reg["renta7"].ToString());
                this.prenta8 = Double.Parse(reg["renta8"].ToString());
                this.prenta9 = Double.Parse(reg["renta9"].ToString());
                this.prenta10 = Double.Parse(reg["renta10"].ToString());
            }
            else
            {
                // These are the values a new instance already has, so a company with no row reads
                // as all zeros.
                this.prenta1 = 0;
                this.prenta2 = 0;
                this.prenta3 = 0;
                this.prenta4 = 0;
                this.prenta5 = 0;
                this.prenta6 = 0;
                this.prenta7 = 0;
                this.prenta8 = 0;
                this.prenta9 = 0;
                this.prenta10 = 0;
            }
        }
    }
}
