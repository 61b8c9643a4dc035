/*
 * Holds a company's settings for the sales-average calculation: number of months, start and end
 * dates, an active flag, and a minimum and maximum month. The fields are public as well as exposed
 * through properties. Agregar inserts one row and Modificar overwrites every row of the company,
 * so ExisteReg lets a caller choose between them.
 */
using DBAccess;
using System;

namespace Entidades
{
    public class CalculoPromediodeVentas
    {
        public Int32 pcodempresa;
        public Int32 pnmeses;
        public DateTime pfechain;
        public DateTime pfechafn;
        public Int32 pactivo;
        public Int32 pmesminimo;
        public Int32 pmesmaximo;

        public Int32 codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public Int32 nmeses
        {
            get { return pnmeses; }
            set { pnmeses = value; }
        }
        public DateTime fechain
        {
            get { return pfechain; }
            set { pfechain = value; }
        }
        public DateTime fechafn
        {
            get { return pfechafn; }
            set { pfechafn = value; }
        }
        public Int32 activo
        {
            get { return pactivo; }
            set { pactivo = value; }
        }
        public Int32 mesminimo
        {
            get { return pmesminimo; }
            set { pmesminimo = value; }
        }
        public Int32 mesmaximo
        {
            get { return pmesmaximo; }
            set { pmesmaximo = value; }
        }

        public CalculoPromediodeVentas()
        {           
        }
        public void Agregar()
        {
            DBDatos db = new DBDatos();
            // nmeses is sent as a quoted literal. The dates become quoted eight-digit
            // year-month-day text through the yyyyMMdd format, so the text does not depend on the
            // culture's date format.
            string sql = "insert into CalculoPromediodeVentas(nmeses,fechain,fechafn,activo,mesminimo,mesmaximo,codempresa) " +
            "values('" + pnmeses.ToString() + "','" + fechain.ToString("yyyyMMdd") + "','" + fechafn.ToString("yyyyMMdd") + "'," + pactivo.ToString() + ", " + pmesminimo.ToString() + "," + pmesmaximo.ToString() + "," + pcodempresa.ToString() + ")";
            db.ActualizarTabla(sql);
        }
        public void Modificar()
        {
            DBDatos db = new DBDatos();
            // The WHERE clause filters only on codempresa, so every row of that company gets the
            // same values. The dates use the same yyyyMMdd text as in Agregar.
            string sql = "update CalculoPromediodeVentas set nmeses='" + pnmeses.ToString() +
                "',fechain='" + pfechain.ToString("yyyyMMdd") +
                "',fechafn='" + pfechafn.ToString("yyyyMMdd") +
                "',activo=" + pactivo.ToString() +
                ",mesminimo= " + pmesminimo.ToString() +
                ",mesmaximo=" + pmesmaximo.ToString() +

                " where codempresa=" + pcodempresa.ToString() + " ";
            db.ActualizarTabla(sql);
        }
        public bool ExisteReg(int codempresa)
        {
            DBDatos db = new DBDatos();
            // count(*) is never null, so isnull just keeps 0. The method checks the codempresa
            // argument, not the object's field, and returns true for one or more rows.
            if (int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM CalculoPromediodeVentas where codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

    }
}
