/*
 * Maps lines of DetalleLiquidacionMP, keyed by registro, codliquidacion and codempresa, to private
 * fields behind properties, and reads and writes them through DBDatos with interpolated SQL text.
 * The default constructor gives empty strings, zeros and 1 January 2000 dates, and the key
 * constructor loads one stored line. Agregar inserts the line together with its date, estado and
 * usuario columns. Modificar rewrites the product, quantity and price columns of the row with the
 * same keys. CantReg, ObtenerTodos and Eliminar work on all lines of one codliquidacion.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class DetalleLiquidacionMP
    {
        private int pcodliquidacion;
        private int pregistro;
        private int pcodempresa;
        private string pcodarticulo;
        private string pcodalmacen;
        private double pcantidad;
        private string pcodmedida;
        private string ptalla;
        private double pprecio;
        private double ptotal;
        private double plb_entero;
        private double plb_cola;
        private string pclase;
        /// <summary>
        /// Written by Agregar as yyyy-MM-dd HH:mm:ss text; Modificar does not change it.
        /// </summary>
        private DateTime pfecemis2;
        /// <summary>
        /// Set by both constructors but not written: Agregar takes the fechainc2 column from
        /// LiquidacionMP instead.
        /// </summary>
        private DateTime pfechainc2;
        /// <summary>
        /// pestado and pusuario are written only by Agregar; Modificar leaves the stored values
        /// alone.
        /// </summary>
        private string pestado;
        private string pusuario;

        #region Propiedades

        public int codliquidacion { get => pcodliquidacion; set => pcodliquidacion = value; }
        public int registro { get => pregistro; set => pregistro = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public string codarticulo { get => pcodarticulo; set => pcodarticulo = value; }
        public string codalmacen { get => pcodalmacen; set => pcodalmacen = value; }
        public double cantidad { get => pcantidad; set => pcantidad = value; }
        public string codmedida { get => pcodmedida; set => pcodmedida = value; }
        public string talla { get => ptalla; set => ptalla = value; }
        public double precio { get => pprecio; set => pprecio = value; }
        public double total { get => ptotal; set => ptotal = value; }
        public double lb_entero { get => plb_entero; set => plb_entero = value; }
        public double lb_cola { get => plb_cola; set => plb_cola = value; }
        public string clase { get => pclase; set => pclase = value; }
        public DateTime fecemis2 { get => pfecemis2; set => pfecemis2 = value; }
        public DateTime fechainc2 { get => pfechainc2; set => pfechainc2 = value; }
        public string estado { get => pestado; set => pestado = value; }
        public string usuario { get => pusuario; set => pusuario = value; }
        #endregion

        #region Constructores

        /// <summary>
        /// Starts a line with empty strings, zero numbers and 1 January 2000 for both dates, so no
        /// field is null before Agregar.
        /// </summary>
        public DetalleLiquidacionMP()
        {
            this.pcodliquidacion = 0;
            this.pregistro = 0;
            this.pcodempresa = 0;
            this.pcodarticulo = "";
            this.pcodalmacen = "";
            this.pcantidad = 0;
            this.pcodmedida = "";
            this.ptalla = "";
            this.pprecio = 0;
            this.ptotal = 0;
            this.plb_entero = 0;
            this.plb_cola = 0;
            this.pclase = "";
            // The two dates go through their properties, which store into pfecemis2 and pfechainc2
            // like the direct assignments around them.
            this.fecemis2 = new DateTime(2000, 1, 1);
            this.fechainc2 = new DateTime(2000, 1, 1);
            this.pusuario = "";
            this.pestado = "";
        }
        /// <summary>
        /// When the row is found, fecemis2 and fechainc2 are read from it, so Agregar writes the
        /// stored dates. When no row is found, strings stay null. SqlTexto turns those null
        /// strings into empty strings when the object is saved.
        /// </summary>
        public DetalleLiquidacionMP(int registro, int codliquidacion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            DataRow consulta = dbdatos.RegistroTabla(
                "SELECT codliquidacion, registro, codempresa, codarticulo, cantidad, codmedida, codalmacen,  talla, precio, total, lb_entero, lb_cola, clase, fecemis2, fechainc2, estado, usuario" +
                $" FROM DetalleLiquidacionMP WHERE registro={registro} AND codliquidacion={codliquidacion} AND codempresa={codempresa}"
            );

            if (consulta != null)
            {
                // The keys come from the arguments, not from the row.
                this.pcodliquidacion = codliquidacion;
                this.pregistro = registro;
                this.pcodempresa = codempresa;
                this.pcodarticulo = consulta["codarticulo"].ToString();
                this.pcodalmacen = consulta["codalmacen"].ToString();
                this.pcantidad = Convert.ToDouble(consulta["cantidad"]);
                this.pcodmedida = consulta["codmedida"].ToString();
                this.ptalla = consulta["talla"].ToString();
                this.pprecio = Convert.ToDouble(consulta["precio"]);
                this.ptotal = Convert.ToDouble(consulta["total"]);
                this.plb_entero = Convert.ToDouble(consulta["lb_entero"]);
                this.plb_cola = Convert.ToDouble(consulta["lb_cola"]);
                this.pclase = consulta["clase"].ToString();
                this.pfecemis2 = Convert.ToDateTime(consulta["fecemis2"]);
                this.pfechainc2 = Convert.ToDateTime(consulta["fechainc2"]);
                this.pusuario = consulta["usuario"].ToString();
                this.pestado = consulta["estado"].ToString();
            }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Counts the lines of one settlement; Convert.ToInt32 reads the count column directly, and
        /// an empty settlement gives 0.
        /// </summary>
        public int CantReg(int codliquidacion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return Convert.ToInt32(dbdatos.RegistroTabla(
                $"SELECT ISNULL(COUNT(*), 0) AS cantreg FROM DetalleLiquidacionMP WHERE codliquidacion={codliquidacion} AND codempresa={codempresa}"
            )["cantreg"]);
        }

        /// <summary>
        /// Lists the lines in registro order without the dates, estado and usuario.
        /// </summary>
        public DataTable ObtenerTodos(int codliquidacion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla(
                $"SELECT registro, codarticulo, codalmacen, cantidad, codmedida, talla, precio, total, lb_entero, lb_cola, clase FROM DetalleLiquidacionMP WHERE codliquidacion={codliquidacion} AND codempresa={codempresa} ORDER BY registro"
            );
        }
        public void Agregar()
        {
            DBDatos dbdatos = new DBDatos();
            // Numbers have their comma replaced by a dot, so 15,75 is sent as 15.75. fecemis2 is
            // sent as text, while fechainc2 comes from the LiquidacionMP header with the same
            // company and settlement number, or from getdate() when there is no header row.
            string consulta = $@"
            INSERT INTO DetalleLiquidacionMP (codliquidacion, registro, codempresa, codarticulo, codalmacen, cantidad, codmedida, talla, precio, total, lb_entero, lb_cola, clase, fecemis2, fechainc2, estado, usuario)
            VALUES ({pcodliquidacion}, {pregistro}, {pcodempresa}, '{SqlTexto(pcodarticulo)}','{SqlTexto(pcodalmacen)}', {pcantidad.ToString().Replace(",", ".")}, '{SqlTexto(pcodmedida)}', '{SqlTexto(ptalla)}', 
                {pprecio.ToString().Replace(",", ".")}, {ptotal.ToString().Replace(",", ".")}, 
                {plb_entero.ToString().Replace(",", ".")}, {plb_cola.ToString().Replace(",", ".")}, '{SqlTexto(pclase)}',
                '{fecemis2:yyyy-MM-dd HH:mm:ss}',
                isnull((select fechainc from LiquidacionMP where codempresa= {pcodempresa} and codliquidacion = {pcodliquidacion}),getdate()),'{SqlTexto(estado)}','{SqlTexto(usuario)}')";
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Only codarticulo, cantidad, codmedida, codalmacen, talla, precio, total, lb_entero,
        /// lb_cola and clase change; the keys, dates, estado and usuario keep their stored values,
        /// and keys with no row change nothing.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbdatos = new DBDatos();
            string consulta = $@"
            UPDATE DetalleLiquidacionMP 
            SET codarticulo='{SqlTexto(pcodarticulo)}', cantidad={pcantidad.ToString().Replace(",", ".")}, 
            codmedida='{SqlTexto(pcodmedida)}', 
            codalmacen='{SqlTexto(pcodalmacen)}', 
            talla='{SqlTexto(ptalla)}', 
                precio={pprecio.ToString().Replace(",", ".")}, total={ptotal.ToString().Replace(",", ".")}, 
                lb_entero={plb_entero.ToString().Replace(",", ".")}, lb_cola={plb_cola.ToString().Replace(",", ".")}, clase='{SqlTexto(pclase)}'
            WHERE registro={pregistro} AND codliquidacion={pcodliquidacion} AND codempresa={pcodempresa}";
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Removes every line of the settlement, not a single registro.
        /// </summary>
        public void Eliminar(int codliquidacion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            string consulta = $"DELETE FROM DetalleLiquidacionMP WHERE codliquidacion={codliquidacion} AND codempresa={codempresa}";
            dbdatos.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Doubles single quotes so text stays inside its SQL literal, so it's becomes it''s; null
        /// becomes an empty string.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
        #endregion
    }
}
