/*
 * Holds three record classes, DetalleProvision, DetalleRequerimiento and Dui, that read and write
 * their matching database tables. Each one keeps private fields behind plain properties. A keyed
 * constructor loads one row through DBAccess.DBDatos.RegistroTabla, count and existence checks
 * return numbers or booleans, and listings come back as DataTable from DatosTabla. Inserts,
 * updates and deletes are built as SQL text and sent to ActualizarTabla. Text values pass through
 * TextoSql.Escapar and double values have commas swapped for dots before concatenation. A caller
 * fills the properties, or loads them with the keyed constructor, before calling Agregar,
 * Modificar or ActualizarEstado, since those read only the current fields.
 */
using System;
using System.Data;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Linq;
using System.Security.Cryptography;
namespace Entidades
{
    /// <summary>
    /// One detail line of a provision; a row is identified by codprovision, registro and codempresa
    /// together, which is the key used by the loading constructor and by Modificar.
    /// </summary>
    public class DetalleProvision
    {
        private int pcodprovision;
        private int pnumerocomprobante;
        private int pcodempresa;
        private string pcodtipocomprobante;
        private int pregistro;
        private int pmes;
        private int paño;
        private int pejercicio;
        private string pcodcuenta;
        private double pvalor;
        private double pvalorIVA;
        private int psiIVA;
        private string pir;
        private string piva;
        private string pdui;
        private string pgasto;
        private string pcentro;
        private int pREC;
        private string ptar_iva;
        private string pbl;
        private string paux;


        public int codprovision
        {
            get { return pcodprovision; }
            set { pcodprovision = value; }
        }

        public int numerocomprobante
        {
            get { return pnumerocomprobante; }
            set { pnumerocomprobante = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string codtipocomprobante
        {
            get { return pcodtipocomprobante; }
            set { pcodtipocomprobante = value; }
        }

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }

        public int mes
        {
            get { return pmes; }
            set { pmes = value; }
        }

        public int año
        {
            get { return paño; }
            set { paño = value; }
        }

        public int ejercicio
        {
            get { return pejercicio; }
            set { pejercicio = value; }
        }

        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }

        public double valor
        {
            get { return pvalor; }
            set { pvalor = value; }
        }

        public double valorIVA
        {
            get { return pvalorIVA; }
            set { pvalorIVA = value; }
        }

        public int siIVA
        {
            get { return psiIVA; }
            set { psiIVA = value; }
        }

        public string ir
        {
            get { return pir; }
            set { pir = value; }
        }

        public string iva
        {
            get { return piva; }
            set { piva = value; }
        }

        public string dui
        {
            get { return pdui; }
            set { pdui = value; }
        }

        public string gasto
        {
            get { return pgasto; }
            set { pgasto = value; }
        }

        public string centro
        {
            get { return pcentro; }
            set { pcentro = value; }
        }

        public int REC
        {
            get { return pREC; }
            set { pREC = value; }
        }

        public string tar_iva
        {
            get { return ptar_iva; }
            set { ptar_iva = value; }
        }

        public string bl
        {
            get { return pbl; }
            set { pbl = value; }
        }

        public string aux
        {
            get { return paux; }
            set { paux = value; }
        }

       
        /// <summary>
        /// Leaves every field at its default (0 for numbers, null for strings) so a caller can fill
        /// the properties and then call Agregar.
        /// </summary>
        public DetalleProvision()
        {
        }

