/*
 * Maps one line of an adjustment, a row of detalleajuste, to an object and reads or writes it
 * through DBDatos. Reads build SQL text from the keys and use RegistroTabla for a single row or
 * DatosTabla for a list. Writes fill SqlParameter arrays from the private fields and call stored
 * procedures. The fields are filled either by the loading constructor or by the property setters.
 * Agregar and Modificar send whatever the fields hold at call time, so the fields must be set
 * before either is called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBAccess;


namespace Entidades
{
    /// <summary>
    /// Each property only wraps its p-prefixed field with no checks, so any value is kept exactly
    /// as set, including null strings and negative quantities.
    /// </summary>
    public class DetalleAjuste
    {
        private string pcodtipoajuste;
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private string pcodimp;
        private double ptotal;
        private int pregistro;
        private int pcodajuste;
        private string pcodmedida;
        private string pcodalmacen;
        private int pcodempresa;
        public string codtipoajuste
        {
            get
            {
                return pcodtipoajuste;
            }
            set
            {
                pcodtipoajuste = value;
            }
        }
        public string codarticulo
        {
            get
            {
                return pcodarticulo;
            }
            set
            {
                pcodarticulo = value;
            }
        }
        public double cantidad
        {
            get
            {
                return pcantidad;
            }
            set
            {
                pcantidad = value;
            }
        }
        public double costo
        {
            get
            {
                return pcosto;
            }
            set
            {
                pcosto = value;
            }
        }
        public string codimp
        {
            get
            {
                return pcodimp;
            }
            set
            {
                pcodimp = value;
            }
        }
        public double total
        {
            get
            {
                return ptotal;
            }
            set
            {
                ptotal = value;
            }
        }
        public int registro
        {
            get
            {
                return pregistro;
            }
            set
            {
                pregistro = value;
            }
        }
        public int codajuste
        {
            get
            {
                return pcodajuste;
            }
            set
            {
                pcodajuste = value;
            }
        }
        public string codmedida
        {
            get
            {
                return pcodmedida;
            }
            set
            {
                pcodmedida = value;
            }
        }
        public string codalmacen
        {
            get
            {
                return pcodalmacen;
            }
            set
            {
                pcodalmacen = value;
            }
        }
        public int codempresa
        {
            get
            {
                return pcodempresa;
            }
            set
            {
                pcodempresa = value;
            }
        }
        public DetalleAjuste()
        {
        }
        /// <summary>
        /// Loads the line matching registro, codajuste and codempresa. The three integers go into
        /// the WHERE clause through ToString, so they need no quoting.
        /// </summary>
        public DetalleAjuste(int registro, int codajuste, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            DataRow row = Herramientas.RegistroTabla("SELECT codtipoajuste,codarticulo,cantidad,costo,codimp,total,registro,codajuste,codempresa,codalmacen,codmedida,registro FROM DetalleAjuste where registro=" + registro.ToString() + "  and codajuste=" + codajuste.ToString() + " and codempresa=" + codempresa.ToString());
            // A null row from RegistroTabla means no line matched. The else branch then clears
            // every field, keys included, so a caller can spot a miss by codajuste being 0 even
            // though it passed a nonzero value.
            if (row != null)
            {
                pcodtipoajuste = row["codtipoajuste"].ToString();
                pcodarticulo = row["codarticulo"].ToString();
                // The numeric columns go through ToString and then double.Parse, which reads them
                // with the current culture. A NULL column would give an empty string and make
                // double.Parse throw FormatException, so cantidad, costo and total must hold
                // values.
                pcantidad = double.Parse(row["cantidad"].ToString());
                pcosto = double.Parse(row["costo"].ToString());
                pcodimp = row["codimp"].ToString();
                ptotal = double.Parse(row["total"].ToString());
                // The key fields are taken from the arguments, not from the row. They agree
                // because the row was selected by those same values.
                pregistro = registro;
                pcodempresa = codempresa;
                pcodajuste = codajuste;
                pcodmedida = row["codmedida"].ToString();
                pcodalmacen = row["codalmacen"].ToString();
            }
            else
            {
                pcodtipoajuste = "";
                pcodarticulo = "";
                pcantidad = 0.0;
                pcosto = 0.0;
                pcodimp = "";
                ptotal = 0.0;
                pregistro = 0;
                pcodempresa = 0;
                pcodajuste = 0;
                pcodmedida = "";
                pcodalmacen = "";
            }
        }
        /// <summary>
        /// Counts the lines of one adjustment and company. COUNT(*) always returns one row and is
        /// never NULL, so an adjustment with no lines gives 0.
        /// </summary>
        public int CantReg(int codajuste, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            return int.Parse(Herramientas.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleajuste where codajuste=" + codajuste.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }
        /// <summary>
        /// The seleccion column is returned as decimal zero, and porcdescuento and pendiente are
        /// returned as zero literals. The caller fills these in; they are not stored in
        /// detalleajuste. The codimp column is aliased after ISNULL, so it reaches the DataTable
        /// under its own name.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codcompra, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            // The codcompra argument is the value that filters codajuste. Unlike ObtenerTodos,
            // this query applies no ORDER BY.
            return Herramientas.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo, 'nombrearticulo' = (select top 1 p.nombre from articulo p where p.codarticulo = detalleajuste.codarticulo and p.codempresa = detalleajuste.codempresa),  codalmacen,ISNULL(codimp, '') as codimp, 0 as porcdescuento,codmedida,cantidad,costo,total,'pendiente' = 0  FROM detalleajuste where codajuste =" + codcompra.ToString() + " and codempresa=" + codempresa.ToString());
        }
        /// <summary>
        /// Returns every line of the adjustment in registro order, with the article name fetched by
        /// a correlated subquery. TOP 1 keeps that subquery to a single value, and a line whose
        /// article is not found gets NULL in nombrearticulo.
        /// </summary>
        public DataTable ObtenerTodos(int codajuste, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            return Herramientas.DatosTabla("SELECT codtipoajuste,codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleajuste.codarticulo and p.codempresa=detalleajuste.codempresa),codalmacen,codmedida,cantidad,costo,total,registro FROM detalleajuste where  codajuste= " + codajuste.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// The filter uses this instance's codajuste property and the almacen argument, so the
        /// result is the lines of the adjustment the object holds in that warehouse.
        /// </summary>
        public DataTable ObtenerExistencias(string almacen, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            // A null almacen becomes an empty string and each single quote is doubled. For
            // example, A'B is written as 'A''B' inside the literal.
            return Herramientas.DatosTabla("SELECT codtipoajuste,codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleajuste.codarticulo and p.codempresa=detalleajuste.codempresa),codalmacen,codmedida,cantidad,costo,total,registro FROM detalleajuste where  codajuste= " + codajuste.ToString() + " and codalmacen='" + (almacen ?? "").Replace("'", "''") + "'  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Unlike the other lookups, codajuste arrives here as a string and is compared as a quoted
        /// literal, with null treated as empty. The method returns true when at least one row
        /// matches.
        /// </summary>
        public bool ExisteReg(int registro, string codajuste, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            return int.Parse(Herramientas.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleajuste where registro=" + registro.ToString() + " and codajuste='" + (codajuste ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0;
        }

        /// <summary>
        /// Inserts the line through spDetalleAjuste_Insert, sending the field values together with
        /// the fecemis2 and usuario arguments.
        /// </summary>
        public void Agregar(DateTime fecemis2, string estado, string usuario)
        {
            // Null strings are sent as DBNull rather than as empty strings. Each double is cast to
            // decimal, and that cast throws OverflowException for NaN, infinity or values beyond
            // decimal's range. The parameters declare precision 18 and scale 4.
            SqlParameter[] Parametros = new SqlParameter[]{
				new SqlParameter("@codtipoajuste", SqlDbType.VarChar, 6) { Value = pcodtipoajuste ?? (object)DBNull.Value},
				new SqlParameter("@codarticulo", SqlDbType.VarChar, 50) { Value = pcodarticulo ?? (object)DBNull.Value},
				new SqlParameter("@cantidad", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)pcantidad},
				new SqlParameter("@costo", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)pcosto},
				new SqlParameter("@total", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)ptotal},
				new SqlParameter("@registro", SqlDbType.Int) { Value = pregistro},
				new SqlParameter("@codajuste", SqlDbType.Int) { Value = pcodajuste},
				new SqlParameter("@codempresa", SqlDbType.Int) { Value = pcodempresa},
				new SqlParameter("@codalmacen", SqlDbType.VarChar, 6) { Value = pcodalmacen ?? (object)DBNull.Value},
				new SqlParameter("@codmedida", SqlDbType.VarChar, 6) { Value = pcodmedida ?? (object)DBNull.Value},
				new SqlParameter("@fecemis2", SqlDbType.DateTime) { Value = fecemis2},
				new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? (object)DBNull.Value}
			};
            DBDatos DB = new DBDatos();
            DB.EjecutarSP("dbo.spDetalleAjuste_Insert", Parametros);
        }
        /// <summary>
        /// Sends the current field values to spDetalleAjuste_Update. Unlike Agregar, it includes
        /// codimp and sends no date or user. The keys come from the fields like every other value,
        /// so an object built by the loading constructor keeps the keys it was loaded with.
        /// </summary>
        public void Modificar()
        {
            SqlParameter[] Parametros = new SqlParameter[]{
				new SqlParameter("@codtipoajuste", SqlDbType.VarChar, 6) { Value = pcodtipoajuste ?? (object)DBNull.Value},
				new SqlParameter("@codarticulo", SqlDbType.VarChar, 50) { Value = pcodarticulo ?? (object)DBNull.Value},
				new SqlParameter("@cantidad", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)pcantidad},
				new SqlParameter("@costo", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)pcosto},
				new SqlParameter("@codimp", SqlDbType.VarChar, 6) { Value = pcodimp ?? (object)DBNull.Value},
				new SqlParameter("@total", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)ptotal},
				new SqlParameter("@registro", SqlDbType.Int) { Value = pregistro},
				new SqlParameter("@codajuste", SqlDbType.Int) { Value = pcodajuste},
				new SqlParameter("@codempresa", SqlDbType.Int) { Value = pcodempresa},
				new SqlParameter("@codalmacen", SqlDbType.VarChar, 6) { Value = pcodalmacen ?? (object)DBNull.Value},
				new SqlParameter("@codmedida", SqlDbType.VarChar, 6) { Value = pcodmedida ?? (object)DBNull.Value}
			};
            DBDatos DB = new DBDatos();
            DB.EjecutarSP("dbo.spDetalleAjuste_Update", Parametros);
        }
        /// <summary>
        /// Takes only the adjustment and company as arguments, with no registro. The instance
        /// fields are not used here.
        /// </summary>
        public void Eliminar(int codajuste, int codempresa)
        {
            SqlParameter[] Parametros = new SqlParameter[]{
                new SqlParameter("@codajuste", SqlDbType.Int) { Value = codajuste },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
            };
            DBDatos DB = new DBDatos();
            DB.EjecutarSP("dbo.spDetalleAjuste_Delete", Parametros);
        }
    }
}
