/*
 * Maps rows of the pago2 table to an object and runs every read and write through a new DBDatos
 * instance per call, building each SQL text by string concatenation. The constructor that takes
 * codpago and codempresa loads one row into the private fields, or fills neutral defaults when no
 * row comes back. Agregar and Modificar then write those fields back. Every other method works
 * only from its arguments, so it does not depend on the object's state. Every query and
 * stored-procedure call receives codempresa, and procedure results are read by column position.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class Pago2
    {
        //propiedades de la clase
        private int pcodpago;
        private DateTime pfecha;
        private string pcodproveedor;
        private string pdescripcion;
        private double pmontototal;
        private int pcodempresa;
        /// <summary>
        /// Annulment flag. ObtenerTodos shows 1 as ANULADO, and ObtenerAdelantos keeps only
        /// payments where it is 0. Agregar writes it, but Modificar leaves the stored value
        /// unchanged.
        /// </summary>
        private int panulado;
        /// <summary>
        /// Not part of the insert or the update: ActualizaMultiplesFacturas writes this column for
        /// an existing row, and only the loading constructor reads it back.
        /// </summary>
        private int pmultiplesFacturas;
        /// <summary>
        /// Like multiplesFacturas, this is written only by ActualizaExcedente once the row exists,
        /// and read only by the loading constructor.
        /// </summary>
        private double pexcedente;

        //metodos Get y Set de las propiedades
        public int codpago
        {
            get
            {
                return pcodpago;
            }
            set
            {
                pcodpago = value;
            }
        }

        public DateTime fecha
        {
            get
            {
                return pfecha;
            }
            set
            {
                pfecha = value;
            }
        }

        public string codproveedor
        {
            get
            {
                return pcodproveedor;
            }
            set
            {
                pcodproveedor = value;
            }
        }
        
        public string descripcion
        {
            get
            {
                return pdescripcion;
            }
            set
            {
                pdescripcion = value;
            }
        }
        
        public double montototal
        {
            get
            {
                return pmontototal;
            }
            set
            {
                pmontototal = value;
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

        public int anulado
        {
            get
            {
                return panulado;
            }
            set
            {
                panulado = value;
            }
        }

        public int multiplesFacturas
        {
            get
            {
                return pmultiplesFacturas;
            }
            set
            {
                pmultiplesFacturas = value;
            }
        }

        public double excedente
        {
            get
            {
                return pexcedente;
            }
            set
            {
                pexcedente = value;
            }
        }

        public Pago2()
        {

        }

        /// <summary>
        /// Loads the payment identified by the pair codpago and codempresa. Both numbers are
        /// concatenated straight into the WHERE clause.
        /// </summary>
        public Pago2(int codpago, int codempresa)
        {

            DBDatos objacceso = new DBDatos();
            DataRow fila = objacceso.RegistroTabla("SELECT codpago,codproveedor,fecha,descripcion,montototal,codempresa,anulado,multiplesFacturas,excedente from pago2 where codpago=" + codpago + " and codempresa=" + codempresa + "");
            // fila is null when no row matches. Every field then falls back to empty text, 0 or
            // the 01/01/1901 date, so a codpago of 0 after construction marks that nothing was
            // found.
            if (fila != null)
            {
                //-----caso afirmativo
                pcodpago = Int32.Parse(fila["codpago"].ToString());
                pcodproveedor = fila["codproveedor"].ToString();
                // A NULL fecha converts to an empty string and gets the 01/01/1901 placeholder.
                // Because day and month are both 01, the parse gives the same date whatever
                // day/month order the current culture uses.
                if (fila["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(fila["fecha"].ToString());
                }
                pdescripcion = fila["descripcion"].ToString();
                // Numbers go through ToString and Parse in the same current culture, so the round
                // trip agrees. A NULL in any of these columns yields an empty string, and Parse
                // throws FormatException.
                pmontototal = Double.Parse(fila["montototal"].ToString());
                pcodempresa = Int32.Parse(fila["codempresa"].ToString());
                panulado = Int32.Parse(fila["anulado"].ToString());
                pmultiplesFacturas = Int32.Parse(fila["multiplesFacturas"].ToString());
                pexcedente = Double.Parse(fila["excedente"].ToString());
            }
            else
            {
                //-------caso negativo
                pcodpago = 0;
                pcodproveedor = "";
                pfecha = Convert.ToDateTime("01/01/1901");
                pdescripcion = "";
                pmontototal = 0;
                pcodempresa = 0;
                panulado = 0;
                pmultiplesFacturas = 0;
                pexcedente = 0;
            }

        }

        //devuelve la cantidad de registros
        public int CantReg(int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // COUNT(*) returns one row even for an empty set, so fila is read without a null
            // check. A company with no payments returns 0.
            DataRow fila = objacceso.RegistroTabla("select isnull(count(*),0) as cantreg FROM pago2 where codempresa=" + codempresa.ToString());
            return int.Parse(fila["cantreg"].ToString());
        }

        //obtiene todos los registros
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // The supplier name comes from a correlated subquery taking the first supplier with
            // the same code and company, so a payment with no matching supplier still appears,
            // with NULL as its name. anulado is returned as the text ANULADO for 1 and as empty
            // otherwise.
            DataTable tabla = objacceso.DatosTabla("SELECT codpago,codproveedor,fecha,descripcion,montototal,(case when anulado=1 then 'ANULADO' else '' end) as anulado, (select top 1 nombre from proveedor c where c.codproveedor=pago2.codproveedor and c.codempresa=pago2.codempresa) as nombreproveedor FROM pago2 where  codempresa=" + codempresa + " order by codpago");
            return tabla;
        }

        public DataTable ObtenerAdelantos(int codempresa, string codproveedor)
        {
            DBDatos objacceso = new DBDatos();
            // @codempresa is declared once in the batch and reused by every subquery. The result
            // lists the ADEL detail rows of payments that also hold a PROVI row pointing at one of
            // this supplier's provisions, restricted to payments whose anulado is 0. Fecha is the
            // ADEL document's fecemis formatted with style 103 (dd/mm/yyyy), and Saldo is the
            // saldo of the first matching ADEL document. A null codproveedor is searched as an
            // empty code.
            DataTable tabla = objacceso.DatosTabla(
                " declare @codempresa int = " + codempresa.ToString() +
                " select codpago as pago2, Numero,convert(varchar,CONVERT (char(10),  (select fecemis from Documcp where codempresa=@codempresa and Documcp.numero=DetallePagoDocumcp2.numero and tipodoc='ADEL'), 103)) as Fecha,  numerodocprov as Documento, montoabono as Monto, (select top 1 saldo" +
                " from documcp do where do.tipodoc = 'ADEL'  " +
                "  and DetallePagoDocumcp2.numero =do.numero and DetallePagoDocumcp2.codempresa =do.codempresa) as Saldo " +
                " from DetallePagoDocumcp2 where codempresa = @codempresa and tipodoc = 'ADEL' and codpago in " +
                " (select codpago from DetallePagoDocumcp2 where codempresa = @codempresa and tipodoc = 'PROVI' and " +
                " numero in (select codprovision from provision where codempresa = @codempresa and codproveedor = '" +
                (codproveedor ?? "").Replace("'", "''") + "')  and codpago in (select codpago from pago2 where codempresa = @codempresa and anulado = 0))");
            return tabla;
        }

        //obtiene todos los registros
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Same row source as ObtenerTodos, with shorter column names, newest codpago first and
            // the status shortened to ANU. It returns all of the company's rows; nothing here
            // limits them to a page.
            DataTable tabla = objacceso.DatosTabla("SELECT codpago as pago2,Fecha,(case when anulado=1 then 'ANU' else '' end) as Estado, (select top 1 nombre from proveedor c where c.codproveedor=pago2.codproveedor and c.codempresa=pago2.codempresa) as Proveedor FROM pago2 WHERE   codempresa=" + codempresa + " order by codpago Desc");
            return tabla;
        }

        /// <summary>
        /// strsql is placed right before codempresa= inside the WHERE clause, so it must be empty
        /// or end with a connector such as and. strsql2 is passed to spPagopaginadobusqueda as one
        /// quoted string argument.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos objacceso = new DBDatos();
            // Integer page count (n-1)/size+1: with 25 rows and 10 per page, 24/10 = 2 and the
            // result is 3. With 0 rows SQL Server truncates -1/10 to 0, giving 1. A
            // registrospagina of 0 makes the server raise a divide-by-zero error.
            DataRow fila1 = objacceso.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas  FROM pago2 where " + strsql + " codempresa=" + codempresa);
            totalpaginas = Int32.Parse(fila1["totalpaginas"].ToString());
            // The page rows come from the stored procedure while the count above uses strsql. For
            // totalpaginas to fit the returned data, both filters must select the same rows.
            DataTable tabla = objacceso.DatosTabla("exec spPagopaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());

            return tabla;
        }

        //verifica si el registro ya existe en la base de datos
        public bool ExisteReg(int codpago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            DataRow fila = objacceso.RegistroTabla("select isnull(count(*),0) as cantreg FROM pago2 where codpago=" + codpago + " and codempresa=" + codempresa + "");
            // The count query always returns one row, so fila is used unchecked. Any count above
            // zero means the key pair exists.
            if (int.Parse(fila["cantreg"].ToString()) > 0)
            {
                //retornar verdadero
                return true;
            }
            else
            {
                //retornar falso
                return false;
            }

        }

        //metodo para agregar registros
        public void Agregar()
        {
            DBDatos objacceso = new DBDatos();
            // Writes seven columns: pcodpago must already hold the key, and multiplesFacturas and
            // excedente are not written. Quotes are doubled so that ab'c stays inside a valid
            // literal, and the date is sent as yyyyMMdd. A comma decimal is turned into a dot, so
            // 150,75 becomes 150.75. pdescripcion is not null-coalesced, so it must be set before
            // the call.
            string sql = "insert into pago2(codpago,codproveedor,fecha,descripcion,montototal,codempresa,anulado) values (" + pcodpago.ToString() +
                ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "'," + pmontototal.ToString().Replace(",", ".") + ", " + pcodempresa.ToString() + ", " + panulado + ")";
            objacceso.ActualizarTabla(sql);
        }

        public int ObtenerNumero(int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Runs spcorrePago2 for the company and returns the first column of the row it gives
            // back, parsed as an int.
            DataRow tabla = objacceso.RegistroTabla("exec spcorrePago2 " + codempresa.ToString() + " ");
            return Int32.Parse(tabla[0].ToString());
        }

        public void ObtenerPosicion(int codpago, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos objacceso = new DBDatos();
            // Sends company, payment and page size to spPagoUbicacionPaginado. Column 0 of the
            // returned row goes to pagina and column 1 to fila.
            DataRow tabla = objacceso.RegistroTabla("exec dbo.spPagoUbicacionPaginado " + codempresa.ToString() + "," + codpago.ToString() + "," + registrospagina.ToString());
            pagina = Int32.Parse(tabla[0].ToString());
            fila = Int32.Parse(tabla[1].ToString());
        }

        //metodo para modificar registros
        public void Modificar()
        {
            DBDatos objacceso = new DBDatos();
            // codpago and codempresa are both assigned and used in the WHERE, so the key cannot
            // change through this method. anulado, multiplesFacturas and excedente are left
            // untouched. Quoting, date format and decimal handling follow Agregar.
            string sql = "update pago2 set codpago=" + pcodpago + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecha='" + pfecha.ToString("yyyyMMdd") + "'" +
                         ",descripcion='" + pdescripcion.Replace("'", "''") + "', montototal=" + pmontototal.ToString().Replace(",", ".") + ", " +
                         " codempresa=  " + pcodempresa.ToString() + " where codpago=" + pcodpago + " and codempresa=" + pcodempresa;
            objacceso.ActualizarTabla(sql);
        }

        //metodo para eliminar registro
        public void Eliminar(int codpago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Deletes only the matching pago2 row; no other table is touched by this statement.
            string sql = "Delete pago2 where codpago=" + codpago + " and codempresa=" + codempresa + "";
            objacceso.ActualizarTabla(sql);
        }

        //metodo para anular un pago
        public void AnularPago(int codpago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // The procedure is run through RegistroTabla and any row it returns is discarded.
            objacceso.RegistroTabla("exec dbo.spAnularPago " + codpago.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void AnularPagoMovimientos(int codpago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Same call pattern as AnularPago, but on spAnularPagosMultiples; the returned row is
            // ignored.
            objacceso.RegistroTabla("exec dbo.spAnularPagosMultiples " + codpago.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void AnularPagoMovimientos_Revertir(int codpago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            objacceso.RegistroTabla("exec dbo.AnularPagoMovimientos_Revertir " + codpago.ToString() + ", " + codempresa.ToString() + " ");
        }

        //metodo para activar un pago
        public void ActivarPago(int codpago, int codempresa, out int resultado)
        {
            DBDatos objacceso = new DBDatos();
            // resultado is the first column of the procedure's returned row, parsed as an int.
            DataRow fila = objacceso.RegistroTabla("exec dbo.spActivarPago " + codpago.ToString() + ", " + codempresa.ToString() + " ");
            resultado = int.Parse(fila[0].ToString());
        }

        public void ActualizaMultiplesFacturas(int esMultiFacturas, int codPago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Sets only multiplesFacturas for one payment. The value is written as given, with no
            // range check.
            string sql = " update pago2 set multiplesFacturas=" + esMultiFacturas + " where codPago=" + codPago + " and codempresa=" + codempresa ;
            objacceso.ActualizarTabla(sql);
        }

        public void ActualizaExcedente(double excedente, int codPago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // The comma-to-dot swap keeps the literal valid in comma-decimal cultures: 12,5 is
            // sent as 12.5.
            string sql = " update pago2 set excedente=" + excedente.ToString().Replace(",", ".") + " where codPago=" + codPago + " and codempresa=" + codempresa;
            objacceso.ActualizarTabla(sql);
        }

        public DataTable PagosMultiplesFacturas(int numero, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Returns the codpago of each detail row whose tipodoc is FACT and whose numero is the
            // given invoice. A codpago can repeat if the invoice appears more than once in the
            // same payment.
            DataTable tabla = objacceso.DatosTabla("select codpago FROM DetallePagoDocumcp2 where TIPODOC= 'FACT' and numero=" + numero + " and codempresa=" + codempresa );
            return tabla;
        }
    }
}
