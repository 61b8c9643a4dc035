/*
 * Stores QR data for a document, identified by document type, number and company, in the
 * documentoqr table. Agregar saves the QR as image bytes, Agregar2 saves qrdireccion text instead,
 * and Eliminar deletes by the same three keys. Bytes2Image turns stored bytes back into an image.
 */
using System;
using DBAccess;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Entidades
{
    public class DocumentoQR
    {
        private string ptipodoc;
        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }
        private Int64 pnumero;
        public Int64 numero
        {
            get { return pnumero; }
            set { pnumero = value; }
        }
        private Image pqrcodigo;
        public Image qrcodigo
        {
            get { return pqrcodigo; }
            set { pqrcodigo = value; }
        }
        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        private string pqrdireccion;
        public string qrdireccion
        {
            get { return pqrdireccion; }
            set { pqrdireccion = value; }
        }
        public DocumentoQR()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// d'x becomes d''x; null becomes an empty string.
        /// </summary>
        private static string Sql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        public void Agregar()
        {
            // A blank 120x120 bitmap is built on every call and stored in place of the QR when
            // qrcodigo is null. It is disposed once the insert has run.
            Image objimagen = new Bitmap(120, 120);

            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            string strsql = "insert into documentoqr(tipodoc,numero,codempresa,qrcodigo) values('" + Sql(ptipodoc) + "'," + pnumero.ToString() + "," + pcodempresa.ToString() + ",@qrcodigo)";
            if (pqrcodigo != null)
            {
                // The image bytes and the name qrcodigo go to the three-argument ActualizarTabla
                // alongside the @qrcodigo placeholder in the statement.
                objDatos.ActualizarTabla(strsql,Image2Bytes(pqrcodigo),"qrcodigo");
            }
            else
            {
                objDatos.ActualizarTabla(strsql, Image2Bytes(objimagen), "qrcodigo");
            }
            objimagen.Dispose();
        }
        /// <summary>
        /// Inserts qrdireccion as text instead of an image; the qrcodigo column is left out of the
        /// insert.
        /// </summary>
        public void Agregar2()
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            string strsql = "insert into documentoqr(tipodoc,numero,codempresa,qrdireccion) values('" + Sql(ptipodoc) + "'," + pnumero.ToString() + "," + pcodempresa.ToString() + ",'" + Sql(pqrdireccion) + "')";
            objDatos.ActualizarTabla(strsql);
        }
        
        public void Eliminar(string tipodoc, Int64 numero, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            string strsql = "Delete documentoqr where tipodoc='" + Sql(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString();
            objDatos.ActualizarTabla(strsql);
        }
        
       
       public static System.Byte[] Image2Bytes(System.Drawing.Image img) {
            return Articulo.Image2Bytes(img);
        }
        /// <summary>
        /// Returns null both for null input and for bytes that Bitmap cannot read, because the
        /// exception is swallowed. The stream is not disposed, since a Bitmap created from a stream
        /// needs that stream open for as long as the image is used.
        /// </summary>
        public static Image Bytes2Image(System.Byte[] bytes)
        {
            if (bytes == null)
                return null;
            MemoryStream strMem = new MemoryStream(bytes);
            System.Drawing.Bitmap img = null;
            try
            {
                img = new System.Drawing.Bitmap(strMem);
            }
            catch (Exception)
            {
            }
            return img;
        }
    }
}