        /// <summary>
        /// Loads the detail line matching all three keys, or resets the fields when no row comes
        /// back, so callers can tell "not found" by codprovision being 0.
        /// </summary>
        public DetalleProvision(int registro, int codprovision, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            // DataRow column lookup ignores case, so the selected column DUI is later read as
            // r["dui"] without trouble.
            DataRow r = d.RegistroTabla("SELECT codprovision,numerocomprobante,codempresa,codtipocomprobante,registro,mes,año,ejercicio,codcuenta,valor,valorIVA,siIVA,ir,iva,DUI,gasto,centro,REC,tar_iva,bl,aux FROM DetalleProvision where registro=" + registro.ToString() + " and codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString());
            // Numeric columns go through ToString and then int.Parse or double.Parse; a database
            // NULL renders as an empty string, which makes the parse throw FormatException.
            if (r != null)
            {
                pcodprovision = int.Parse(r["codprovision"].ToString());
                pnumerocomprobante = int.Parse(r["numerocomprobante"].ToString());
                pcodempresa = int.Parse(r["codempresa"].ToString());
                pcodtipocomprobante = r["codtipocomprobante"].ToString();
                pmes = int.Parse(r["mes"].ToString());
                paño = int.Parse(r["año"].ToString());
                pejercicio = int.Parse(r["ejercicio"].ToString());
                psiIVA = int.Parse(r["siIVA"].ToString());
                pir = r["ir"].ToString();
                piva = r["iva"].ToString();
                pdui = r["dui"].ToString();
                pgasto = r["gasto"].ToString();
                pcodcuenta = r["codcuenta"].ToString();
                pvalor = double.Parse(r["valor"].ToString());
                pvalorIVA = double.Parse(r["valorIVA"].ToString());
                pregistro = int.Parse(r["registro"].ToString());
                pcentro = r["centro"].ToString();
                pREC = int.Parse(r["REC"].ToString());
                ptar_iva = r["tar_iva"].ToString();
                pbl = r["bl"].ToString();
                paux = r["aux"].ToString();   
                
            }
            else
            {
                // valorIVA, REC and tar_iva are not assigned in this branch, so they keep their
                // defaults of 0, 0 and null; TextoSql.Escapar turns that null into an empty string
                // if the object is saved later.
                pcodprovision = 0;
                pnumerocomprobante = 0;
                pcodempresa = 0;
                pcodtipocomprobante = "";
                pmes = 0;
                paño = 0;
                pejercicio = 0;
                psiIVA = 0;
                pir = "";
                piva = "";
                pdui = "";
                pcodcuenta = "";
                pvalor = 0;
                pregistro = 0;
                pgasto = "";
                pcentro = "";
                pbl = "";
                paux = "";

            }
        }

        /// <summary>
        /// Counts the detail lines of one provision for one company. count(*) over a filter always
        /// yields one row, so the indexer on the returned DataRow has a row to read, and zero
        /// matches give 0.
        /// </summary>
        public int CantReg(int codprovision, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleProvision where codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        /// <summary>
        /// Lists all detail lines of a provision in registro order and adds Nomcta, the result of
        /// the database function dbo.FNombrecuenta for the line's codcuenta and this company.
        /// </summary>
        public DataTable ObtenerTodos(int codprovision, int  codempresa)
        { DBAccess.DBDatos d = new DBAccess.DBDatos();
            // codprovision is wrapped in quotes here, unlike the other queries, so the comparison
            // relies on the server converting the quoted text to the column's type.
            return d.DatosTabla("SELECT codprovision,numerocomprobante,codempresa,codtipocomprobante,registro,mes,año,ejercicio,codcuenta, dbo.FNombrecuenta(codcuenta," + codempresa.ToString() + ") as Nomcta,valor,valorIVA,siIVA,ir,iva,DUI,gasto,centro,REC,tar_iva,aux,bl  FROM DetalleProvision where  codprovision= '" + codprovision.ToString() + "'  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Returns the lines tied to a DUI that carry a non-empty gasto code, each with the
        /// descripcion of the matching DuiGastos row as Nombre; top 1 keeps the subquery to one
        /// value even if codGasto repeats.
        /// </summary>
        public DataTable ObtenerGastos(string  DUI, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT DUI,Gasto,'Nombre'=(select top 1 descripcion from DuiGastos where DuiGastos.codGasto = DetalleProvision.Gasto ),Valor  FROM DetalleProvision where  DUI= '" + TextoSql.Escapar(DUI) + "' and gasto<>''  and codempresa=" + codempresa.ToString() + " order by registro");
                                
        }

        /// <summary>
        /// Delegates to the stored procedure spGastosImportacion, passing the company first and the
        /// escaped DUI text second; the columns of the result are whatever the procedure returns.
        /// </summary>
        public DataTable ObtenerGastos2(string DUI, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("exec spGastosImportacion  " + codempresa.ToString () + ",'" + TextoSql.Escapar(DUI) + "'");

        }
        /// <summary>
        /// True when at least one line exists for this registro, provision and company.
        /// codprovision arrives as a string here and is escaped and quoted, while CantReg takes it
        /// as an int.
        /// </summary>
        public bool ExisteReg(int registro, string codprovision, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            if (int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleProvision where registro=" + registro.ToString() + " and codprovision='" + TextoSql.Escapar(codprovision) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the current field values as a new row with all 21 columns. Doubles are written
        /// with ToString and the comma replaced by a dot, so in a culture that prints 1234,5 the
        /// SQL gets 1234.5.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "insert into DetalleProvision(codprovision,numerocomprobante,codempresa,codtipocomprobante,registro,mes,año,ejercicio,codcuenta,valor,valorIVA,siIVA,ir,iva,DUI,gasto,centro,REC,tar_iva,bl,aux) values(" + pcodprovision.ToString() + "," + pnumerocomprobante.ToString() + "," + pcodempresa.ToString() + ",'" + TextoSql.Escapar(pcodtipocomprobante) + "'," + pregistro.ToString() + "," + pmes.ToString() + "," + paño.ToString() + "," + pejercicio.ToString() + ",'" + TextoSql.Escapar(pcodcuenta) + "'," + pvalor.ToString().Replace(",", ".") + "," + pvalorIVA.ToString().Replace(",", ".") + "," + psiIVA.ToString() + ",'" + TextoSql.Escapar(pir) + "','" + TextoSql.Escapar(piva) + "','" + TextoSql.Escapar(pdui) + "','" + TextoSql.Escapar(pgasto) + "','" + TextoSql.Escapar(pcentro) + "'," + pREC.ToString() + ",'" + TextoSql.Escapar(ptar_iva) + "','" + TextoSql.Escapar(pbl) +"','" + TextoSql.Escapar(paux) +"')";
            d.ActualizarTabla(SqlStmt);
        }

        /// <summary>
        /// Rewrites every column of the row whose codprovision, registro and codempresa equal the
        /// current fields. Because the WHERE clause uses the same fields as the SET list, changing
        /// any of the three keys before the call makes the update match a different row or none.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            // REC is read through its property rather than the field; both return the same value.
            string SqlStmt = "update DetalleProvision set codprovision=" + pcodprovision + ",numerocomprobante=" + pnumerocomprobante + ",codempresa=" + pcodempresa.ToString() + ",codtipocomprobante='" + TextoSql.Escapar(pcodtipocomprobante) + "',registro=" + pregistro.ToString() + ",mes=" + pmes.ToString() + ",año=" + paño.ToString() + ",ejercicio=" + pejercicio.ToString() + ",codcuenta='" + TextoSql.Escapar(pcodcuenta) + "',valor=" + pvalor.ToString().Replace(",", ".") + ",valorIVA=" + pvalorIVA.ToString().Replace(",", ".") + ",siIVA=" + psiIVA.ToString() + ",ir='" + TextoSql.Escapar(pir) + "',iva='" + TextoSql.Escapar(piva) + "',dui='" + TextoSql.Escapar(pdui) + "',gasto='" + TextoSql.Escapar(pgasto) + "',centro='" + TextoSql.Escapar(pcentro) + "',REC=" + REC.ToString() + ",tar_iva='" + TextoSql.Escapar(ptar_iva) + "',bl='" + TextoSql.Escapar(pbl) + "',aux='" + TextoSql.Escapar(paux) + "' where codprovision=" + pcodprovision.ToString() + " and registro=" + pregistro.ToString() + " and codempresa=" + pcodempresa.ToString();
            d.ActualizarTabla(SqlStmt);
        }

        /// <summary>
        /// Deletes every detail line of the provision for the company, not one registro, so
        /// re-saving a provision means calling this first and then Agregar for each line.
        /// </summary>
        public void Eliminar(int codprovision, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "Delete DetalleProvision where codprovision=" + codprovision.ToString() + " and codempresa=" + codempresa.ToString();
            d.ActualizarTabla(SqlStmt);
        }
    }

    /// <summary>
    /// One line of a requirement, identified by registro, codrequerimiento and codempresa; it
    /// records an article with quantity, cost, total, measure and two warehouse codes.
    /// </summary>
    public class DetalleRequerimiento
    {
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private double ptotal;
        private int pregistro;
        private int pcodrequerimiento;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodalmacenD;
        private int pcodempresa;

        public string codarticulo
        {
            get { return pcodarticulo; }             set { pcodarticulo = value; }
        }

        public double cantidad
        {
            get { return pcantidad; }             set { pcantidad = value; }
        }

        public double costo
        {
            get { return pcosto; }             set { pcosto = value; }
        }

        public double total
        {
            get { return ptotal; }             set { ptotal = value; }
        }

        public int registro
        {
            get { return pregistro; }             set { pregistro = value; }
        }

        public int  codrequerimiento
        {
            get { return pcodrequerimiento; }             set { pcodrequerimiento = value; }
        }

        public string codmedida
        {
            get { return pcodmedida; }             set { pcodmedida = value; }
        }

        public string codalmacen
        {
            get { return pcodalmacen; }             set { pcodalmacen = value; }
        }

        public string codalmacenD
        {
            get { return pcodalmacenD; }             set { pcodalmacenD = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }             set { pcodempresa = value; }
        }


        /// <summary>
        /// Leaves all fields at their defaults for a new line to be filled and then inserted with
        /// Agregar.
        /// </summary>
        public DetalleRequerimiento()
        {
        }

        /// <summary>
        /// Loads the matching line or, when none exists, sets every field to 0 or an empty string.
        /// </summary>
        public DetalleRequerimiento(int registro, int codrequerimiento, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            DataRow r = d.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,codrequerimiento,codempresa,codalmacen,codalmacenD,codmedida FROM DetalleRequerimiento where registro=" + registro.ToString() + "  and codrequerimiento=" + codrequerimiento.ToString() + " and codempresa=" + codempresa.ToString() );
            if (r != null)
            {
                pcodarticulo = r["codarticulo"].ToString();
                pcantidad = double.Parse(r["cantidad"].ToString());
                pcosto = double.Parse(r["costo"].ToString());
                ptotal = double.Parse(r["total"].ToString());
                // The three key fields are copied from the parameters rather than from the row;
                // the WHERE clause made them equal anyway.
                pregistro = registro;
                pcodempresa = codempresa;
                pcodrequerimiento = codrequerimiento;
                pcodmedida = r["codmedida"].ToString();
                pcodalmacen = r["codalmacen"].ToString();
                pcodalmacenD = r["codalmacenD"].ToString();
            }
            else
            {
                pcodarticulo="";
                pcantidad=0;
                pcosto=0;
                ptotal=0;
                pregistro=0;
                pcodempresa=0;
                pcodrequerimiento=0;
                pcodmedida="";
                pcodalmacen="";
                pcodalmacenD="";

            }
        }

        /// <summary>
        /// Number of lines in one requirement for one company; zero matches return 0 because
        /// count(*) still produces a row.
        /// </summary>
        public int CantReg(int codrequerimiento, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleRequerimiento where codrequerimiento=" + codrequerimiento.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        /// <summary>
        /// Lists the lines of a requirement in registro order and adds nombrearticulo, taken from
        /// the first articulo row with the same codarticulo and company; a line whose article is
        /// missing gets NULL there.
        /// </summary>
        public DataTable ObtenerTodos(int codrequerimiento, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleRequerimiento.codarticulo and p.codempresa=DetalleRequerimiento.codempresa),codalmacen,codalmacenD,codmedida,cantidad,costo,total,registro FROM DetalleRequerimiento where  codrequerimiento= " + codrequerimiento.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }


        /// <summary>
        /// True when the line exists. codrequerimiento is accepted as a string and quoted, so the
        /// server compares it against the column after conversion.
        /// </summary>
        public bool ExisteReg(int registro, string codrequerimiento, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            if (int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleRequerimiento where registro=" + registro.ToString() + " and codrequerimiento='" + TextoSql.Escapar(codrequerimiento) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the current fields as a new line; quantity, cost and total are written with a
        /// dot as decimal separator whatever the culture's separator is.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            // total is stored as given and is not computed from cantidad and costo here, so the
            // caller must set it.
            string SqlStmt = "insert into DetalleRequerimiento(codarticulo,cantidad,costo,total,registro,codrequerimiento,codempresa,codalmacen,codalmacenD,codmedida) values('" + TextoSql.Escapar(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodrequerimiento.ToString() + "," + pcodempresa.ToString() + ",'" + TextoSql.Escapar(pcodalmacen) + "','" + TextoSql.Escapar(pcodalmacenD) + "','" + TextoSql.Escapar(pcodmedida) + "')";
            d.ActualizarTabla(SqlStmt);
        }


        /// <summary>
        /// Updates the line matching the current registro, codrequerimiento and codempresa;
        /// changing those fields before the call points the update at another row.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "update DetalleRequerimiento set codarticulo='" + TextoSql.Escapar(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codrequerimiento=" + pcodrequerimiento.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + TextoSql.Escapar(pcodalmacen) + "',codalmacenD='" + TextoSql.Escapar(pcodalmacenD) + "',codmedida='" + TextoSql.Escapar(pcodmedida) + "' where registro=" + pregistro.ToString() + " and codrequerimiento=" + pcodrequerimiento.ToString() + " and codempresa=" + pcodempresa.ToString();
            d.ActualizarTabla(SqlStmt);
           
        }

        /// <summary>
        /// Removes every line of the requirement for the company in one statement.
        /// </summary>
        public void Eliminar(int codrequerimiento, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "Delete DetalleRequerimiento where codrequerimiento=" + codrequerimiento.ToString() + " and codempresa=" + codempresa.ToString();
            d.ActualizarTabla(SqlStmt);
        }
    }

    /// <summary>
    /// Header record for a DUI per company, with the integer flags llegada, declarado and
    /// inventariado stored alongside a description.
    /// </summary>
    public class Dui
    {
        private string pcodDui;
        private string pdescripcion;
        private int pcodempresa;
        private int pllegada;
        private int pdeclarado;
        private int pinventariado;
        public string codDui
        {
            get { return pcodDui; }
            set { pcodDui = value; }
        }

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public int llegada
        {
            get { return pllegada; }
            set { pllegada = value; }
        }
        public int declarado
        {
            get { return pdeclarado; }
            set { pdeclarado = value; }
        }

        public int inventariado
        {
            get { return pinventariado; }
            set { pinventariado = value; }
        }


     


        /// <summary>
        /// Empty object for a new DUI; descripcion stays null until set, and Agregar and Modificar
        /// call Replace on it, so it must be assigned before either call or they throw
        /// NullReferenceException.
        /// </summary>
        public Dui()
        {
        }



        /// <summary>
        /// Loads the DUI by code and company, or sets empty values when it does not exist; pcodDui
        /// takes the parameter text as passed.
        /// </summary>
        public Dui(string  codDui, int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            DataRow r = d.RegistroTabla("SELECT codDui,descripcion,codempresa,llegada,declarado,inventariado FROM Dui where codDui='" + TextoSql.Escapar(codDui) + "' and codempresa=" + codempresa.ToString());
            if (r != null)
            {
                pcodDui = codDui;
                pdescripcion = r["descripcion"].ToString();
                pcodempresa = int.Parse(r["codempresa"].ToString());
                pllegada = int.Parse(r["llegada"].ToString());
                pdeclarado = int.Parse(r["declarado"].ToString());
                pinventariado = int.Parse(r["inventariado"].ToString());
                
            }
            else
            {
                pcodDui = "";
                pdescripcion = "";
                pcodempresa = 0;
                pllegada = 0;
                pdeclarado = 0;
                pinventariado = 0;
            }
        }

        /// <summary>
        /// Counts the DUIs of a company; returns 0 when there are none.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM Dui where codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        /// <summary>
        /// All DUIs of a company with every column, ordered by code.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codDui,descripcion,codempresa,llegada,declarado,inventariado FROM Dui where  codempresa=" + codempresa.ToString() + " order by codDui");
        }

        /// <summary>
        /// Code and description under the aliases Codigo and Nombre for a selection list, with
        /// Estado showing Liquidado when declarado is 1 and a single space otherwise.
        /// </summary>
        public DataTable Cbodui(int  codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codDui as Codigo,descripcion as Nombre,case when declarado=1 then 'Liquidado' else ' ' end as Estado FROM Dui where codempresa=" + codempresa.ToString() + " order by codDui");
        }
        /// <summary>
        /// Same shape as Cbodui but limited to DUIs with inventariado equal to 0 whose code does
        /// not appear as numeroplanillaimp in a CompraImp row of the same company.
        /// </summary>
        public DataTable CboDuiValido(int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codDui as Codigo,descripcion as Nombre,case when declarado=1 then 'Liquidado' else ' ' end as Estado FROM Dui where codempresa=" + codempresa.ToString() + " and inventariado=0 and Dui.coddui not in (select numeroplanillaimp from CompraImp where codempresa=Dui.codempresa) order by codDui");
        }

        /// <summary>
        /// Runs a filtered listing. SqlQuery is placed verbatim right before the company condition,
        /// so it must be empty or end with a connector, e.g. "descripcion like '%x%' and " produces
        /// "... where descripcion like '%x%' and  codempresa=5 ...". It is not escaped.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
         {
             DBAccess.DBDatos d = new DBAccess.DBDatos();
             return d.DatosTabla("SELECT codDui,descripcion,codempresa,llegada,declarado,inventariado FROM Dui where " + SqlQuery + " codempresa=" + codempresa.ToString() + " order by codDui");
        }

        /// <summary>
        /// True when the DUI code exists for the company.
        /// </summary>
        public bool ExisteReg(string codDui, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            if (int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM Dui where codDui='" + TextoSql.Escapar(codDui) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when any DUI of the company has exactly this description; lets a caller check for a
        /// repeated description before saving.
        /// </summary>
        public bool ExisteRegDescri(string descripcion, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            if (int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM Dui where descripcion='" + TextoSql.Escapar(descripcion) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the current fields as a new DUI. The description is escaped with Replace
        /// directly instead of TextoSql.Escapar, so a null description throws here rather than
        /// becoming an empty string.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "insert into Dui(codDui,descripcion,codempresa,llegada,declarado,inventariado) values('" + TextoSql.Escapar(pcodDui) + "','" + pdescripcion.Replace ("'","''")  + "'," + pcodempresa.ToString() + "," + pllegada.ToString() + "," + pdeclarado.ToString () + "," + pinventariado.ToString () +")";
            d.ActualizarTabla(SqlStmt);
        }

        /// <summary>
        /// Updates the DUI matching the current code and company. Both key columns are set to the
        /// values they are matched on, so this cannot rename a DUI or move it to another company.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "update Dui set codDui='" + TextoSql.Escapar(pcodDui) + "', descripcion='" + pdescripcion.Replace("'", "''") + "',codempresa=" + pcodempresa.ToString() + ",llegada=" + pllegada.ToString() + ",declarado=" + pdeclarado.ToString() + ",inventariado=" + pinventariado.ToString() + " where codDui='" + TextoSql.Escapar(pcodDui) + "' and codempresa=" + pcodempresa.ToString();
            d.ActualizarTabla(SqlStmt);
        }
        /// <summary>
        /// Writes only declarado and inventariado for the current code and company, leaving
        /// description and llegada as they are in the database.
        /// </summary>
        public void ActualizarEstado()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "update Dui set declarado=" + pdeclarado.ToString() + ",inventariado=" + pinventariado.ToString() + " where codDui='" + TextoSql.Escapar(pcodDui) + "' and codempresa=" + pcodempresa.ToString();
            d.ActualizarTabla(SqlStmt);
        }

        /// <summary>
        /// Deletes the single DUI with this code for the company.
        /// </summary>
        public void Eliminar(string codDui, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string SqlStmt = "Delete Dui where codDui='" + TextoSql.Escapar(codDui) + "' and codempresa=" + codempresa.ToString();
            d.ActualizarTabla(SqlStmt);
        }
    }

    /// <summary>
    /// Shared helper used by the record classes when placing text inside single-quoted SQL
    /// literals.
    /// </summary>
    internal static class TextoSql
    {
        /// <summary>
        /// Turns null into an empty string and doubles each single quote, so it's becomes it''s and
        /// the literal still ends at the intended quote.
        /// </summary>
        internal static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
    }
}
