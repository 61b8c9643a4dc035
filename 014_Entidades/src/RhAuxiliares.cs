/*
 * Stores coded auxiliary records in the RhAuxiliares table, each keyed by tipo, codigo and
 * codempresa and carrying four numbers, four text parameters and four integers. The three-argument
 * constructor loads one record into the fields, and Agregar and Modificar write a subset of those
 * fields back. The remaining methods read or delete by company and tipo without touching instance
 * state. Several lookups fix tipo to a literal such as AREA, CARG, DESC, TCC or BASC to fill combo
 * lists. Every query is concatenated SQL sent through DBDatos, with text escaped by SqlTexto or by
 * doubling quotes inline.
 */
using System;
using System.Globalization;
using System.Linq;
using DBAccess;
using System.Data;


namespace Entidades
{
    public class RhAuxiliares
    {
        /// <summary>
        /// Backing fields: the valor fields are doubles, the entero fields are ints, and the rest
        /// are text.
        /// </summary>
        string ptipo;
        string pcodigo;
        string pnombre;
        double pvalor1;
        double pvalor2;
        double pvalor3;
        double pvalor4;
        string pparametro1;
        string pparametro2;
        string pparametro3;
        string pparametro4;
        int pentero1;
        int pentero2;
        int pentero3;
        int pentero4;
        int pcodempresa;

         public string tipo
        {
            get { return ptipo; }
            set { ptipo = value; }
        }

         public string codigo
        {
            get { return pcodigo; }
            set { pcodigo = value; }
        }

        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }
        public double valor1
        {
            get { return pvalor1; }
            set { pvalor1 = value; }
        }

        public double valor2
        {
            get { return pvalor2; }
            set { pvalor2 = value; }
        }

        public double valor3
        {
            get { return pvalor3; }
            set { pvalor3 = value; }
        }

        public double valor4
        {
            get { return pvalor4; }
            set { pvalor4 = value; }
        }

        public string parametro1
        {
            get { return pparametro1; }
            set { pparametro1 = value; }
        }

        public string parametro2
        {
            get { return pparametro2; }
            set { pparametro2 = value; }
        }

        public string parametro3
        {
            get { return pparametro3; }
            set { pparametro3 = value; }
        }

        public string parametro4
        {
            get { return pparametro4; }
            set { pparametro4 = value; }
        }

        public int entero1
        {
            get { return pentero1; }
            set { pentero1 = value; }
        }

        public int entero2
        {
            get { return pentero2; }
            set { pentero2 = value; }
        }

        public int entero3
        {
            get { return pentero3; }
            set { pentero3 = value; }
        }

