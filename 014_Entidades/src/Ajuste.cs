/*
 * Maps one adjustment record, keyed by adjustment number and company, between properties and the
 * Ajuste table plus its AjusteAux side table. Each data method opens its own DBDatos and builds a
 * SQL string or parameter list. It then hands that to RegistroTabla for one row, DatosTabla for a
 * table, EjecutarSP for a data set or ActualizarTabla for a write. The keyed constructor fills the
 * fields, and Agregar and Modificar write back from those same fields, so the properties must be
 * set before either call. Listing, search and paging methods take a company code and return raw
 * tables rather than Ajuste objects.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class Ajuste
    {
        int pcodajuste;
        public int codajuste
        {
            get { return pcodajuste; }
            set { pcodajuste = value; }
        }
        DateTime pfecemis;
        public DateTime fecemis
        {
            get { return pfecemis; }
            set { pfecemis = value; }
        }

        string pdescripcion;
        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        string pRUC;
        public string RUC
        {
            get { return pRUC; }
            set { pRUC = value; }
        }
        string ptipo;
        public string tipo
        {
            get { return ptipo; }
            set { ptipo = value; }
        }
        string porigen;
        public string origen
        {
            get { return porigen; }
            set { porigen = value; }
        }
        int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        int pautomatico;
        public int automatico
        {
            get { return pautomatico; }
            set { pautomatico = value; }
        }

        public Ajuste() { }

        /// <summary>
        /// Loads the adjustment for this number and company in one query. RUC, Tipo and Origen each
        /// come from their own top 1 subquery on ajusteaux, and ISNULL turns a missing ajusteaux
        /// row into an empty string rather than a null.
        /// </summary>
        public Ajuste(int codajuste, int codempresa)
        {
            DBDatos Datos = new DBDatos();

            DataRow rw = Datos.RegistroTabla("SELECT codajuste,fecemis,descripcion,automatico,codempresa, isnull((SELECT top 1 rucPrestamo FROM ajusteaux where  codempresa=" + codempresa.ToString() + " and codajuste=" + codajuste.ToString() + "),'') as RUC,isnull((SELECT top 1 tipo FROM ajusteaux where  codempresa=" + codempresa.ToString() + " and codajuste=" + codajuste.ToString() + "),'') as Tipo,isnull((SELECT top 1 origen FROM ajusteaux where  codempresa=" + codempresa.ToString() + " and codajuste=" + codajuste.ToString() + "),'') as Origen  from ajuste where codajuste=" + codajuste.ToString() + " and codempresa=" + codempresa.ToString());
            // When the row is null, every field is reset to 0, an empty string or 1 Jan 1901, so
            // codajuste reads 0 instead of an error being raised.
            if (rw != null)
            {
                pcodajuste = int.Parse(rw["codajuste"].ToString());
                // A NULL fecemis renders as an empty string through ToString and maps to 1 Jan
                // 1901, the same date set for a missing record.
                if (rw["fecemis"].ToString()=="")
                {
                    pfecemis = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecemis = Convert.ToDateTime(rw["fecemis"].ToString());
                    
                }
                pdescripcion =rw["descripcion"].ToString();
                // automatico and codempresa go through int.Parse, so a NULL in either column
                // throws FormatException here.
                pautomatico = int.Parse(rw["automatico"].ToString());
                pcodempresa =int.Parse(rw["codempresa"].ToString());
                porigen = rw["Origen"].ToString();
                pRUC = rw["RUC"].ToString();
                ptipo = rw["Tipo"].ToString();
                
            }
            else
            {
                pcodajuste=0;
                pfecemis = Convert.ToDateTime("01/01/1901");
                pdescripcion  ="";
                pautomatico =0;
                pcodempresa =0;
                porigen ="";
                pRUC ="";
                ptipo ="";
            }
        }

        /// <summary>
        /// Counts all adjustments of the company and parses the single cantreg value as an int.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ajuste where codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codajuste,fecemis,descripcion FROM ajuste where  codempresa=" + codempresa.ToString() +" order by codajuste");
        }

        /// <summary>
        /// Free-text search over the company's adjustments. The criterio text, with its quotes
        /// doubled, is matched anywhere in codajuste, descripcion or the RUC stored in ajusteaux.
        /// Each row carries a fixed Tipo of 'C', the supplier name found by that RUC, the guia from
        /// ajusteaux and the sum of detalleAjuste totals, which is 0 when there are no lines. The
        /// OR group is parenthesised, so the codempresa filter applies to every branch, and the
        /// highest codajuste comes first.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio,int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT 'C' as Tipo, codajuste,fecemis,isnull((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and  c.ruc=(select rucPrestamo from ajusteaux where codajuste=p.codajuste)),'') as Nombre, isnull((select guia from ajusteaux where codajuste=p.codajuste),'') as Guia, isnull((SELECT SUM(total) FROM detalleAjuste where codempresa=p.codempresa and codajuste=p.codajuste),0) as Total  FROM  Ajuste p where  (codajuste like  '%" + criterio.Replace("'", "''") + "%' or descripcion like  '%" + criterio.Replace("'", "''") +
                                    "%' or (select rucPrestamo from ajusteaux where codajuste=p.codajuste) like  '%" + criterio.Replace("'", "''") +
                                    "%'  or (isnull((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.ruc=isnull((select rucPrestamo from ajusteaux where codajuste=p.codajuste),'')) ,'') like '"+""+"' ) or CONVERT(VARCHAR, fecemis, 103) like '"+""+"' ) and codempresa=" + codempresa.ToString() + " order by codajuste desc ");
        }
        /// <summary>
        /// Returns every AjusteAux row of the adjustment, whereas the constructor keeps only one
        /// value per column.
        /// </summary>
        public DataTable ObtenerAux(int codajuste, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT rucPrestamo,origen,Tipo,Fecha,Guia,codguia FROM AjusteAux where codempresa="+codempresa.ToString()+" and codajuste="+codajuste.ToString());
        }

        /// <summary>
        /// The page count is computed in SQL as (count - 1) / registrospagina + 1 with integer
        /// division. For example, 25 rows at 10 per page give 24/10 + 1 = 3, and 0 rows give 0 + 1
        /// = 1 page. A registrospagina of 0 makes the count query fail with a division by zero. The
        /// page rows come from spAjustepaginado with company, page and page size in that order.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos Datos = new DBDatos();
            DataRow rw = Datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM ajuste where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(rw["totalpaginas"].ToString());

            return Datos.DatosTabla("exec spAjustepaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Paging with parameters: every filter travels as a SqlParameter, and a null search or
        /// date becomes DBNull. A null sort column or direction falls back to codajuste and desc.
        /// totalRecords and totalPages stay 0 unless the procedure returns a second table with at
        /// least one row. A null result is replaced by an empty DataSet, so the caller never
        /// receives null.
        /// </summary>
        public DataSet ObtenerPaginadoNuevo(int codempresa,
                                    int page,
                                    int pageSize,
                                    out int totalRecords,
                                    out int totalPages,
                                    string search = null, // búsqueda libre texto
                                    DateTime? desde = null, // filtro fecha opcional
                                    DateTime? hasta = null, // filtro fecha opcional
                                    string sortColumn = "codajuste", // columna ordenamiento
                                    string sortDir = "desc") // "asc" o "desc"
        {
            totalRecords = 0;
            totalPages = 0;

            SqlParameter[] parametros = {
        new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
        new SqlParameter("@page", SqlDbType.Int) { Value = page },
        new SqlParameter("@pageSize", SqlDbType.Int) { Value = pageSize },
        new SqlParameter("@search", SqlDbType.NVarChar, 200) { Value = (object)search ?? DBNull.Value },
        new SqlParameter("@desde", SqlDbType.DateTime) { Value = (object)desde ?? DBNull.Value },
        new SqlParameter("@hasta", SqlDbType.DateTime) { Value = (object)hasta ?? DBNull.Value },
        new SqlParameter("@sortColumn", SqlDbType.VarChar, 30) { Value = (object)sortColumn ?? "codajuste" },
        new SqlParameter("@sortDir", SqlDbType.VarChar, 4) { Value = (object)sortDir ?? "desc" }
    };

            DBDatos Datos = new DBDatos();
            DataSet ds = Datos.EjecutarSP("dbo.spAjuste_Paginado", parametros);

            // El SP retorna 2 tablas: [0]=Datos, [1]=Meta {totalRecords, totalPages}
            if (ds != null && ds.Tables.Count >= 2 && ds.Tables[1].Rows.Count > 0)
            {
                DataRow meta = ds.Tables[1].Rows[0];
                totalRecords = Convert.ToInt32(meta["totalRecords"]);
                totalPages = Convert.ToInt32(meta["totalPages"]);
            }

            return ds ?? new DataSet();
        }

        /// <summary>
        /// Passes only the company code to spAjuste and returns the table it yields.
        /// </summary>
        public DataTable ObtenerTodosAJustes(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("exec spAjuste  " + codempresa.ToString());
        }

        /// <summary>
        /// Search variant of the paged list. strsql is pasted directly before codempresa= in the
        /// count query, so it must be empty or end with a connective such as 'and ' to keep the
        /// WHERE valid. strsql2 goes to spAjustepaginadobusqueda as a quoted first argument,
        /// followed by company, page and page size. The page count uses the same (count - 1) / size
        /// + 1 formula as the other overload.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos Datos = new DBDatos();
            DataRow rw = Datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM ajuste where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(rw["totalpaginas"].ToString());

            return Datos.DatosTabla("exec spAjustepaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Returns true when at least one Ajuste row has this number and company.
        /// </summary>
        public bool ExisteReg(int codajuste, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            if (int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Ajuste where codajuste=" + codajuste.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the adjustment exists and the detalleajuste line picked by top 1, with
        /// no ORDER BY, has codtipoajuste '008'.
        /// </summary>
        public bool AjusteProduccion(int codajuste, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            if (int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Ajuste where codajuste=" + codajuste.ToString() + " and codempresa=" + codempresa.ToString() + " and (select top 1 codtipoajuste from detalleajuste where codempresa=" + codempresa.ToString() + " and codajuste=ajuste.codajuste)='008'")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts the header from the current field values. fecemis is written as yyyyMMdd, which
        /// SQL Server reads the same under any language setting, and quotes in descripcion are
        /// doubled. descripcion must be non-null, since Replace is called on it directly, and after
        /// the parameterless constructor it stays null until set.
        /// </summary>
        public void Agregar()
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "insert into Ajuste(codajuste,fecemis,descripcion,automatico,codempresa) values (" + pcodajuste.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "', " + pautomatico.ToString() + ", " + pcodempresa.ToString() + ")";
            Datos.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Adds one AjusteAux row, and a null string becomes empty text because the ?. result
        /// concatenates as an empty string. Fecha is written with plain DateTime.ToString(), so its
        /// text follows the current culture rather than the yyyyMMdd form used for fecemis.
        /// </summary>
        public void AgregarAux(int codajuste, int codempresa, string rucPrestamo,string origen,string tipo,DateTime Fecha ,string guia, int codguia)
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "insert into AjusteAux (codajuste,codempresa,rucPrestamo,origen,tipo,Fecha,guia,codguia) values ("+codajuste.ToString()+","+codempresa.ToString()+",'"+rucPrestamo?.Replace("'", "''")+"','"+origen?.Replace("'", "''")+"','"+tipo?.Replace("'", "''")+"','"+Fecha.ToString()+"','"+guia?.Replace("'", "''")+"',"+codguia.ToString()+")";
            Datos.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Returns the first column of the first row that spcorreAjuste produces for the company,
        /// parsed as an int.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return int.Parse(Datos.RegistroTabla("exec spcorreAjuste " + codempresa.ToString() + " ")[0].ToString());
        }

        /// <summary>
        /// Asks spAjusteUbicacionPaginado where the adjustment falls for the given page size.
        /// Column 0 of the result is the page and column 1 is the row within it.
        /// </summary>
        public void ObtenerPosicion(int codajuste, int codempresa, int registrospagina, out int pagina, out int fila)
        {

            DBDatos Datos = new DBDatos();
            DataRow rw = Datos.RegistroTabla("exec dbo.spAjusteUbicacionPaginado " + codempresa.ToString() + "," + codajuste.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(rw[0].ToString());
            fila = int.Parse(rw[1].ToString());
        }

        /// <summary>
        /// Rewrites every column of the row matching the current codajuste and codempresa. The key
        /// columns are set to the same values they are matched on, so this method cannot renumber
        /// an adjustment or move it to another company. descripcion must be non-null, as in
        /// Agregar.
        /// </summary>
        public void Modificar()
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "update ajuste set codajuste=" + pcodajuste.ToString() + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "',automatico=" + pautomatico.ToString() + ", codempresa=  " + pcodempresa.ToString() + " where codajuste='" + pcodajuste.ToString() + "' and codempresa=" + pcodempresa.ToString();
            Datos.ActualizarTabla(Consulta);
        }


        /// <summary>
        /// Deletes only the Ajuste header row; this statement does not touch AjusteAux or
        /// detalleAjuste.
        /// </summary>
        public void Eliminar(int codajuste, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "Delete Ajuste where codajuste=" + codajuste.ToString() + " and codempresa=" + codempresa.ToString();
            Datos.ActualizarTabla(Consulta);
        }

       }
}
