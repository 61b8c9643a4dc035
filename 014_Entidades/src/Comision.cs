/*
 * Reads and writes commission rates stored per seller code, company and date in the Comision
 * table, and looks up a rate through the database function FTasaComision. Every method creates its
 * own DBDatos and builds the SQL text inline, passing strings through Texto and dates as yyyyMMdd.
 * Agregar takes its values from the properties set beforehand, while the other methods take theirs
 * as arguments.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DBAccess;

namespace Entidades
{
    public class Comision
    {
        private DateTime pfecha;
        private double ptasa;
        private string pcodvendedor;
        private int pcodempresa;

        public DateTime fecha { get => pfecha; set => pfecha = value; }
        public double tasa { get => ptasa; set => ptasa = value; }
        public string codvendedor { get => pcodvendedor; set => pcodvendedor = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public Comision()
        {
        }

        /// <summary>
        /// Returns an empty string for null and doubles each single quote so the value can sit
        /// between quotes in the SQL text, e.g. O'Neil becomes O''Neil.
        /// </summary>
        private static string Texto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        public DataTable ObtenerTodos(string codvendedor, int codempresa)
        {
            DBDatos operacion = new DBDatos();

            return operacion.DatosTabla("select " +
                " codvendedor,tasa,fecha " +
                " from Comision where codvendedor='"+ Texto(codvendedor) + "' and codempresa=" + codempresa.ToString());
        }


        public double ObtenerTasa(DateTime fecha, string codvendedor, int codempresa)
        {
            DBDatos operacion = new DBDatos();

            // The first column of the returned row is turned into text and read with double.Parse,
            // so an empty or non-numeric result throws here instead of returning a rate.
            return double.Parse(operacion.RegistroTabla("select dbo.FTasaComision(" + "'" +
                 fecha.ToString("yyyyMMdd") + "','" + Texto(codvendedor) + "'" + "," + codempresa.ToString() + ")")[0].ToString());
        }

        public int Existe(DateTime fecha, string codvendedor, int codempresa)
        {
            DBDatos operacion = new DBDatos();

            // Counts the rows for that exact date, seller and company, so zero means no rate is
            // recorded for that day.
            return int.Parse(operacion.RegistroTabla("select count(*) from comision " +
                                                    " where fecha='" + fecha.ToString("yyyyMMdd") + "' and codvendedor='" +
                                                    Texto(codvendedor) + "' and codempresa=" + codempresa.ToString())[0].ToString());
        }

        public void Agregar()
        {
            DBDatos operacion = new DBDatos();


            // ToString uses the current culture, so a comma decimal separator is swapped for the
            // dot SQL expects: 0,05 becomes 0.05.
            string query = "insert into Comision(codvendedor,tasa,fecha,codempresa) " +
                           "values('" + Texto(pcodvendedor) + "'," + ptasa.ToString().Replace(",", ".") + ",'" +
                            fecha.ToString("yyyyMMdd") + "'," + codempresa.ToString() + ")";
            operacion.ActualizarTabla(query);

        }
        public void Eliminar(string codvendedor, DateTime fecha, int codempresa)
        {
            DBDatos operacion = new DBDatos();


            // Only rows matching all three keys are removed; if none match, nothing changes.
            string query = "Delete comision where " +
                            "codvendedor='" + Texto(codvendedor) + "' and fecha='" +
                            fecha.ToString("yyyyMMdd") + "' and codempresa=" + codempresa.ToString();
            operacion.ActualizarTabla(query);
        }
    }
}