        public int entero4
        {
            get { return pentero4; }
            set { pentero4 = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public RhAuxiliares()
        { }

        /// <summary>
        /// Loads the record matching codigo, tipo and codempresa. On a hit, tipo, codigo and
        /// codempresa come from the arguments, not from the row. On a miss every field is cleared,
        /// so codigo reads as "" even though one was passed.
        /// </summary>
        public RhAuxiliares(string codigo, string tipo, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            DataRow drw = cnn.RegistroTabla("SELECT tipo,Codigo,Nombre,valor1,valor2,valor3,valor4,parametro1,parametro2,parametro3,parametro4,entero1,entero2,entero3,entero4,codempresa FROM RhAuxiliares where codigo='" + SqlTexto(codigo) + "' and tipo='" + SqlTexto(tipo) + "' and codempresa=" + codempresa);
            if (drw != null)
            {
					ptipo = tipo;
					pcodigo = codigo;
					pnombre = drw["nombre"].ToString();
					pvalor1 = Convert.ToDouble(drw["valor1"].ToString());
					pvalor2 = Convert.ToDouble(drw["valor2"].ToString());
					pvalor3 = Convert.ToDouble(drw["valor3"].ToString());
					pvalor4 = Convert.ToDouble(drw["valor4"].ToString());
					pparametro1 = drw["parametro1"].ToString();
					pparametro2 = drw["parametro2"].ToString();
					pparametro3 = drw["parametro3"].ToString();
					pparametro4 = drw["parametro4"].ToString();
					pentero1 = int.Parse(drw["entero1"].ToString());
					pentero2 = int.Parse(drw["entero2"].ToString());
					pentero3 = int.Parse(drw["entero3"].ToString());
					pentero4 = int.Parse(drw["entero4"].ToString());
					pcodempresa = codempresa;
            }
            else
            {
                 ptipo = "";
                 pcodigo ="";
                pnombre = "";
                pvalor1 = 0; 
                pvalor2 = 0;
                pvalor3 = 0;
                pvalor4 = 0;
                pparametro1 = "";
                pparametro2 = "";
                pparametro3 = "";
                pparametro4 = "";
                pentero1 = 0;
                pentero2 = 0;
                pentero3 = 0;
                pentero4 = 0;
                pcodempresa = 0;
            }
        }

        private static string SqlTexto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            return cnn.DatosTabla("SELECT tipo,Codigo,Nombre,valor1,valor2,valor3,valor4,parametro1,parametro2,parametro3,parametro4,entero1,entero2,entero3,entero4,codempresa FROM RhAuxiliares WHERE codempresa=" + codempresa);
        }

        /// <summary>
        /// Returns only Codigo, Nombre and parametro4, the last renamed Cuenta, for one tipo.
        /// </summary>
        public DataTable ObtenerTodos(string tipo, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            return cnn.DatosTabla("SELECT Codigo,Nombre,parametro4 as Cuenta FROM RhAuxiliares WHERE codempresa=" + codempresa + " and tipo='" + SqlTexto(tipo) + "'");
        }

        /// <summary>
        /// Uses the same filter as ObtenerTodos(tipo, codempresa) and adds entero1 under the name
        /// Multa.
        /// </summary>
        public DataTable ObtenerTodosDescuento(string tipo, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            return cnn.DatosTabla("SELECT Codigo,Nombre,entero1 as Multa,parametro4 as Cuenta FROM RhAuxiliares WHERE codempresa=" + codempresa + " and tipo='" + SqlTexto(tipo) + "'");
        }

        /// <summary>
        /// Returns the codigo of the row RegistroTabla yields from a descending sort on codigo, or
        /// "0" when the company has no record of that tipo.
        /// </summary>
        public string ObtenerUltnum(string tipo, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            DataRow drw = cnn.RegistroTabla("select codigo from RhAuxiliares where tipo='" + SqlTexto(tipo) + "' and codempresa= " + codempresa + " order by codigo desc");
            if (drw == null)
            {
                return "0";
            }
            else
            {
                return drw[0].ToString();
            }
        }

        public DataTable ObtenerAreaCbo(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            return cnn.DatosTabla("SELECT Codigo,Nombre FROM rhauxiliares WHERE codempresa=" + codempresa + " AND TIPO='AREA'");
        }

        public DataTable ObtenerSueldoBasico(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            // Reads the salary value stored under tipo BASC with codigo 001.
            return cnn.DatosTabla("SELECT valor1 FROM rhauxiliares WHERE codempresa=" + codempresa + " AND TIPO='BASC' and codigo='001'");
        }

        public DataTable ObtenerCargoCbo(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            return cnn.DatosTabla("SELECT Codigo,Nombre FROM rhauxiliares WHERE codempresa=" + codempresa + " AND TIPO='CARG'");
        }

        public DataTable ObtenerDescuentoCbo(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            // Only DESC records whose valor1 is 0 are listed.
            return cnn.DatosTabla("SELECT Codigo,Nombre FROM rhauxiliares WHERE codempresa=" + codempresa + " AND TIPO='DESC' and valor1=0");
        }

        public DataTable ObtenerTipoContratoCbo(int codempresa)
        {
            DBDatos cnn = new DBDatos();
            return cnn.DatosTabla("SELECT Codigo,Nombre FROM rhauxiliares WHERE codempresa=" + codempresa + " AND TIPO='TCC' order by Codigo");
        }


        /// <summary>
        /// Writes only tipo, codigo, nombre, valor1, parametro1, entero1 and codempresa; the other
        /// fields are not stored. codigo, nombre and parametro1 must be non-null, because Replace
        /// is called on them directly rather than through SqlTexto.
        /// </summary>
        public void Agregar()
        {
            DBDatos cnn = new DBDatos();
            // valor1 is formatted with the current culture and any comma is turned into a point,
            // so 12,5 under a comma-decimal culture becomes 12.5 in the SQL.
            string sinst = "insert into rhauxiliares(tipo,codigo,nombre,valor1,parametro1,entero1,codempresa) values('" + SqlTexto(ptipo) + "','" + pcodigo.Replace("'", "''") + "','" + pnombre.Replace("'", "''") + "'," + pvalor1.ToString().Replace(",", ".") + ",'" + pparametro1.Replace("'", "''") + "'," + pentero1.ToString().Replace(",", ".") + "," + pcodempresa + ")";
            cnn.ActualizarTabla(sinst);
        }

        /// <summary>
        /// Updates the same columns as Agregar. The where clause matches on the current codigo and
        /// tipo, so the row keeps its key and in effect only nombre, valor1, parametro1 and entero1
        /// change.
        /// </summary>
        public void Modificar()
        {
            DBDatos cnn = new DBDatos();
            string ssent = "update rhauxiliares set tipo='" + SqlTexto(ptipo) + "',codigo='" + pcodigo.Replace("'", "''") + "',nombre='" + pnombre.Replace("'", "''") + "',valor1=" + pvalor1.ToString().Replace(",", ".") + ",parametro1='" + pparametro1.Replace("'", "''") + "',entero1=" + pentero1.ToString().Replace(",", ".") + " where codempresa=" + pcodempresa + " and codigo = '" + SqlTexto(pcodigo) + "' and tipo='" + SqlTexto(ptipo) + "'";
            cnn.ActualizarTabla(ssent);
        }

        /// <summary>
        /// Formats the salary with InvariantCulture so the decimal separator is always a point
        /// (425.5 stays 425.5), then passes it with the company to RhCrearSueldoBasico.
        /// </summary>
        public void ModificarSBU(double sueldo, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            string ssent = "exec RhCrearSueldoBasico " + sueldo.ToString(CultureInfo.InvariantCulture) + " , " + codempresa;
            cnn.ActualizarTabla(ssent);
        }

        /// <summary>
        /// Deletes every record of the given tipo for the company, not a single codigo.
        /// </summary>
        public void Eliminar(string tipo, int codempresa)
        {
            DBDatos cnn = new DBDatos();
            string ssent = "Delete rhauxiliares where tipo='" + SqlTexto(tipo) + "' and codempresa=" + codempresa;
            cnn.ActualizarTabla(ssent);
        }

    }
}
