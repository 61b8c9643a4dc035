/*
 * Reads and writes supplier quotations for articles in ArticuloCotizacion; Modificar locates a row
 * by article, company and supplier together. Both loading constructors keep only the lowest-cost
 * quotation, taking the first row ordered by costo ascending. One searches across all suppliers
 * and the other within a single supplier. ObtenerTodos and ObtenerMenor return tables with the
 * same ordering. Agregar and Modificar write the object's current fields, while Eliminar works
 * from its arguments and removes the article's quotations from every supplier.
 */
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ArticuloCotizacion
    {
        /// <summary>
        /// With codempresa and codproveedor, identifies the row that Modificar rewrites.
        /// </summary>
        private string pcodarticulo;
        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value ; }
        }

        private string pcodproveedor;
        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value ; }
        }

        private string pcomentario;
        public string comentario
        {
            get { return pcomentario; }
            set { pcomentario = value ; }
        }

        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value ; }
        }

        private double pcosto;
        public double costo
        {
            get { return pcosto; }
            set { pcosto = value ; }
        }

        private double pvariacion;
        public double variacion
        {
            get { return pvariacion; }
            set { pvariacion = value ; }
        }

        /// <summary>
        /// The empty-date placeholder 01/01/1901 is used when loading; the date is written as
        /// yyyyMMdd text.
        /// </summary>
        private DateTime pfecha;
        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value ; }
        }


        public ArticuloCotizacion()
        {

        }

        /// <summary>
        /// Loads the cheapest quotation for the article across suppliers; when several share the
        /// lowest cost, the database picks which comes first. With no match, every field is empty,
        /// zero or the placeholder, and the requested article code is not kept.
        /// </summary>
        public ArticuloCotizacion(string codarticulo ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            DataRow dr = BD.RegistroTabla("select top 1 codarticulo,codproveedor,comentario,costo,variacion,fecha,codempresa from ArticuloCotizacion where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString()+ " order by costo asc");
            if (dr !=  null)
            {
                pcodarticulo = dr["codarticulo"].ToString();
                pcodproveedor = dr["codproveedor"].ToString();
                pcomentario = dr["comentario"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                // costo and variacion are parsed in the current culture with no empty check, so a
                // NULL in either throws.
                pcosto = double.Parse(dr["costo"].ToString());
                pvariacion = double.Parse(dr["variacion"].ToString());
                if (dr["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(dr["fecha"].ToString());
                }
            }
            else
            {
                pcodarticulo = "";
                pcodproveedor = "";
                pcomentario = "";
                pcodempresa = 0;
                pcosto = 0;
                pvariacion = 0;
                pfecha = Convert.ToDateTime("01/01/1901");
            }
        }


        /// <summary>
        /// Same as the two-argument constructor but limited to one supplier, so it returns that
        /// supplier's lowest quoted cost.
        /// </summary>
        public ArticuloCotizacion(string codarticulo, int codempresa,string codproveedor)
        {
            DBDatos BD = new DBDatos();
            DataRow dr = BD.RegistroTabla("select top 1 codarticulo,codproveedor,comentario,costo,variacion,fecha,codempresa from ArticuloCotizacion where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString()+ " and codproveedor = '" + TextoSql(codproveedor) + "'order by costo asc");
            if (dr !=  null)
            {
                pcodarticulo = dr["codarticulo"].ToString();
                pcodproveedor = dr["codproveedor"].ToString();
                pcomentario = dr["comentario"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pcosto = double.Parse(dr["costo"].ToString());
                pvariacion = double.Parse(dr["variacion"].ToString());
                if (dr["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(dr["fecha"].ToString());
                }
            }
            else
            {
                pcodarticulo = "";
                pcodproveedor = "";
                pcomentario = "";
                pcodempresa = 0;
                pcosto = 0;
                pvariacion = 0;
                pfecha = Convert.ToDateTime("01/01/1901");
            }
        }

        /// <summary>
        /// Doubles single quotes and maps null to an empty string for use inside quoted SQL
        /// literals.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Counts quotations for the whole company, across all articles and suppliers.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos BD = new DBDatos();
            return int.Parse(BD.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloCotizacion where codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
        }

        /// <summary>
        /// Lists every supplier's quotation for the article, cheapest first; codempresa is not
        /// among the returned columns.
        /// </summary>
        public DataTable ObtenerTodos(string codarticulo, int codempresa )
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("select codarticulo,codproveedor,comentario,costo,variacion,fecha from ArticuloCotizacion where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString() +"  order by costo asc");
        }

        /// <summary>
        /// Returns a table of at most one row, holding the quotation the two-argument constructor
        /// would load.
        /// </summary>
        public DataTable ObtenerMenor(string codarticulo, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("select top 1 codarticulo,codproveedor,comentario,costo,variacion,fecha from ArticuloCotizacion where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString() + " order by costo asc");
        }

        /// <summary>
        /// True when any supplier has a quotation for the article in this company.
        /// </summary>
        public bool ExisteReg(string codarticulo , int codempresa)
        {
            DBDatos BD = new DBDatos();
            if (int.Parse(BD.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloCotizacion where codarticulo='" + TextoSql(codarticulo) + "'and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sends the same count query as ExisteReg and returns true on any match.
        /// </summary>
        public bool ExisteRegAlguno(string codarticulo , int codempresa)
        {
            DBDatos BD = new DBDatos();
            if (int.Parse(BD.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloCotizacion where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the current fields. costo and variacion are written inside quotes with a dot
        /// decimal separator, and fecha as yyyyMMdd.
        /// </summary>
        public void Agregar()
        {
            DBDatos BD = new DBDatos();
            string SqlQuery = "insert into ArticuloCotizacion(codarticulo,codproveedor,comentario,codempresa,costo,variacion,fecha) " +
                "values('" + TextoSql(pcodarticulo) + "','" + TextoSql(pcodproveedor) + "','" + TextoSql(pcomentario) + "'," + pcodempresa.ToString() + ", '" + pcosto.ToString().Replace(",", ".") + "','" + pvariacion.ToString().Replace(",", ".") + "','" + pfecha.ToString("yyyyMMdd") + "')";
            BD.ActualizarTabla(SqlQuery);
        }


        /// <summary>
        /// The article, company and supplier appear in both SET and WHERE, so this call cannot
        /// change them. Only comentario, costo, variacion and fecha are actually updated.
        /// </summary>
        public void Modificar()
        {
            DBDatos BD = new DBDatos();
            string SqlQuery;

            SqlQuery = "update ArticuloCotizacion " +
            "set codarticulo='" + TextoSql(pcodarticulo) + "',codproveedor='" + TextoSql(pcodproveedor) + "',comentario='" + TextoSql(pcomentario) + "',codempresa=" + pcodempresa.ToString() + ",costo =" + pcosto.ToString().Replace(",", ".") + ",variacion=" + pvariacion.ToString().Replace(",", ".") + ",fecha='" + pfecha.ToString("yyyyMMdd") + "' where codarticulo='" + TextoSql(pcodarticulo) + "' and codempresa=" + pcodempresa.ToString() + " and codproveedor='" + TextoSql(pcodproveedor) + "'";
            BD.ActualizarTabla(SqlQuery);
        }

        /// <summary>
        /// Removes every supplier's quotation for the article in the company, not a single row.
        /// </summary>
        public void Eliminar(string codarticulo, int codempresa )
        {
            DBDatos BD = new DBDatos();
            string SqlQuery;
            SqlQuery = "Delete ArticuloCotizacion where codarticulo='" + TextoSql(codarticulo) + "' and codempresa=" + codempresa.ToString() +"";
            BD.ActualizarTabla(SqlQuery);
        }

        public void ActualizaCostoCotizacion_DesdeCompra(double costo, string codarticulo, string codproveedor,int codempresa)
        {


        }


    }
}
