/*
 * Represents one numbering series of a company in the Serie table: its document counters, the text
 * fields modulo to modulo6 that the printer queries read, an establishment address, and integer
 * flags that queries compare with 0 or 1. The keyed constructor loads most columns into private
 * fields, and Agregar, Modificar and ModificarImpresoras each write back a different subset of
 * them, while formatoFactura and copiasFactura have their own read and write pairs. The remaining
 * methods act on explicit arguments rather than the fields: lists for combo boxes, printer
 * lookups, usage checks against Factura, DevolucionFactura and Retencionp, stored procedures
 * returning the next number, and direct counter updates. Each call opens a new DBAccess.DBDatos
 * and builds SQL text with single quotes doubled in string values.
 */
using System;
using System.Linq;
using System.Data;

namespace Entidades
{
    public class Serie
    {
        #region Variables
        string pcodSerie;
        string pdescripcion;
        /// <summary>
        /// The only long counter; the constructor reads it with long.Parse while the other counters
        /// go through Convert.ToInt32.
        /// </summary>
        long pnumero;
        string pmodulo;
        string pmodulo2;
        string pmodulo3;
        string pmodulo4;
        string pmodulo5;
        string pmodulo6;
        string pdirestablecimiento;
        int pcodempresa;
        string ptipofacturacion;
        int pnumeroret;
        int pnumeronc;
        int pnumerond;
        int pnumeroguia;
        int pnumerolq;
        int psucursal;
        string pcodalmacen;
        /// <summary>
        /// ObtenerSerie returns the series whose fijo equals 1, and ActualizaFijo is the only
        /// method that sets it for a single series by argument.
        /// </summary>
        int pfijo;
        int pdocumentoManual;
        /// <summary>
        /// The combo-box queries list only rows where inhabilitada = 0.
        /// </summary>
        int pinhabilitada;
        /// <summary>
        /// ObtenerTodosCboRetencion lists only rows where emiteRet = 1.
        /// </summary>
        int pemiteRet;
        int pventaCredito;
        /// <summary>
        /// Not loaded by the keyed constructor, so it stays 0 there; it is read through
        /// ObtenerFormatoFactura and saved only by ModificarFormatoFactura.
        /// </summary>
        int pformatoFactura;
        string pcodigo;
        string plogo;
        string pNombreComercial;
        #endregion

