/*
 * Holds one ProveedorAux row and moves it to and from the database as SQL text run by DBDatos,
 * doubling apostrophes in each quoted string. Dates are written as eight-digit year-month-day
 * literals, and valido is written as a bare integer. ObtenerTodos, ExisteRegistro and
 * ValidarAcuerdo take everything from their arguments and ignore the fields.
 */
using DBAccess;
using System;
using System.Data;

namespace Entidades
{
    /// <summary>
    /// Supplier agreement record. The constructor and Eliminar address rows by
    /// codproveedor and codempresa, while Modificar and ValidarAcuerdo work per detalle and tipo.
    /// </summary>
    public class ProveedorAux
    {
        private string pcodproveedor;
        private int pcodempresa;
        private string pdetalle;
        private string pinstitucion;
        private string ptipo;
        /// <summary>
        /// Used as a flag: ValidarAcuerdo sets it to 1 on the chosen agreement and to 0 on the
        /// others.
        /// </summary>
        private int pvalido;
        private DateTime pdesde;
        private DateTime phasta;

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string detalle
        {
            get { return pdetalle; }
            set { pdetalle = value; }
        }

        public string institucion
        {
            get { return pinstitucion; }
            set { pinstitucion = value; }
        }

        public string tipo
        {
            get { return ptipo; }
            set { ptipo = value; }
        }

        public int valido
        {
            get { return pvalido; }
            set { pvalido = value; }
        }

        public DateTime desde
        {
            get { return pdesde; }
            set { pdesde = value; }
        }

        public DateTime hasta
        {
            get { return phasta; }
            set { phasta = value; }
        }

        // Constructor por defecto
        public ProveedorAux()
        {
        }

        // Constructor sobrecargado
        public ProveedorAux(string codproveedor, int codempresa)
        {
            // When a row is found, every field is filled from it. Otherwise the strings become
            // empty, the dates become DateTime.MinValue and valido becomes 0, and only codempresa
            // keeps the argument, so an empty codproveedor marks a miss.
            DBDatos db = new DBDatos();
            DataRow row = db.RegistroTabla($"SELECT codproveedor, codempresa, detalle, desde, hasta, institucion, tipo, valido "+
                                            $" FROM ProveedorAux WHERE codproveedor='{codproveedor?.Replace("'", "''")}' AND codempresa={codempresa}");

            if (row != null)
            {
                this.pcodproveedor = row["codproveedor"].ToString();
                this.pcodempresa  = Convert.ToInt32(row["codempresa"]);
                this.pdetalle     = row["detalle"].ToString();
                this.ptipo        = row["tipo"].ToString();
                this.pvalido      = Convert.ToInt32(row["valido"].ToString());
                this.pinstitucion = row["institucion"].ToString();
                this.pdesde       = Convert.ToDateTime(row["desde"]);
                this.phasta       = Convert.ToDateTime(row["hasta"]);
            }
            else
            {
                this.pcodproveedor  = "";
                this.pcodempresa    = codempresa;
                this.pdetalle      = "";
                this.pinstitucion  = "";
                this.ptipo   = "";
                this.pvalido = 0;
                this.pdesde       = DateTime.MinValue;
                this.phasta       = DateTime.MinValue;
            }
        }

        // Método para agregar un registro a la base de datos
        public void Agregar()
        {
            DBDatos db = new DBDatos();
            // detalle is used without a null check, so it must be set before Agregar is called.
            // The other strings may be null; interpolating null yields an empty literal.
            string sql = "INSERT INTO ProveedorAux (codproveedor, codempresa, detalle, desde, hasta, institucion, tipo, valido) " +
                         $"VALUES ('{pcodproveedor?.Replace("'", "''")}', {pcodempresa}, '{pdetalle.Replace("'", "''")}', " +
                         $"'{this.pdesde:yyyyMMdd}', " + $"'{this.phasta:yyyyMMdd}', " +
                         $"'{this.pinstitucion?.Replace("'", "''")}','{this.ptipo?.Replace("'", "''")}'," +
                         $"{this.pvalido})";
            db.ActualizarTabla(sql);
        }

        // Método para modificar un registro en la base de datos
        public void Modificar()
        {
            DBDatos db = new DBDatos();
            // The WHERE clause matches on the same detalle and tipo that the statement sets, so
            // those two columns keep their values and only desde, hasta, institucion and valido
            // actually change on the matched rows. detalle must not be null.
            string sql = $"UPDATE ProveedorAux SET detalle='{pdetalle.Replace("'", "''")}', desde='{this.pdesde:yyyyMMdd}'," +
                         $" hasta='{this.phasta:yyyyMMdd}', " +
                         $" institucion='{this.pinstitucion?.Replace("'", "''")}',  tipo='{this.ptipo?.Replace("'", "''")}', " +
                         $" valido={this.pvalido} " +
                         $"WHERE codproveedor='{pcodproveedor?.Replace("'", "''")}' AND codempresa={pcodempresa} " +
                         $"AND detalle='{pdetalle.Replace("'", "''")}' AND tipo='{this.ptipo?.Replace("'", "''")}'";
            db.ActualizarTabla(sql);
        }
        // Método para Validar acuerdo
        public void ValidarAcuerdo(string acuerdo, string tipo, string codproveedor, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Both UPDATEs go in one batch. Rows of this supplier, company and tipo whose detalle
            // equals acuerdo get valido 1, and every other detalle of that tipo gets 0. For
            // example, with agreements A and B of one tipo and acuerdo A, A becomes 1 and B
            // becomes 0, and rows of other tipos are untouched.
            string sql = $"UPDATE ProveedorAux SET valido=1 WHERE detalle='{acuerdo?.Replace("'", "''")}' AND codempresa={codempresa} and tipo='{tipo?.Replace("'", "''")}' and codproveedor='{codproveedor?.Replace("'", "''")}' " +
                $"UPDATE ProveedorAux SET valido=0 WHERE detalle<>'{acuerdo?.Replace("'", "''")}' AND codempresa={codempresa} and tipo='{tipo?.Replace("'", "''")}' and codproveedor='{codproveedor?.Replace("'", "''")}' ";
            db.ActualizarTabla(sql);
        }
        // Método para eliminar un registro de la base de datos
        public void Eliminar()
        {
            DBDatos db = new DBDatos();
            // Deletes every row of the supplier in the company, whatever its detalle and tipo.
            string sql = $"DELETE FROM ProveedorAux WHERE codproveedor='{pcodproveedor?.Replace("'", "''")}' AND codempresa={pcodempresa}";
            db.ActualizarTabla(sql);
        }

        public DataTable ObtenerTodos(string codproveedor, string tipo, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // The result columns are Detalle, Desde, Hasta, Institucion and tipo; valido and the
            // key columns are not returned.
            string sql = "SELECT Detalle, Desde, Hasta, Institucion,tipo FROM ProveedorAux WHERE "+
                $"codempresa={codempresa} and codproveedor='{codproveedor?.Replace("'", "''")}' "+
                $"and tipo='{tipo?.Replace("'", "''")}' ";
            return datos.DatosTabla(sql);
        }

        public bool ExisteRegistro(string codproveedor, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // COUNT(*) yields one row even when nothing matches, so dr is read without a null
            // check, and a count of 0 gives false.
            DataRow dr = datos.RegistroTabla($"SELECT COUNT(*) AS cnt FROM ProveedorAux WHERE codproveedor='{codproveedor?.Replace("'", "''")}' AND codempresa={codempresa}");
            return Convert.ToInt32(dr["cnt"]) > 0;
        }
    }
}
