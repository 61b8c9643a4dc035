/*
 * Holds one company's row of EmpresaParametros as fields with matching properties, and offers
 * methods that read related tables and write columns back. The int constructor loads the row; when
 * no row exists it falls back to zeros, an empty campo and a 01/01/1901 date. Top1, Top2 and
 * Atajos return DataTables instead of filling the object. Most update methods take their values as
 * arguments and write to the table without touching the fields. ActualizarLogo2 is the exception:
 * it uses codempresa and logo2 from the instance. Logos move between Image and byte[] through
 * Image2Bytes and Bytes2Image.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DBAccess;

namespace Entidades
{
    public class EmpresaParametros
    {
        #region Atributos
        /// <summary>
        /// These are the backing fields for the properties below; only the int constructor fills
        /// them from the database, and among the update methods only ActualizarLogo2 reads any of
        /// them.
        /// </summary>
        private int pcodempresa;
        private int pmanejoinv_pendiente;
        private int ptransferenciaAuto;
        private int pinv_abierto;
        private int ptipoemisionfe;
        private int pbuscaRucSri;
        private string pcampo;
        /// <summary>
        /// This holds 01/01/1901 when the stored date is NULL or no row was found.
        /// </summary>
        private DateTime pfechacad;
        private int ppromediodeventa;
        private int pcajaUniversal;
        private int pCostodeVentas;
        private int pMasIVA;
        private int perrorInv;
        private int pautoriza;
        private int pice;
        private int pchat;
        private int pContabilizar;
        private int pbusquedaChang;
        private int pordenDiarios;
        private int pValorDispar;
        private int plimitePagina;
        private int pborde;
        private int pmacedonia;
        private int pladoizq;
        private int pladoder;
        private int pnotaGr;
        private int psucursal;
        private int palerta_Costo;
        /// <summary>
        /// This stays null when the column is NULL, when the bytes cannot be decoded, or when no
        /// row was found.
        /// </summary>
        private Image plogo2;
        private int pcreditoAuto;
        private int pcontador;
        private int pinv_selectivo;
        private int penvioAuto1;
        private int penvioAuto2;
        private int pautorizacion;
        #endregion
        #region metodos
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public int manejoinv_pendiente
        {
            get { return pmanejoinv_pendiente; }
            set { pmanejoinv_pendiente = value; }
        }
        public int transferenciaAuto
        {
            get { return ptransferenciaAuto; }
            set { ptransferenciaAuto = value; }
        }
        public int inv_abierto
        {
            get { return pinv_abierto; }
            set { pinv_abierto = value; }
        }
        public int tipoemisionfe
        {
            get { return ptipoemisionfe; }
            set { ptipoemisionfe = value; }
        }
        public int buscaRucSri
        {
            get { return pbuscaRucSri; }
            set { pbuscaRucSri = value; }
        }        
        /// <summary>
        /// ActualizarParametros writes this column from its ruta argument.
        /// </summary>
        public string campo
        {
            get { return pcampo; }
            set { pcampo = value; }
        }
        public DateTime fechacad
        {
            get { return pfechacad; }
            set { pfechacad = value; }
        }
        public int promediodeventa
        {
            get { return ppromediodeventa; }
            set { ppromediodeventa = value; }
        }
        public int cajaUniversal
        {
            get { return pcajaUniversal; }
            set { pcajaUniversal = value; }
        }
        public int CostodeVentas
        {
            get { return pCostodeVentas; }
            set { pCostodeVentas = value; }
        }
        public int MasIVA
        {
            get { return pMasIVA; }
            set { pMasIVA = value; }
        }
        public int errorInv
        {
            get { return perrorInv; }
            set { perrorInv = value; }
        }
        public int autoriza
        {
            get { return pautoriza; }
            set { pautoriza = value; }
        }
        public int ice
        {
            get { return pice; }
            set { pice = value; }
        }
        /// <summary>
        /// ActualizarParametros writes this column from its Imprimir argument.
        /// </summary>
        public int chat
        {
            get { return pchat; }
            set { pchat = value; }
        }
        /// <summary>
        /// ActualizarContabilidadEnLinea writes this column in the table but does not change this
        /// property.
        /// </summary>
        public int Contabilizar
        {
            get { return pContabilizar; }
            set { pContabilizar = value; }
        }
        public int busquedaChang
        {
            get { return pbusquedaChang; }
            set { pbusquedaChang = value; }
        }
        public int ordenDiarios
        {
            get { return pordenDiarios; }
            set { pordenDiarios = value; }
        }
        public int ValorDispar
        {
            get { return pValorDispar; }
            set { pValorDispar = value; }
        }
        public int limitePagina
        {
            get { return plimitePagina; }
            set { plimitePagina = value; }
        }
        public int borde
        {
            get { return pborde; }
            set { pborde = value; }
        }
        public int macedonia
        {
            get { return pmacedonia; }
            set { pmacedonia = value; }
        }
        public int ladoizq
        {
            get { return pladoizq; }
            set { pladoizq = value; }
        }
        public int ladoder
        {
            get { return pladoder; }
            set { pladoder = value; }
        }
        public int notaGr
        {
            get { return pnotaGr; }
            set { pnotaGr = value; }
        }
        public int sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }
        public int alerta_Costo
        {
            get { return palerta_Costo; }
            set { palerta_Costo = value; }
        }
        public Image logo2
        {
            get { return plogo2; }
            set { plogo2 = value; }
        }
        public int creditoAuto
        {
            get { return pcreditoAuto; }
            set { pcreditoAuto = value; }
        }
        /// <summary>
        /// ActualizarParametros writes this column from its modConta argument.
        /// </summary>
        public int contador
        {
            get { return pcontador; }
            set { pcontador = value; }
        }


        public int inv_selectivo
        {
            get { return pinv_selectivo; }
            set { pinv_selectivo = value; }
        }
        public int envioAuto1
        {
            get { return penvioAuto1; }
            set { penvioAuto1 = value; }
        }
        public int envioAuto2
        {
            get { return penvioAuto2; }
            set { penvioAuto2 = value; }
        }
        /// <summary>
        /// ActualizarParametros writes this column from its autorizacionenvioAuto2 argument.
        /// </summary>
        public int autorizacion
        {
            get { return pautorizacion; }
            set { pautorizacion = value; }
        }
     #endregion

        #region Controladores
        /// <summary>
        /// Every field keeps its .NET default: 0, a null campo and logo2, and DateTime.MinValue
        /// rather than the 01/01/1901 that the other constructor uses.
        /// </summary>
        public EmpresaParametros()
        {
        }

        /// <summary>
        /// Loads the row for codempresa. When the row is missing, codempresa itself is left at 0,
        /// which callers can use to tell that nothing was found.
        /// </summary>
        public EmpresaParametros(int codempresa)
        {
            DBDatos d = new DBDatos();
            string sql = "select codempresa,fechacad,campo,manejoinv_pendiente,tipoemisionfe,buscaRucSri,TransferenciaAuto,inv_abierto,promediodeventa,cajaUniversal," +
                "CostodeVentas,MasIVA,errorInv,autoriza,ice,chat,Contabilizar,busquedaChang,ordenDiarios,ValorDispar,limitePagina,borde," +
                "macedonia,ladoizq,ladoder,notaGr,Sucursal,alerta_Costo,logo2,creditoAuto,contador,inv_selectivo,envioAuto1,envioAuto2,autorizacion from EmpresaParametros where codempresa=" + codempresa.ToString() + " ";
            DataRow consulta = d.RegistroTabla(sql);

            // Every int column must be non-NULL: a DBNull becomes an empty string through
            // ToString, and int.Parse then throws FormatException.
            if (consulta != null)
            {
                pcodempresa = int.Parse(consulta["codempresa"].ToString());
                pmanejoinv_pendiente = int.Parse(consulta["manejoinv_pendiente"].ToString());
                // The SELECT names this column TransferenciaAuto, but DataRow lookup falls back to
                // a case-insensitive match, so the lowercase name still resolves; the same holds
                // for sucursal against Sucursal.
                ptransferenciaAuto = int.Parse(consulta["transferenciaAuto"].ToString());
                pinv_abierto = int.Parse(consulta["inv_abierto"].ToString());
                ptipoemisionfe = int.Parse(consulta["tipoemisionfe"].ToString());
                pbuscaRucSri = int.Parse(consulta["buscaRucSri"].ToString());
                pcampo = consulta["campo"].ToString();
                ppromediodeventa = int.Parse(consulta["promediodeventa"].ToString());
                pcajaUniversal = int.Parse(consulta["cajaUniversal"].ToString());

                // A NULL date becomes an empty string and is replaced by 01/01/1901. Because day
                // and month are both 01, the text reads the same under day-first and month-first
                // cultures.
                if (consulta["fechacad"].ToString() == "")
                {
                    pfechacad = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    // The value goes through text and back, so parsing uses the current culture.
                    pfechacad = Convert.ToDateTime(consulta["fechacad"].ToString());
                }
                pCostodeVentas = int.Parse(consulta["CostodeVentas"].ToString());
                pMasIVA = int.Parse(consulta["MasIVA"].ToString());
                perrorInv = int.Parse(consulta["errorInv"].ToString());
                pautoriza = int.Parse(consulta["autoriza"].ToString());
                pice = int.Parse(consulta["ice"].ToString());
                pchat = int.Parse(consulta["chat"].ToString());
                pContabilizar = int.Parse(consulta["Contabilizar"].ToString());
                pbusquedaChang = int.Parse(consulta["busquedaChang"].ToString());
                pordenDiarios = int.Parse(consulta["ordenDiarios"].ToString());
                pValorDispar = int.Parse(consulta["ValorDispar"].ToString());
                plimitePagina = int.Parse(consulta["limitePagina"].ToString());
                pborde = int.Parse(consulta["borde"].ToString());
                pmacedonia = int.Parse(consulta["macedonia"].ToString());
                pladoder = int.Parse(consulta["ladoder"].ToString());
                pladoizq = int.Parse(consulta["ladoizq"].ToString());
                pnotaGr = int.Parse(consulta["notaGr"].ToString());
                psucursal = int.Parse(consulta["sucursal"].ToString());
                palerta_Costo = int.Parse(consulta["alerta_Costo"].ToString());
                pcreditoAuto = int.Parse(consulta["creditoAuto"].ToString());
                pcontador = int.Parse(consulta["contador"].ToString());

                pinv_selectivo = int.Parse(consulta["inv_selectivo"].ToString());
                penvioAuto1 = int.Parse(consulta["envioAuto1"].ToString());
                penvioAuto2 = int.Parse(consulta["envioAuto2"].ToString());
                pautorizacion = int.Parse(consulta["autorizacion"].ToString());

                // logo2 is skipped when NULL and decoded otherwise; an unreadable image leaves the
                // field null, as Bytes2Image returns null.
                if (consulta["logo2"] != DBNull.Value)
                    plogo2 = Bytes2Image((byte[])consulta["logo2"]);
            }
            else
            {
                // These are the same defaults as a NULL date and an empty campo would give; plogo2
                // stays null.
                pcodempresa = 0;
                pmanejoinv_pendiente = 0;
                ptransferenciaAuto = 0;
                pinv_abierto = 0;
                ptipoemisionfe = 0;
                pbuscaRucSri = 0;
                pfechacad = Convert.ToDateTime("01/01/1901");
                pcampo = "";
                ppromediodeventa = 0;
                pcajaUniversal = 0;
                pCostodeVentas = 0;
                pMasIVA = 0;
                perrorInv = 0;
                pautoriza = 0;
                pice = 0;
                pchat = 0;
                pContabilizar = 0;
                pbusquedaChang = 0;
                pordenDiarios = 0;
                pValorDispar = 0;
                plimitePagina = 0;
                pborde = 0;
                pmacedonia = 0;
                pladoder = 0;
                pladoizq = 0;
                pnotaGr = 0;
                psucursal = 0;
                palerta_Costo = 0;
                pcreditoAuto = 0;
                pcontador = 0;
                pinv_selectivo = 0;
                penvioAuto1 = 0;
                penvioAuto2 = 0;
                pautorizacion = 0;

            }
        }

        /// <summary>
        /// Returns the matching rows as a table instead of filling the object; unlike the
        /// constructor, it leaves out logo2 and creditoAuto.
        /// </summary>
        public DataTable Top1(int codempresa)
        {
            DBDatos d = new DBDatos();
            string sql = "select codempresa,fechacad,campo,manejoinv_pendiente,tipoemisionfe,buscaRucSri,TransferenciaAuto, inv_abierto,promediodeventa,cajaUniversal," +
                "CostodeVentas,MasIVA,errorInv,autoriza,ice,chat,Contabilizar,busquedaChang, ordenDiarios,ValorDispar,limitePagina,borde," +
                "macedonia,ladoder,ladoizq,notaGr,sucursal,alerta_Costo,contador,inv_selectivo, envioAuto1,envioAuto2,autorizacion  from EmpresaParametros where codempresa=" + codempresa.ToString();
            DataTable consulta = d.DatosTabla(sql);
                        
            return consulta;
        }
       /// <summary>
       /// Reads the company's rows from EmpresaParametros2: parametro1 to parametro10,
       /// leyendaRevision and DirQr.
       /// </summary>
       public DataTable Top2(int codempresa)
        {
            DBDatos d = new DBDatos();
            string sql = "select codempresa,parametro1,parametro2,parametro3,parametro4,parametro5,parametro6,parametro7,parametro8,parametro9,parametro10,leyendaRevision,DirQr " +
                " from EmpresaParametros2 where codempresa=" + codempresa.ToString();
            DataTable consulta = d.DatosTabla(sql);

            return consulta;
        }
        /// <summary>
        /// Returns every codciudad and tarifaiva pair stored for the company in empresaatajos.
        /// </summary>
        public DataTable Atajos(int codempresa)
        {
            DBDatos d = new DBDatos();
            string sql = "select codciudad,tarifaiva from empresaatajos where codempresa=" + codempresa.ToString();
            DataTable consulta = d.DatosTabla(sql);

            return consulta;
        }
      
        /// <summary>
        /// Writes only the Contabilizar column; pContabilizar on this object keeps its old value
        /// until the row is loaded again.
        /// </summary>
        public void ActualizarContabilidadEnLinea(int valor, int codempresa)
        {
            DBDatos d = new DBDatos();
            string sql = "update EmpresaParametros set Contabilizar=" + valor.ToString() + " where codempresa=" + codempresa.ToString();
            d.ActualizarTabla(sql);
        }

        public void ActualizarLogo233(Image valor, int codempresa)
        {
            DBDatos d = new DBDatos();
            string sql = "update EmpresaParametros set logo2= @logo where codempresa=" + codempresa.ToString();
            d.ActualizarTabla(sql, Image2Bytes(valor), "logo");

        }
        /// <summary>
        /// Saves this object's logo2 under its own codempresa, so codempresa must be set or loaded
        /// first; with a codempresa of 0 the UPDATE targets company 0.
        /// </summary>
        public void ActualizarLogo2()
        {
            // A blank bitmap is created on every call but stored only when plogo2 is null, so the
            // column then receives a blank 100 by 100 image rather than NULL; the bitmap is
            // disposed at the end either way.
            Image img = new Bitmap(100, 100);
            DBDatos d = new DBDatos();
            if (plogo2 != null)
            {
                string validLogo = "update empresaParametros set logo2= @logo where codempresa=" + pcodempresa.ToString();
                d.ActualizarTabla(validLogo, Image2Bytes(plogo2), "logo");
            }
            else
            {
                string validLogo = "update empresaParametros set logo2= @logo where codempresa=" + pcodempresa.ToString();
                d.ActualizarTabla(validLogo, Image2Bytes(img), "logo");
            }
            img.Dispose();

        }
        /// <summary>
        /// Several arguments go into columns with different names: Imprimir to chat, inv to
        /// inv_abierto, busc to buscaRucSri, modConta to contador, autorizacionenvioAuto2 to
        /// autorizacion, and ruta to campo. Only the table changes; this object's fields are not
        /// updated.
        /// </summary>
        public void ActualizarParametros(int ice, int inv, int busc, int masIVA, int Imprimir, int busquedaChang, int ValorDispar, int LimitePagina, int cajaUniversal, int Borde, int Macedonia, int notaGr, int Sucursal, int alerta_Costo, int modConta, int envioAuto1, int envioAuto2, int autorizacionenvioAuto2, string ruta, int codempresa)
        {
            DBDatos d = new DBDatos();
            // A null ruta is stored as an empty string, and each single quote is doubled so it
            // stays inside the literal; for example C:\a'b is written as 'C:\a''b'.
            string sql = "update EmpresaParametros set ice=" + ice.ToString() + ",inv_abierto=" + inv.ToString() + ",buscaRucSri=" + busc.ToString() + ",MasIVA=" + masIVA.ToString() + 
                ",chat=" + Imprimir.ToString()+ ",busquedaChang=" +busquedaChang.ToString() + 
        ",ValorDispar=" + ValorDispar.ToString() + ",LimitePagina=" + LimitePagina.ToString() + ",borde=" + Borde.ToString() + 
        ",cajaUniversal=" + cajaUniversal.ToString() + ",macedonia=" + Macedonia.ToString() + ",notaGr=" + notaGr.ToString() + 
        ",sucursal=" + Sucursal.ToString() + ",alerta_Costo=" + alerta_Costo.ToString() + ",contador =" + modConta.ToString() + 
        ",envioAuto1 =" + envioAuto1.ToString() + ",envioAuto2 =" + envioAuto2.ToString() + ",autorizacion =" + autorizacionenvioAuto2.ToString() + 
        ",campo='" + (ruta ?? "").Replace("'", "''") +  
        "'  where codempresa=" + codempresa.ToString();
            d.ActualizarTabla(sql);
        }

        /// <summary>
        /// The argument pordenDiarios hides the field of the same name, so the argument is what
        /// gets written and the field is left unchanged.
        /// </summary>
        public void ActualizarOrdenDiarios(int pordenDiarios, int codempresa)
        {
            DBDatos d = new DBDatos();
            string sql = "update EmpresaParametros set ordenDiarios=" + pordenDiarios.ToString() + " where codempresa=" + codempresa.ToString();
            d.ActualizarTabla(sql);
        }
        public static byte[] Image2Bytes(System.Drawing.Image img)
        {
            // Conversion is handed to Articulo, so the stored byte format is whatever that method
            // produces.
            return Articulo.Image2Bytes(img);
        }
         /// <summary>
         /// Returns null both for null input and for bytes that Bitmap cannot read; the exception
         /// in that case is swallowed by the empty catch.
         /// </summary>
         public static Image Bytes2Image(byte[] bytes)
        {
            if (bytes == null)
                return null;

            // The stream is not disposed because a Bitmap built from a stream needs that stream to
            // stay open for the bitmap's lifetime.
            MemoryStream m = new MemoryStream(bytes);
            
            Bitmap bitm = null;
            try
            {
                bitm = new Bitmap(m);
            }
            catch (Exception) { }
            return bitm;

        }
         #endregion
    }
}