        #region Atributos
        public string codSerie
        {
            get { return pcodSerie; }
            set { pcodSerie = value; }
        }
        public string logo
        {
            get { return plogo; }
            set { plogo = value; }
        }
        public string NombreComercial
        {
            get { return pNombreComercial; }
            set { pNombreComercial = value; }
        }
        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        public long numero
        {
            get { return pnumero; }
            set { pnumero = value; }
        }
        public string modulo
        {
            get { return pmodulo; }
            set { pmodulo = value; }
        }
        public string modulo2
        {
            get { return pmodulo2; }
            set { pmodulo2 = value; }
        }
        public string modulo3
        {
            get { return pmodulo3; }
            set { pmodulo3 = value; }
        }
        public string modulo4
        {
            get { return pmodulo4; }
            set { pmodulo4 = value; }
        }
        public string modulo5
        {
            get { return pmodulo5; }
            set { pmodulo5 = value; }
        }
        public string modulo6
        {
            get { return pmodulo6; }
            set { pmodulo6 = value; }
        }
        public string direstablecimiento
        {
            get { return pdirestablecimiento; }
            set { pdirestablecimiento = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string tipofacturacion
        {
            get { return ptipofacturacion; }
            set { ptipofacturacion = value; }
        }
        public int numeroret
        {
            get { return pnumeroret; }
            set { pnumeroret = value; }
        }
        public int numeronc
        {
            get { return pnumeronc; }
            set { pnumeronc = value; }
        }
        public int numerond
        {
            get { return pnumerond; }
            set { pnumerond = value; }
        }
        public int numeroguia
        {
            get { return pnumeroguia; }
            set { pnumeroguia = value; }
        }
        public int numerolq
        {
            get { return pnumerolq; }
            set { pnumerolq = value; }
        }
        public int sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }
        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        public int fijo
        {
            get { return pfijo; }
            set { pfijo = value; }
        }
        public int documentoManual
        {
            get { return pdocumentoManual; }
            set { pdocumentoManual = value; }
        }
        public int emiteRet
        {
            get { return pemiteRet; }
            set { pemiteRet = value; }
        }
        public int ventaCredito
        {
            get { return pventaCredito; }
            set { pventaCredito = value; }
        }
        public int formatoFactura
        {
            get { return pformatoFactura; }
            set { pformatoFactura = value; }
        }
        /// <summary>
        /// Starts at 1, unlike the other fields, and the keyed constructor never overwrites it;
        /// ModificarCopiasFactura clamps it to 1..3 before saving.
        /// </summary>
        private int pcopiasFactura = 1;
public int copiasFactura
        {
            get { return pcopiasFactura; }
            set { pcopiasFactura = value; }
        }
        public int inhabilitada
        {
            get { return pinhabilitada; }
            set { pinhabilitada = value; }
        }
        public string codigo
        {
            get { return pcodigo; }
            set { pcodigo = value; }
        }
        #endregion

        #region Constructor
        public Serie()
        {
        }
        /// <summary>
        /// Loads the series matching both codSerie and codempresa. Numeric columns are converted
        /// from their text, so a NULL in any of them, whose text is empty, throws. logo and
        /// NombreComercial are read here although no method in this class writes them. On a miss
        /// every string becomes "" and every number 0, including codempresa, so codSerie == ""
        /// marks not found.
        /// </summary>
        public Serie(string codSerie,int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("SELECT codSerie,descripcion,numero,numeroret,numeronc,numerond,numeroguia,numerolq,sucursal,codalmacen,modulo,modulo2,modulo3,modulo4,modulo5,modulo6,direstablecimiento,codempresa,tipofacturacion,fijo,codigo,logo,NombreComercial,documentoManual,inhabilitada,emiteRet,ventaCredito FROM Serie where codSerie='" + (codSerie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString());

            if (registro != null)
            {
                this.pcodSerie = registro["codSerie"].ToString();
                this.pdescripcion = registro["descripcion"].ToString();
                this.pnumero = long.Parse(registro["numero"].ToString());
                this.pnumeroret = Convert.ToInt32(registro["numeroret"].ToString());
                this.pnumeronc = Convert.ToInt32(registro["numeronc"].ToString());
                this.pnumerond = Convert.ToInt32(registro["numerond"].ToString());
                this.pnumeroguia = Convert.ToInt32(registro["numeroguia"].ToString());
                this.pnumerolq = Convert.ToInt32(registro["numerolq"].ToString());
                this.psucursal = Convert.ToInt32(registro["sucursal"].ToString());
                this.pcodalmacen = registro["codalmacen"].ToString();
                this.pmodulo = registro["modulo"].ToString();
                this.pmodulo2 = registro["modulo2"].ToString();
                this.pmodulo3 = registro["modulo3"].ToString();
                this.pmodulo4 = registro["modulo4"].ToString();
                this.pmodulo5 = registro["modulo5"].ToString();
                this.pmodulo6 = registro["modulo6"].ToString();
                this.pdirestablecimiento = registro["direstablecimiento"].ToString();
                this.pcodempresa = int.Parse(registro["codempresa"].ToString());
                this.ptipofacturacion = registro["tipofacturacion"].ToString();
                this.plogo = registro["logo"].ToString();
                this.pNombreComercial = registro["NombreComercial"].ToString();
                this.pdocumentoManual = Convert.ToInt32(registro["documentoManual"].ToString());
                this.pfijo = Convert.ToInt32(registro["fijo"].ToString());
                this.pinhabilitada = Convert.ToInt32(registro["inhabilitada"].ToString());
                this.pemiteRet = Convert.ToInt32(registro["emiteRet"].ToString());
                this.pventaCredito = Convert.ToInt32(registro["ventaCredito"].ToString());
                this.pcodigo = registro["codigo"].ToString();
            }
            else
            {
                this.pcodSerie = "";
                this.pdescripcion = "";
                this.pnumero = 0;
                this.pnumeroret = 0;
                this.pnumeronc = 0;
                this.pnumerond = 0;
                this.pnumeroguia = 0;
                this.pnumerolq = 0;
                this.psucursal = 0;
                this.pcodalmacen = "";
                this.pmodulo = "";
                this.pmodulo2 = "";
                this.pmodulo3 = "";
                this.pmodulo4 = "";
                this.pmodulo5 = "";
                this.pmodulo6 = "";
                this.pdirestablecimiento = "";
                this.pcodempresa = 0;
                this.ptipofacturacion = "";
                this.plogo = "";
                this.pNombreComercial = "";
                this.pdocumentoManual = 0;
                this.pfijo = 0;
                this.pinhabilitada = 0;
                this.pemiteRet = 0;
                this.pventaCredito = 0;
                this.pcodigo = "";
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Counts all series of one company from the single cantreg row, e.g. 4 series give 4.
        /// </summary>
        public int CantReg(int codempresa)
        {
            int cantReg;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Serie where codempresa=" + codempresa.ToString());
            cantReg = int.Parse(registro["cantreg"].ToString());
            return cantReg;
        }
        /// <summary>
        /// Adds a computed Tipo column: tipofacturacion 'E' shows as 'Electrónica' and any other
        /// value, NULL included since the comparison is then not true, shows as 'Física'.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codSerie,descripcion,numero,numeroret,numeronc,numeroguia,numerond,numerolq,sucursal,codalmacen,modulo,tipofacturacion, case when tipofacturacion='E' then 'Electrónica' else 'Física' end as Tipo,fijo,codigo,logo,NombreComercial,documentoManual,inhabilitada,emiteRet,ventaCredito FROM Serie where  codempresa=" + codempresa.ToString() + " order by codSerie");
        }
        /// <summary>
        /// Returns the nrodoc of compra rows for this company with tipodoc '03' and the given serie
        /// and number; an empty table means no match. The number is compared as exact text, so
        /// numero_formateado must carry the same padding as the stored nrodoc.
        /// </summary>
        public DataTable ObtenerLIQ_confirmacion(string serie, string numero_formateado, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("select nrodoc from compra where codempresa=" + codempresa.ToString() + " and tipodoc='03' and serie='" + (serie ?? "").Replace("'", "''") + "' and nrodoc='" + (numero_formateado ?? "").Replace("'", "''") + "'");
        }
        /// <summary>
        /// Matches nroretencion against serie and number joined by a hyphen, e.g. "001" and
        /// "000000123" look for '001-000000123'; rows whose status is 'ANU' are left out.
        /// </summary>
        public DataTable ObtenerRETEN_confirmacion(string serie, string numero_formateado, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("select nroretencion from RetencionP where codempresa=" + codempresa.ToString() + " and status<>'ANU' and nroretencion='" + (serie ?? "").Replace("'", "''") + "-" + (numero_formateado ?? "").Replace("'", "''") + "'");
        }
        /// <summary>
        /// The rows come from EmpresaParametros, so nothing is returned when the company has no
        /// parameters row even if the series exists. Both impresora and impresora2 are filled from
        /// the series' modulo column, and a missing series yields "" for both.
        /// </summary>
        public DataTable ObtenerImpresora(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("select ladoder,chat,isnull((select top 1 modulo from serie where codempresa=" + codempresa.ToString() + " and codserie='" + (serie ?? "").Replace("'", "''") + "'),'') as impresora,isnull((select top 1 modulo from serie where codempresa=" + codempresa.ToString() + " and codserie='" + (serie ?? "").Replace("'", "''") + "'),'') as impresora2 from EmpresaParametros where codempresa=" + codempresa.ToString());
        }
        /// <summary>
        /// Same shape as ObtenerImpresora, except impresora2 is taken from modulo2 instead of
        /// modulo; each subquery returns "" when the series is absent.
        /// </summary>
        public DataTable ObtenerImpresorasCobro3(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("select ladoder,chat,isnull((select top 1 modulo from serie where codempresa=" + codempresa.ToString() + " and codserie='" + (serie ?? "").Replace("'", "''") + "'),'') as impresora,isnull((select top 1 modulo2 from serie where codempresa=" + codempresa.ToString() + " and codserie='" + (serie ?? "").Replace("'", "''") + "'),'') as impresora2 from EmpresaParametros where codempresa=" + codempresa.ToString());
        }
        /// <summary>
        /// Same columns and Tipo mapping as ObtenerTodos up to codigo, filtered to a single series
        /// code of the company.
        /// </summary>
        public DataTable ObtenerTop1(string codserie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codSerie,descripcion,numero,numeroret,numeronc,numeroguia,numerond,numerolq,sucursal,codalmacen,modulo,tipofacturacion, case when tipofacturacion='E' then 'Electrónica' else 'Física' end as Tipo,fijo,codigo FROM Serie where  codempresa=" + codempresa.ToString() + " and codSerie='" + (codserie ?? "").Replace("'", "''") + "'");
        }
        /// <summary>
        /// Lists enabled series for a combo box, renaming codSerie to Codigo and tipofacturacion to
        /// Tipo, ordered by codSerie.
        /// </summary>
        public DataTable ObtenerTodosCbo(int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codSerie as Codigo, tipofacturacion as Tipo,Codigo as 'GALVEFEN Vtas' FROM Serie where  codempresa=" + codempresa.ToString() + "  and inhabilitada=0 order by codSerie");
        }
        /// <summary>
        /// Same list as ObtenerTodosCbo, restricted to series with emiteRet = 1.
        /// </summary>
        public DataTable ObtenerTodosCboRetencion(int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codSerie as Codigo, tipofacturacion as Tipo,Codigo as 'GALVEFEN Vtas' FROM Serie where emiteRet=1 and codempresa=" + codempresa.ToString() + "  and inhabilitada=0 order by codSerie");
        }
        /// <summary>
        /// Same list as ObtenerTodosCbo plus documentoManual exposed as the Doc column.
        /// </summary>
        public DataTable ObtenerTodosCboFactura(int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codSerie as Codigo, tipofacturacion as Tipo,Codigo as 'GALVEFEN Vtas',documentoManual as 'Doc' FROM Serie where codempresa=" + codempresa.ToString() + " and inhabilitada=0 order by codSerie");
        }
        /// <summary>
        /// Lists enabled series whose codalmacen equals the given sucursal, with the same columns
        /// as ObtenerTodosCboFactura; a null sucursal matches "".
        /// </summary>
        public DataTable ObtenerCboSucursal(int codempresa, string sucursal)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codSerie as Codigo, tipofacturacion as Tipo,Codigo as 'GALVEFEN Vtas',documentoManual as 'Doc' FROM Serie where  codempresa=" + codempresa.ToString() + " and  codalmacen='" + (sucursal ?? "").Replace("'", "''") + "' and inhabilitada=0 order by codSerie");
        }
        /// <summary>
        /// SqlQuery is placed unchanged right after WHERE and before codempresa=, so it must be
        /// empty or end with a connector, e.g. "descripcion like '%x%' and ". descripcion is
        /// returned twice, once under the alias descripcioncorrelativo.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codSerie,descripcion,numero,numeroret,numeronc,numeroguia,numerond,numerolq,sucursal,codalmacen,modulo,tipofacturacion, descripcion   as descripcioncorrelativo,fijo FROM Serie where " + SqlQuery + " codempresa=" + codempresa.ToString() + " order by codSerie");
        }
        /// <summary>
        /// True only when at least one series has this code in this company.
        /// </summary>
        public bool ExisteReg(string codSerie, int codempresa)
        {
            int cantReg;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Serie where codSerie='" + (codSerie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            cantReg = int.Parse(registro["cantreg"].ToString());
            if (cantReg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when any Factura row of the company has codcorrelativo equal to the series code.
        /// </summary>
        public bool SerieEnUsoFactura(string codSerie, int codempresa)
        {
            int cantReg;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Factura where codcorrelativo='" + (codSerie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            cantReg = int.Parse(registro["cantreg"].ToString());
            if (cantReg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same test as SerieEnUsoFactura, run against DevolucionFactura.
        /// </summary>
        public bool SerieEnUsoNcredito(string codSerie, int codempresa)
        {
            int cantReg;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DevolucionFactura where codcorrelativo='" + (codSerie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            cantReg = int.Parse(registro["cantreg"].ToString());
            if (cantReg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same test as SerieEnUsoFactura, run against Retencionp; Eliminar runs none of these
        /// checks itself.
        /// </summary>
        public bool SerieEnUsoRetencion(string codSerie, int codempresa)
        {
            int cantReg;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionp where codcorrelativo='" + (codSerie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            cantReg = int.Parse(registro["cantreg"].ToString());
            if (cantReg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Inserts the counters, codalmacen, modulo, tipofacturacion and the flags; modulo2 to
        /// modulo6, direstablecimiento, codigo, logo, NombreComercial, formatoFactura and
        /// copiasFactura are not in the column list, so they are left to the database on a new row.
        /// descripcion is used without a null fallback.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "insert into Serie(codSerie,descripcion,numero,numeroret,numeronc,numeroguia,numerond,numerolq,sucursal,codalmacen,modulo,codempresa,tipofacturacion,fijo,documentoManual,inhabilitada,emiteRet,ventaCredito)  values('" + (this.pcodSerie ?? "").Replace("'", "''") + "','" + this.pdescripcion.Replace("'", "''") + "'," + this.pnumero.ToString() + "," + this.pnumeroret.ToString() + "," + this.pnumeronc.ToString() + "," + this.pnumeroguia.ToString() + "," + this.pnumerond.ToString() + "," + this.pnumerolq.ToString() + "," + this.psucursal.ToString() + ",'" + (this.pcodalmacen ?? "").Replace("'", "''") +  "','" + (this.pmodulo ?? "").Replace("'", "''") + "'," + this.pcodempresa.ToString() + ",'" + (this.ptipofacturacion ?? "").Replace("'", "''") + "'," + this.pfijo.ToString() + "," + this.pdocumentoManual.ToString() + "," + this.pinhabilitada.ToString() + "," + this.pemiteRet.ToString() + "," + this.pventaCredito.ToString() +  ")";
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Writes the same column subset as Agregar. The WHERE uses the current pcodSerie and
        /// pcodempresa, which SET also writes, so the key columns cannot be renamed this way.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set codSerie='" + (this.pcodSerie ?? "").Replace("'", "''") + "',descripcion='" + this.pdescripcion.Replace("'", "''") + "',numero=" + this.pnumero.ToString() + ",numeroret=" + this.pnumeroret.ToString() + ",numeronc=" + this.pnumeronc.ToString() + ",numeroguia=" + this.pnumeroguia.ToString() + ",numerond=" + this.pnumerond.ToString() + ",numerolq=" + this.pnumerolq.ToString() + ",sucursal=" + this.psucursal.ToString() + ",codalmacen='" + (this.pcodalmacen ?? "").Replace("'", "''") + "',modulo='" + (this.pmodulo ?? "").Replace("'", "''") + "',codempresa="  + this.pcodempresa.ToString() + " , tipofacturacion='" + (this.ptipofacturacion ?? "").Replace("'", "''") + "',fijo=" + this.pfijo.ToString() + ",inhabilitada=" + this.pinhabilitada.ToString() + ",emiteRet=" + this.pemiteRet.ToString() + ",ventaCredito=" + this.pventaCredito.ToString() + ",documentoManual=" + this.pdocumentoManual.ToString() + " where codSerie='" + (this.pcodSerie ?? "").Replace("'", "''") + "' and codempresa=" + this.pcodempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Saves only the printer text fields, the establishment address and codigo for the series
        /// named by pcodSerie and pcodempresa, leaving counters and flags untouched.
        /// </summary>
        public void ModificarImpresoras()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set modulo='" + (this.pmodulo ?? "").Replace("'", "''") + "',modulo2='" + (this.pmodulo2 ?? "").Replace("'", "''") + "', modulo3='" + (this.pmodulo3 ?? "").Replace("'", "''") + "', modulo4='" + (this.pmodulo4 ?? "").Replace("'", "''") + "', modulo5='" + (this.pmodulo5 ?? "").Replace("'", "''") + "', modulo6='" + (this.pmodulo6 ?? "").Replace("'", "''") + "', dirEstablecimiento='" + (this.pdirestablecimiento ?? "").Replace("'", "''") + "', codigo='" + (this.pcodigo ?? "").Replace("'", "''") + "' where codSerie='" + (this.pcodSerie ?? "").Replace("'", "''") + "' and codempresa=" + this.pcodempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Takes the series' formatoFactura; when the series is missing or that column is NULL it
        /// falls back to EmpresaParametros.ladoder, and then to 0. Example: series NULL and ladoder
        /// 2 give 2; no series and no parameters row give 0.
        /// </summary>
        public int ObtenerFormatoFactura(string codserie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro = accesoDatos.RegistroTabla("select isnull((select top 1 formatoFactura from Serie where codempresa=" + codempresa.ToString() + " and codSerie='" + (codserie ?? "").Replace("'", "''") + "'),isnull((select top 1 ladoder from EmpresaParametros where codempresa=" + codempresa.ToString() + "),0)) as formatoFactura");
            if (registro == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(registro["formatoFactura"].ToString());
            }
        }
        /// <summary>
        /// Updates just formatoFactura for the series named by pcodSerie and pcodempresa.
        /// </summary>
        public void ModificarFormatoFactura()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set formatoFactura=" + this.pformatoFactura.ToString() + " where codSerie='" + (this.pcodSerie ?? "").Replace("'", "''") + "' and codempresa=" + this.pcodempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Missing series or NULL column gives 1, and the stored value is clamped into 1..3 before
        /// returning: 0 becomes 1, 5 becomes 3, 2 stays 2.
        /// </summary>
        public int ObtenerCopiasFactura(string codserie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro = accesoDatos.RegistroTabla("select isnull((select top 1 copiasFactura from Serie where codempresa=" + codempresa.ToString() + " and codSerie='" + (codserie ?? "").Replace("'", "''") + "'),1) as copiasFactura");
            if (registro == null)
            {
                return 1;
            }
            else
            {
                int copias = Convert.ToInt32(registro["copiasFactura"].ToString());
                if (copias < 1) copias = 1;
                if (copias > 3) copias = 3;
                return copias;
            }
        }
        public void ModificarCopiasFactura()
        {
            // Clamps the field itself, so after this call the object also holds the saved value,
            // e.g. 7 becomes 3.
            if (this.pcopiasFactura < 1) this.pcopiasFactura = 1;
            if (this.pcopiasFactura > 3) this.pcopiasFactura = 3;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set copiasFactura=" + this.pcopiasFactura.ToString() + " where codSerie='" + (this.pcodSerie ?? "").Replace("'", "''") + "' and codempresa=" + this.pcodempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Moves a series to another codAlmacen, the same column ObtenerCboSucursal filters on.
        /// </summary>
        public void ModificarSerie(string codsucursal, string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set codAlmacen='" + (codsucursal ?? "").Replace("'", "''") + "' where codSerie='" + (serie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Deletes the series row for this company without checking the SerieEnUso methods first.
        /// </summary>
        public void Eliminar(string codSerie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "Delete Serie where codSerie='" + (codSerie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        #endregion
        /// <summary>
        /// Changes fijo only for the named series; other series of the company keep their current
        /// fijo values.
        /// </summary>
        public void ActualizaFijo(int numero, string codSerie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set fijo =" + numero.ToString() + " where codSerie='" + (codSerie ?? "").Replace("'", "''") + "' and  codempresa= " + codempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Returns tipofacturacion together with modulo4 for one series of the company.
        /// </summary>
        public DataTable ObtenerTipoFacturacion(string serie, int codempresa)
        {

            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("select tipofacturacion,modulo4 from Serie where codempresa= " + codempresa.ToString() + " and codSerie='" + (serie ?? "").Replace("'", "''") + "'");
        }
        /// <summary>
        /// Returns the code of a series with fijo = 1, or the text "0" when none exists, so callers
        /// compare against "0" rather than null.
        /// </summary>
        public string ObtenerSerie(int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro = accesoDatos.RegistroTabla("select codSerie from Serie where codempresa= " + codempresa.ToString() + " and fijo =1");
            if (registro == null)
            {
                return "0";
            }
            else
            {
                return registro[0].ToString();
            }
        }
        /// <summary>
        /// Runs spNumeroFactura and parses the first column of the returned row as int; the
        /// procedure must return a row, since the row is read without a null check.
        /// </summary>
        public int ObtenerFactura(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("exec spNumeroFactura '" + (serie ?? "").Replace("'", "''") + "', " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }
        /// <summary>
        /// Same pattern as ObtenerFactura with spNumeroGuia.
        /// </summary>
        public int ObtenerGuia(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("exec spNumeroGuia '" + (serie ?? "").Replace("'", "''") + "', " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }
        /// <summary>
        /// Same pattern as ObtenerFactura with spNumeroncre.
        /// </summary>
        public int ObtenerNcre(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("exec spNumeroncre '" + (serie ?? "").Replace("'", "''") + "', " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }
        /// <summary>
        /// Same pattern as ObtenerFactura with spNumerondeb.
        /// </summary>
        public int ObtenerNdeb(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("exec spNumerondeb '" + (serie ?? "").Replace("'", "''") + "', " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }
        /// <summary>
        /// Same pattern as ObtenerFactura with spNumeroLq.
        /// </summary>
        public int ObtenerLq(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("exec spNumeroLq '" + (serie ?? "").Replace("'", "''") + "', " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }
        /// <summary>
        /// Same pattern as ObtenerFactura with spNumeroReten.
        /// </summary>
        public int ObtenerReten(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("exec spNumeroReten '" + (serie ?? "").Replace("'", "''") + "', " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }
        /// <summary>
        /// Overwrites numeroret with the number supplied, so the caller decides the new counter
        /// value.
        /// </summary>
        public void ActualizaRet(int numero, string codSerie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set numeroret =" + numero.ToString() + " where codSerie='" + (codSerie ?? "").Replace("'", "''") + "' and  codempresa= " + codempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Increments numeroLq inside the UPDATE itself, e.g. 41 becomes 42, instead of taking a
        /// number from the caller.
        /// </summary>
        public void ActualizaLiq(string codSerie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set numeroLq =numeroLq+1 where codSerie='" + (codSerie ?? "").Replace("'", "''") + "' and  codempresa= " + codempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Overwrites numeroguia with the number supplied, like ActualizaRet.
        /// </summary>
        public void ActualizaGuia(int numero, string codSerie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update Serie set numeroguia =" + numero.ToString() + " where codSerie='" + (codSerie ?? "").Replace("'", "''") + "' and  codempresa= " + codempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Same pattern as ObtenerReten but calls spNumeroReten1.
        /// </summary>
        public int ObtenerReten_n(string serie, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("exec spNumeroReten1 '" + (serie ?? "").Replace("'", "''") + "', " + codempresa.ToString() + " ");
            return int.Parse(registro[0].ToString());
        }
    }
}
