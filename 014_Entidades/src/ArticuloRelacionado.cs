using System;

using DBAccess;
using System.Data;
using ClosedXML.Excel;
namespace Entidades
{
     public class ArticuloRelacionado 
    {
        #region DECLARACION ENTIMADA 

        private string pcodarticulo;
        private string pcodarticuloR;
        private int pcodempresa;
        private double pcantidad;
        private int pprimario;
        private string paux;
        private double pvalor;
        #endregion

        #region Campos
        /// <summary>
        /// Representa el codigo del accesorio
        /// </summary>
        public string codarticulo
        {
            set { pcodarticulo = value; }
            get { return pcodarticulo; }

        }
        /// <summary>
        /// Representa el codigo relacionado
        /// </summary>
        public string codarticuloR
        {
            set { pcodarticuloR = value; }
            get { return pcodarticuloR; }

        }

        /// <summary>
        /// Representa la propiedad codempresa
        /// </summary>
        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }

        }
        /// <summary>
        /// Representa la propiedad cantidad
        /// </summary>
        public double cantidad
        {
            set { pcantidad = value; }
            get { return pcantidad; }

        }
        /// <summary>
        /// Representa la propiedad primario
        /// </summary>
        public int primario
        {
            set { pprimario = value; }
            get { return pprimario; }

        }
        /// <summary>
        /// Representa la propiedad aux
        /// </summary>
        public string aux
        {
            set { paux = value; }
            get { return paux; }
        }
       

        /// <summary>
        /// Representa la propiedad valor
        /// </summary>
        public double valor
        {
            set { pvalor = value; }
            get { return pvalor; }

        }
       
        #endregion

        #region Metodos

         /// <summary>
         /// Escapa las comillas simples de un valor de texto para la sentencia SQL
         /// </summary>
         private static string Texto(string valor)
         {
             return valor == null ? null : valor.Replace("'", "''");
         }

         /// <summary>
         /// Obtiene los datos de codarticulo o codarticulaR
         /// </summary>
         /// <returns></returns>
         public DataTable ObtenerTodos(string codarticulo, int codempresa)
         {
             DBDatos db = new DBDatos();
             // The name comes from the related article (codarticuloR), and rows are sorted by
             // quantity.
             DataTable tabla = db.DatosTabla(@"SELECT codarticulo,codarticuloR,nombre=(select top 1 nombre from articulo where codempresa=ArticuloRelacionado.codempresa and codarticulo=codarticuloR),codempresa,cantidad,primario,aux,valor FROM ArticuloRelacionado where codarticulo='" + Texto(codarticulo) +
                                          "' and codempresa="+codempresa.ToString()+" order by cantidad" );
             
             return tabla;
         }

         /// <summary>
         /// Obtiene los datos de codarticulo o codarticulaR consultando el codigo comparando el filtro pasado al query
         /// </summary>
         /// <returns></returns>
         public DataTable ObtenerTodos2(string codarticulo, int codempresa)
         {
             DBDatos db = new DBDatos();
             // Union of three cases: articles linked from the code, the parent when the code is
             // itself a linked one (quantity fixed at 1), and the parent's other linked articles
             // excluding the code; UNION also removes duplicate rows.
             DataTable tabla = db.DatosTabla("SELECT codarticuloR, nombre=(select top 1 nombre from articulo where codempresa=ArticuloRelacionado.codempresa and codarticulo=codarticuloR), " +
 " codimp=(select top 1 codimp from articulo where codempresa=ArticuloRelacionado.codempresa and codarticulo=codarticuloR), " +
 " codmedida=(select top 1 codmedida from articulo where codempresa=ArticuloRelacionado.codempresa and codarticulo=codarticuloR) ,cantidad FROM ArticuloRelacionado where codarticulo='" + Texto(codarticulo) +
                                          "' and codempresa=" + codempresa.ToString() + " " +
 " UNION " +
 " SELECT codarticulo, nombre=(select top 1 nombre from articulo where codempresa=ArticuloRelacionado.codempresa and articulo.codarticulo=ArticuloRelacionado.codarticulo), " +
 " codimp=(select top 1 codimp from articulo where codempresa=ArticuloRelacionado.codempresa and articulo.codarticulo=ArticuloRelacionado.codarticulo), " +
 " codmedida=(select top 1 codmedida from articulo where codempresa=ArticuloRelacionado.codempresa and articulo.codarticulo=ArticuloRelacionado.codarticulo) , 1 as cantidad FROM ArticuloRelacionado where codarticuloR='" + Texto(codarticulo) +
                "' and codempresa=" + codempresa.ToString() + " " +
 " UNION" +
 " SELECT codarticuloR, nombre=(select top 1 nombre from articulo where codempresa=ArticuloRelacionado.codempresa and codarticulo=codarticuloR), " +
 " codimp=(select top 1 codimp from articulo where codempresa=ArticuloRelacionado.codempresa and codarticulo=codarticuloR), " +
 " codmedida=(select top 1 codmedida from articulo where codempresa=ArticuloRelacionado.codempresa and articulo.codarticulo=ArticuloRelacionado.codarticuloR), " +
 " cantidad FROM ArticuloRelacionado where  codarticulo=(SELECT top 1 ss.codarticulo from ArticuloRelacionado ss where ss.codempresa=" + codempresa.ToString() + " and ss.codarticuloR='" + Texto(codarticulo) + 
 "') " + 
 " and codarticuloR <> '" + Texto(codarticulo) +
               "'" +
               " and codempresa=" + codempresa.ToString() + " ");

             return tabla;
         }

         /// <summary>
         /// Agrega un registro a la tabla ArticuloRelacionado 
         /// </summary>
         public void Agregar()
         {
             //Definir un objeto para acceso al a capa de datos
             DBDatos db = new DBDatos();

             string sql = "insert into ArticuloRelacionado(codarticulo,codarticuloR,codempresa,cantidad,primario,aux,valor)  values('" + Texto(pcodarticulo) + "','" + Texto(pcodarticuloR) +
                 "'," + pcodempresa.ToString() + "," + pcantidad.ToString().Replace(",", ".") + "," +
                 pprimario.ToString() + ",'" + Texto(paux) + "'," + pvalor.ToString().Replace(",", ".") + ")";
               db.ActualizarTabla(sql);
         }

         /// <summary>
         /// Borra un registro en la tabla ArticuloRelacionado por codigo y codempresa
         /// </summary>
         public void Eliminar(string codarticulo, int codempresa)
         {
             //Definir un objeto para acceso al a capa de datos
             DBDatos db = new DBDatos();
             // Removes every relation of the parent article in the company, so a save must re-add
             // all of them after this call.
             string sql = "Delete ArticuloRelacionado where codarticulo='" + Texto(codarticulo) + "' and codempresa="+codempresa.ToString();
             db.ActualizarTabla(sql);
         }

        #endregion
    }
}
