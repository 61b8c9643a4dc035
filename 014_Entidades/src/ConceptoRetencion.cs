/*
 * Maps retention concepts, keyed by codconcepto alone, between properties and the
 * ConceptoRetencion table, and reads and writes their per-company accounts in ConceptoCuenta. The
 * keyed constructor loads the fields, and Agregar and Modificar write them back. Readers also
 * build combo lists with an extra '000' row. Others list or check the concepts linked through
 * detalletabuladorrislr to a supplier's or customer's tabulador. Each data method opens its own
 * DBDatos and returns a count, a flag, a string or a raw DataTable.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ConceptoRetencion
    {
        

        string pcodconcepto;

        public string codconcepto
        {
            get { return pcodconcepto; }
            set { pcodconcepto = value; }
        }
        string pdescripcion;

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        
        string pdescripcionabrev;

        public string descripcionabrev
        {
            get { return pdescripcionabrev; }
            set { pdescripcionabrev = value; }
        }
        
        string pnumeral;

        public string numeral
        {
            get { return pnumeral; }
            set { pnumeral = value; }
        }
        string pliteral;

        public string literal
        {
            get { return pliteral; }
            set { pliteral = value; }
        }
        /// <summary>
        /// Held as a double and written with a dot as decimal separator by Agregar and Modificar.
        /// </summary>
        double pporcrentabilidad;

        public double porcrentabilidad
        {
            get { return pporcrentabilidad; }
            set { pporcrentabilidad = value; }
        }

        string ptipoRetencion;

        public string tipoRetencion
        {
            get { return ptipoRetencion; }
            set { ptipoRetencion = value; }
        }

        public ConceptoRetencion()
        {
        
        }

        /// <summary>
        /// Looks the concept up by code only. On a hit, codconcepto keeps the argument as passed
        /// rather than the database value, and porcrentabilidad is parsed with double.Parse under
        /// the current culture. When the row is null, every field is reset to empty text or 0.
        /// </summary>
        public ConceptoRetencion(string codconcepto, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow rw = Datos.RegistroTabla("SELECT codconcepto,descripcion,descripcionabrev,numeral,literal,porcrentabilidad,tipoRetencion FROM ConceptoRetencion where codconcepto='" + codconcepto?.Replace("'", "''") + "'");
            if (rw != null)
            {
                pcodconcepto = codconcepto;
                pdescripcion=rw["descripcion"].ToString();
                pdescripcionabrev=rw["descripcionabrev"].ToString();
                pnumeral=rw["numeral"].ToString();
                pliteral = rw["literal"].ToString();
                pporcrentabilidad =double.Parse( rw["porcrentabilidad"].ToString());
                ptipoRetencion = rw["tipoRetencion"].ToString();

            }
            else
            {
                pcodconcepto = "";
                pdescripcion = "";
                pdescripcionabrev = "";
                pnumeral = "";
                pliteral = "";
                pporcrentabilidad = 0;
                ptipoRetencion = "";
            }
        }

        /// <summary>
        /// Counts every concept; the table is not filtered by company.
        /// </summary>
        public int CantReg()
        {
            DBDatos Datos = new DBDatos();
            return int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ConceptoRetencion")["cantreg"].ToString());
        }

        public DataTable ObtenerTodos()
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codconcepto,descripcion,descripcionabrev,numeral,literal,porcrentabilidad,tipoRetencion FROM ConceptoRetencion ORDER BY codconcepto");
        }

        /// <summary>
        /// Combo source for concepts with tipoRetencion '0', plus a fixed '000' 'Sin retención' row
        /// with Retiene 0, so the list always offers a no-retention entry. Rows are ordered by
        /// code.
        /// </summary>
        public DataTable CboConceptos()
        {
            DBDatos Datos = new DBDatos();
            return  Datos.DatosTabla("SELECT codconcepto as Codigo, codconcepto + ' ' + descripcion as Nombre,porcrentabilidad as Retiene FROM ConceptoRetencion  where tipoRetencion='0' union all select '000' as Codigo, 'Sin retención' as Nombre, 0 as Retiene ORDER BY codconcepto");
        }

        /// <summary>
        /// Same list without the tipoRetencion filter, so every concept appears along with the
        /// '000' row.
        /// </summary>
        public DataTable CboConceptosAll()
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codconcepto as Codigo, codconcepto + ' ' + descripcion as Nombre,porcrentabilidad as Retiene FROM ConceptoRetencion  union all select '000' as Codigo, 'Sin retención' as Nombre, 0 as Retiene ORDER BY codconcepto");
        }

        /// <summary>
        /// Same list limited to tipoRetencion 'i', again with the '000' row added.
        /// </summary>
        public DataTable CboConceptosIVA()
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT codconcepto as Codigo, codconcepto + ' ' + descripcion as Nombre,porcrentabilidad as Retiene FROM ConceptoRetencion where tipoRetencion='i' union all select '000' as Codigo, 'Sin retención' as Nombre, 0 as Retiene ORDER BY codconcepto");
        }

        /// <summary>
        /// Lists the concepts attached through detalletabuladorrislr to the tabulador stored on the
        /// supplier (the top 1 match for code and company). If the supplier has none, the subquery
        /// yields NULL, no row compares equal and the result is empty.
        /// </summary>
        public DataTable ObtenerTodos2(string codproveedor, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT ConceptoRetencion.codconcepto,ConceptoRetencion.descripcion,descripcionabrev,numeral,literal,ConceptoRetencion.codconcepto + '  -  ' + ConceptoRetencion.descripcion as descripcionconcepto FROM ConceptoRetencion,detalletabuladorrislr d where ConceptoRetencion.codconcepto=d.codconcepto and   d.codtabulador=(select top 1 codtabuladorislr from proveedor where codproveedor='" + codproveedor?.Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + ") ORDER BY ConceptoRetencion.codconcepto");
        }
        /// <summary>
        /// Same lookup using the tabulador stored on the customer instead of the supplier.
        /// </summary>
        public DataTable ObtenerTodos3(string codcliente, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT ConceptoRetencion.codconcepto,ConceptoRetencion.descripcion,descripcionabrev,numeral,literal,ConceptoRetencion.codconcepto + '  -  ' + ConceptoRetencion.descripcion as descripcionconcepto FROM ConceptoRetencion,detalletabuladorrislr d where ConceptoRetencion.codconcepto=d.codconcepto and   d.codtabulador=(select top 1 codtabuladorislr from cliente where codcliente='" + codcliente?.Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + ") ORDER BY ConceptoRetencion.codconcepto");
        }
        
        /// <summary>
        /// Returns the first column of dbo.FObtenerMycodtabuladorISLR() as text.
        /// </summary>
        public string ObtenerTabuladorEmpresa()
        {
            DBDatos Datos = new DBDatos();
            return Datos.RegistroTabla("select dbo.FObtenerMycodtabuladorISLR()")[0].ToString();
        }

        /// <summary>
        /// SqlQuery is pasted straight before the constant 1=1, so it must be empty or end in a
        /// connective such as 'and '. An empty SqlQuery returns every concept. Here
        /// descripcionconcepto puts the description first and the code last, the reverse of
        /// ObtenerTodos2.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery,  int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("SELECT  codconcepto,descripcion,descripcionabrev,numeral,literal,descripcion + ' - ' + codconcepto as descripcionconcepto FROM  ConceptoRetencion where " + SqlQuery + " 1=1 ORDER BY codconcepto");
        }
        
        /// <summary>
        /// Returns true when the concept belongs to the tabulador of the given supplier, using the
        /// same subquery as ObtenerTodos2.
        /// </summary>
        public bool ExisteReg2(string codconcepto, string codproveedor, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            if (int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ConceptoRetencion, detalletabuladorrislr d where ConceptoRetencion.codconcepto=d.codconcepto and   d.codtabulador=(select top 1 codtabuladorislr from proveedor where codproveedor='" + codproveedor?.Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + ") and ConceptoRetencion.codconcepto='" + codconcepto?.Replace("'", "''") + "'")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same check, but against a tabulador code given directly.
        /// </summary>
        public bool ExisteReg3(string codconcepto, string codtabulador)
        {
            DBDatos Datos = new DBDatos();
            if (int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ConceptoRetencion, detalletabuladorrislr d where ConceptoRetencion.codconcepto=d.codconcepto and   d.codtabulador= '" + codtabulador?.Replace("'", "''") + "' and ConceptoRetencion.codconcepto='" + codconcepto?.Replace("'", "''") + "'")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns true when the code exists; the lookup is not filtered by company.
        /// </summary>
        public bool ExisteReg(string codconcepto)
        {
            DBDatos Datos = new DBDatos();
            if (int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ConceptoRetencion where codconcepto='" + codconcepto?.Replace("'", "''") + "'")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Inserts from the current fields. The percentage is turned into text and any comma
        /// replaced by a dot, so 12,5 under a comma-decimal culture is written as 12.5.
        /// descripcion, descripcionabrev, numeral and literal are not null-guarded and must be set
        /// first.
        /// </summary>
        public void Agregar()
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "insert into ConceptoRetencion(codconcepto,descripcion,descripcionabrev,numeral,literal,porcrentabilidad,tipoRetencion) values('" + pcodconcepto?.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "','" + pdescripcionabrev.Replace("'", "''") + "','" + pnumeral.Replace("'", "''") + "','" + pliteral.Replace("'", "''") + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + ptipoRetencion?.Replace("'", "''") + "')";
            Datos.ActualizarTabla(Consulta);

        }
        /// <summary>
        /// Updates the row whose codconcepto equals the current field; codconcepto is also set to
        /// that value, so the key cannot change through this method. The same null and decimal
        /// rules as Agregar apply.
        /// </summary>
        public void Modificar()
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "update ConceptoRetencion set codconcepto='" + pcodconcepto?.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "',descripcionabrev='" + pdescripcionabrev.Replace("'", "''") + "',numeral='" + pnumeral.Replace("'", "''") + "',literal='" + pliteral.Replace("'", "''") + "',porcrentabilidad=" + pporcrentabilidad.ToString().Replace(",", ".") + ",tipoRetencion='"+ptipoRetencion?.Replace("'", "''")+"' where codconcepto='" + pcodconcepto?.Replace("'", "''") + "'";
            Datos.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Upserts the company's account pair for a concept in one batch. With no ConceptoCuenta
        /// row, it inserts cta1 as codcuenta1 and cta2 as codcuenta3, leaving codcuenta2 and
        /// codcuenta4 empty. Otherwise it updates only codcuenta1 and codcuenta3.
        /// </summary>
        public void ActualizaCtas(string cta1, string cta2, string concepto, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string Consulta = " if (select count(*) from ConceptoCuenta where codconcepto='" + concepto?.Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + ") = 0  insert into ConceptoCuenta (codconcepto,codcuenta1,codcuenta2,codcuenta3,codcuenta4,codempresa) values ('" + concepto?.Replace("'", "''") + "','" + cta1?.Replace("'", "''") + "','','" + cta2?.Replace("'", "''") + "',''," + codempresa.ToString() + ")  ELSE  update ConceptoCuenta set codcuenta1='" + cta1?.Replace("'", "''") + "',codcuenta3='" + cta2?.Replace("'", "''") + "' where codconcepto='" + concepto?.Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
            Datos.ActualizarTabla(Consulta);

        }

        /// <summary>
        /// Removes the concept itself; this statement leaves ConceptoCuenta rows for that code
        /// untouched.
        /// </summary>
        public void Eliminar(string codconcepto)
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "Delete ConceptoRetencion where codconcepto='" + codconcepto?.Replace("'", "''") + "'";
            Datos.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Reads codcuenta3 despite the codcuenta1 alias. ISNULL gives 0 for a null column, and a
        /// null row ends the null-conditional chain in the "0" fallback, so both cases return "0".
        /// </summary>
        public string ObtenerCuentaActivo(string codconcepto, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.RegistroTabla("select isnull (codcuenta3,0) as codcuenta1 FROM ConceptoCuenta where codconcepto='" + codconcepto?.Replace("'", "''") + "' and codempresa= " + codempresa.ToString())?["codcuenta1"].ToString() ?? "0";
        }

        /// <summary>
        /// Returns the concept's codcuenta1 and codcuenta3 for the company, each paired with its
        /// name from dbo.fnombrecuenta as Ctacxc and Ctacxp.
        /// </summary>
        public DataTable ConceptoCuentasRetencion(string concepto, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select codcuenta1,dbo.fnombrecuenta(codcuenta1," + codempresa.ToString() + ") as Ctacxc,codcuenta3,dbo.fnombrecuenta(codcuenta3," +codempresa.ToString() + ") as Ctacxp  From ConceptoCuenta where codempresa= " + codempresa.ToString() + " and codconcepto ='" + concepto?.Replace("'", "''") + "'");
        }

        /// <summary>
        /// Lists every concept with its percentage and, as Cuenta, the company's codcuenta3. A
        /// concept with no ConceptoCuenta row gets NULL, since ISNULL sits inside the subquery and
        /// never runs without a row.
        /// </summary>
        public DataTable ConceptoCuentas(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            return Datos.DatosTabla("select codconcepto,porcrentabilidad,(select isnull (codcuenta3,0) from ConceptoCuenta where codempresa="+codempresa.ToString()+" and codconcepto=ConceptoRetencion.codconcepto) as Cuenta from ConceptoRetencion");
        }
    }
}
