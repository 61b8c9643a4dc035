/*
 * Loads, saves and queries rows of the Documcp2 table, where each document is identified by type,
 * number and company code, and all SQL goes through a new DBDatos per call. The two loading
 * constructors fill every field from one row, or reset all fields to empty defaults when no row
 * matches. Agregar and Modificar write the fields back; the other methods use only their
 * parameters and never touch the instance fields. Every statement is built as text: most string
 * arguments pass through Escapar, doubles get a point as decimal separator, and dates are written
 * as yyyyMMdd. The pending-document lists share one shape: filter by provider, company and
 * positive balance, drop documents already linked to a given payment or withholding, and sort by
 * emission date, then operation.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
	/// <summary>
	/// Holds one document row in memory; the key used by loading, Modificar, Eliminar and
	/// ActualizarSaldo is tipodoc plus numero plus codempresa.
	/// </summary>
	public class Documcp2
	{
		#region Declaraciones
		private string			ptipodoc;
		private	string			pcodproveedor;
		private	int				pnumero;
		private	DateTime		pfecemis;
		private	DateTime		pfecvenc;
		/// <summary>
		/// Status codes compared in this class are 'ANU', 'PEN' and 'PAG'; the loading constructors
		/// trim the value so padded column values compare equal.
		/// </summary>
		private	string			pstatus;
		private	string			ptipodocaso;
		private	int				pnumerodocaso;
		private	string			pnumerocontrol;
		private	string			pnumerodocprov;
		private	string			pnumerocomp;
		private	string			pdescripcion;
		private	string			pcodimp;
		private	double			ptotalexento;
		private	double			ptotalimponible;
		private	double			pporcimp;
		private	double			ptotalimpuesto;
		private	double			ptotalneto;
		private	double			psaldo;
		private	string			pnumeroplanillaimp;
		private	string			pnumeroexpedienteimp;
		/// <summary>
		/// Every query in the class scopes rows by this company code, so a wrong value silently
		/// reads or writes another company's documents.
		/// </summary>
		private	int				pcodempresa;
		private	string			pnroautorizacion;
		private	string			pcodcorrelativo;
		#endregion

		#region Propiedades
		/// <summary>
		/// Plain pass-through properties with no validation; setting them changes nothing in the
		/// database until Agregar or Modificar is called.
		/// </summary>
		public	string		tipodoc {get{return ptipodoc;} set{ptipodoc=value;} }
		public	string		codproveedor {get{return pcodproveedor;} set{pcodproveedor=value;} }
		public	int			numero {get{return pnumero;} set{pnumero=value;} }
		public	DateTime	fecemis {get{return pfecemis;} set{pfecemis=value;} }
		public	DateTime	fecvenc {get{return pfecvenc;} set{pfecvenc=value;} }
		public	string		status {get{return pstatus;} set{pstatus=value;} }
		public	string		tipodocaso {get{return ptipodocaso;} set{ptipodocaso=value;} }
		public	int			numerodocaso {get{return pnumerodocaso;} set{pnumerodocaso=value;} }
		public	string		numerocontrol {get{return pnumerocontrol;} set{pnumerocontrol=value;} }
		public	string		numerodocprov {get{return pnumerodocprov;} set{pnumerodocprov=value;} }
		public	string		numerocomp {get{return pnumerocomp;} set{pnumerocomp=value;} }
		public	string		descripcion {get{return pdescripcion;} set{pdescripcion=value;} }
		public	string		codimp {get{return pcodimp;} set{pcodimp=value;} }
		public	double		totalexento {get{return ptotalexento;} set{ptotalexento=value;} }
		public	double		totalimponible{get{return ptotalimponible;} set{ptotalimponible=value;} }
		public	double		totalimpuesto {get{return ptotalimpuesto;} set{ptotalimpuesto=value;} }
		public	double		totalneto {get{return ptotalneto;} set{ptotalneto=value;} }
		public	double		saldo {get{return psaldo;} set{psaldo=value;} }
		public	double		porcimp {get{return pporcimp;} set{pporcimp=value;} }
		public	string		numeroplanillaimp {get{return pnumeroplanillaimp;} set{pnumeroplanillaimp=value;} }
		public	string		numeroexpedienteimp {get{return pnumeroexpedienteimp;} set{pnumeroexpedienteimp=value;} }
		public	int			codempresa {get{return pcodempresa;} set{pcodempresa=value;} }
		public	string		nroautorizacion {get{return pnroautorizacion;} set{pnroautorizacion=value;} }
		public	string		codcorrelativo {get{return pcodcorrelativo;} set{pcodcorrelativo=value;} }
		#endregion

		/// <summary>
		/// Leaves every field at its CLR default: null strings, zero numbers and DateTime.MinValue
		/// dates, not the 1901 placeholder used by the loading constructors.
		/// </summary>
		public Documcp2()
		{
		}
		/// <summary>
		/// Loads the document with this type, number and company, or resets all fields when
		/// DBDatos.RegistroTabla returns null for no matching row.
		/// </summary>
		public Documcp2(string tipodoc, int numero, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			// The SELECT list omits codempresa, so the found branch copies the parameter instead
			// of a column value.
			DataRow reg=db1.RegistroTabla("SELECT tipodoc,codproveedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerodocprov,numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codcorrelativo FROM Documcp2 where tipodoc='" + Escapar(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString());
			if (reg!=null)
			{
				this.ptipodoc = reg["tipodoc"].ToString();
				this.pcodproveedor = reg["codproveedor"].ToString();
				// A NULL numeric column turns into an empty string through ToString, and int.Parse
				// then throws FormatException, so these columns must hold values.
				this.pnumero = int.Parse(reg["numero"].ToString());
				// An empty text form means the date column is NULL; the fixed placeholder date
				// replaces it so the field always holds a usable DateTime.
				if(reg["fecemis"].ToString()=="")
				{
					// The literal has the same day and month, so Convert.ToDateTime gives the same
					// date under day-first or month-first cultures.
					this.pfecemis = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					this.pfecemis = Convert.ToDateTime(reg["fecemis"].ToString());
				}
				if(reg["fecvenc"].ToString()=="")
				{
					this.pfecvenc = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					this.pfecvenc = Convert.ToDateTime(reg["fecvenc"].ToString());
				}
				this.pstatus = reg["status"].ToString().Trim();
				this.ptipodocaso = reg["tipodocaso"].ToString();
				this.pnumerodocaso = int.Parse(reg["numerodocaso"].ToString());
				this.pnumerocontrol = reg["numerocontrol"].ToString();
				this.pnumerodocprov = reg["numerodocprov"].ToString();
				this.pnumerocomp = reg["numerocomp"].ToString();
				this.pdescripcion = reg["descripcion"].ToString();
				this.pcodimp = reg["codimp"].ToString();
				// The amounts are turned into text and parsed back in the current culture, so the
				// round trip keeps the same decimal separator either way.
				this.ptotalexento = double.Parse(reg["totalexento"].ToString());
				this.ptotalimponible = double.Parse(reg["totalimponible"].ToString());
				this.pporcimp = double.Parse(reg["porcimp"].ToString());
				this.ptotalimpuesto = double.Parse(reg["totalimpuesto"].ToString());
				this.ptotalneto = double.Parse(reg["totalneto"].ToString());
				this.psaldo = double.Parse(reg["saldo"].ToString());
				this.pnumeroplanillaimp = reg["numeroplanillaimp"].ToString();
				this.pnumeroexpedienteimp = reg["numeroexpedienteimp"].ToString();
				this.pcodempresa = codempresa;
				this.pnroautorizacion= reg["nroautorizacion"].ToString();
				this.pcodcorrelativo = reg["codcorrelativo"].ToString();
			}
			else
			{
				// Not-found state: text fields become empty strings, numbers 0 and dates the 1901
				// placeholder; callers can test for an empty tipodoc to detect a miss.
				this.ptipodoc = "";
				this.pcodproveedor = "";
				this.pnumero = 0;
				this.pfecemis = Convert.ToDateTime("01/01/1901");
				this.pfecvenc = Convert.ToDateTime("01/01/1901");
				this.pstatus = "";
				this.ptipodocaso = "";
				this.pnumerodocaso = 0;
				this.pnumerocontrol = "";
				this.pnumerodocprov = "";
				this.pnumerocomp = "";
				this.pdescripcion = "";
				this.pcodimp = "";
				this.ptotalexento = 0;
				this.ptotalimponible = 0;
				this.pporcimp = 0;
				this.ptotalimpuesto = 0;
				this.ptotalneto = 0;
				this.psaldo = 0;
				// Set to 0 here rather than to the requested company, so a later Agregar on this
				// object writes company 0 unless codempresa is assigned.
				this.pcodempresa = 0;
				this.pnumeroplanillaimp = "";
				this.pnumeroexpedienteimp = "";
				this.pnroautorizacion = "";
				this.pcodcorrelativo = "";
			}
		}
		/// <summary>
		/// Loads by the associated document (tipodocaso plus numerodocaso) instead of by number;
		/// the extra string parameter keeps this overload's signature different from the
		/// three-argument one.
		/// </summary>
		public Documcp2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			DBDatos db1 = new DBDatos();

			// If several rows share the same associated document, the row kept is whichever one
			// RegistroTabla returns; nothing in the query orders them.
			DataRow reg=db1.RegistroTabla("SELECT tipodoc,codproveedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerodocprov,numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codcorrelativo FROM Documcp2 where tipodoc='" + Escapar(tipodoc) + "' and tipodocaso='" + Escapar(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString());
			if (reg!=null)
			{
				ptipodoc = reg["tipodoc"].ToString();
				pcodproveedor = reg["codproveedor"].ToString();
				pnumero = int.Parse(reg["numero"].ToString());
				if(reg["fecemis"].ToString()=="")
				{
					pfecemis = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfecemis = Convert.ToDateTime(reg["fecemis"].ToString());
				}
				if(reg["fecvenc"].ToString()=="")
				{
					pfecvenc = Convert.ToDateTime("01/01/1901");
				}
				else
				{
					pfecvenc = Convert.ToDateTime(reg["fecvenc"].ToString());
				}
				pstatus = reg["status"].ToString().Trim();
				ptipodocaso = reg["tipodocaso"].ToString();
				pnumerodocaso = int.Parse(reg["numerodocaso"].ToString());
				pnumerocontrol = reg["numerocontrol"].ToString();
				pnumerodocprov = reg["numerodocprov"].ToString();
				pnumerocomp = reg["numerocomp"].ToString();
				pdescripcion = reg["descripcion"].ToString();
				pcodimp = reg["codimp"].ToString();
				ptotalexento = double.Parse(reg["totalexento"].ToString());
				ptotalimponible = double.Parse(reg["totalimponible"].ToString());
				pporcimp = double.Parse(reg["porcimp"].ToString());
				ptotalimpuesto = double.Parse(reg["totalimpuesto"].ToString());
				ptotalneto = double.Parse(reg["totalneto"].ToString());
				psaldo = double.Parse(reg["saldo"].ToString());
				pnumeroplanillaimp = reg["numeroplanillaimp"].ToString();
				pnumeroexpedienteimp = reg["numeroexpedienteimp"].ToString();
				// Again copied from the argument, because the SELECT list does not return
				// codempresa.
				pcodempresa = codempresa;
				pnroautorizacion= reg["nroautorizacion"].ToString();
				pcodcorrelativo = reg["codcorrelativo"].ToString();
			}
			else
			{
				ptipodoc = "";
				pcodproveedor = "";
				pnumero = 0;
				pfecemis = Convert.ToDateTime("01/01/1901");
				pfecvenc = Convert.ToDateTime("01/01/1901");
				pstatus = "";
				ptipodocaso = "";
				pnumerodocaso = 0;
				pnumerocontrol = "";
				pnumerodocprov = "";
				pnumerocomp = "";
				pdescripcion = "";
				pcodimp = "";
				ptotalexento = 0;
				ptotalimponible = 0;
				pporcimp = 0;
				ptotalimpuesto = 0;
				ptotalneto = 0;
				psaldo = 0;
				pcodempresa = 0;
				pnumeroplanillaimp = "";
				pnumeroexpedienteimp = "";
				pnroautorizacion = "";
				pcodcorrelativo = "";
			}
		}

		/// <summary>
		/// Counts the company's documents; it indexes the returned row directly and so relies on
		/// the count query always producing a row.
		/// </summary>
		public int CantReg(int codempresa)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg=db1.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp2 where codempresa="+codempresa.ToString());
			return int.Parse(reg["cantreg"].ToString());
		}
		/// <summary>
		/// Finds which page a document falls on for a given page size; the procedure's first column
		/// becomes pagina and its second becomes fila.
		/// </summary>
		public void ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina, out int pagina, out int fila)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;

			reg=db1.RegistroTabla("exec dbo.spDocumcpUbicacionPaginado " + codempresa.ToString() + ",'" + Escapar(tipodoc) + "'," + numero.ToString()+ "," + registrospagina.ToString());  
			pagina = int.Parse(reg[0].ToString());
			fila = int.Parse(reg[1].ToString());
		}
		/// <summary>
		/// Returns every column the loading constructors read, for all documents of the company,
		/// sorted by type and then number.
		/// </summary>
		public DataTable ObtenerTodos(int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,status,codproveedor,fecemis,fecvenc,tipodocaso,numerodocaso,numerocontrol,numerodocprov,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto, saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codcorrelativo " +
				"FROM Documcp2 where  codempresa= " + codempresa.ToString()+ " order by tipodoc,numero");
		}
		public DataTable ObtenerTodosTipoDoc(string tipo, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			// Provider name comes from a correlated subquery and falls back to '' when no provider
			// row matches; columns are renamed for display and the newest number comes first.
			return db1.DatosTabla("select Numero,isnull((select nombre from proveedor where codempresa=" + codempresa.ToString() + " and codproveedor=documcp2.codproveedor),'') as Proveedor, fecemis as Fecha, totalneto as Total,Saldo,[status] as Estado " +
				"From Documcp2 where tipodoc='" + Escapar(tipo) + "' and codempresa=" + codempresa.ToString()+ " order by numero desc ");
		}
		/// <summary>
		/// Lists the provider's open documents that can be added to payment codpago: positive
		/// balance, not annulled, and not already in that payment's detail rows.
		/// </summary>
		public DataTable ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			// Rows with an empty codproveedor match any provider. The operacion column is '-' for
			// a PROVI document whose provision row has type '04', and otherwise the operacion of
			// the first matching tipodoccc row.
			return db1.DatosTabla("SELECT tipodoc,numero,numerodocprov,  'operacion'=(CASE WHEN TIPODOC='PROVI' " +
				" AND (select tipodoc from provision where codprovision=d.numero and codempresa=" + codempresa.ToString() + ")='04' THEN '-' ELSE  (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc) END)," +
				" saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where (codproveedor= '" + Escapar(codproveedor) + "' OR codproveedor= '') and saldo>0 " +
				" and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and  numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and  d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 , (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}
		/// <summary>
		/// Same list as ObtenerDocumentosPendientes, except that the column named fecvenc holds the
		/// first codarticulo of the purchase detail for FACT documents and '' for the others.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,numerodocprov,  'operacion'=(CASE WHEN TIPODOC='PROVI' " +
				" AND (select tipodoc from provision where codprovision=d.numero and codempresa=" + codempresa.ToString() + ")='04' THEN '-' ELSE  (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc) END)," +
				" saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, " +
				" isnull((select top 1 codarticulo from detallecompra2 where codempresa=" + codempresa.ToString() + " and codcompra=d.numero and d.tipodoc='FACT'),'') as fecvenc " +
				" from Documcp2 d where (codproveedor= '" + Escapar(codproveedor) + "' OR codproveedor= '') and saldo>0 " +
				" and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}
		/// <summary>
		/// Same shape as ObtenerDocumentosPendientes, with a different provider condition in the
		/// WHERE clause.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,numerodocprov,  'operacion'=(CASE WHEN TIPODOC='PROVI' " +
				" AND (select tipodoc from provision where codprovision=d.numero and codempresa=" + codempresa.ToString() + ")='04' THEN '-' ELSE  (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc) END)," +
				" saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where (codproveedor= '" + Escapar(codproveedor) + "' OR codproveedor= codproveedor) and saldo>0 " +
				" and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}
		/// <summary>
		/// Like ObtenerDocumentosPendientes but excludes FACT and PROVI documents, requires an
		/// exact provider match, and has no '-' case for operacion.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,numerodocprov,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where codproveedor= '" + Escapar(codproveedor) + "' and saldo>0 " +
                                  " and  status <> 'ANU' and d.tipodoc<>'FACT' and d.tipodoc<>'PROVI' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }
		/// <summary>
		/// Lists the provider's pending FACT invoices with positive balance that are not yet in any
		/// withholding whose header is not annulled.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			// nrodoc joins the purchase's serie and nrodoc with '-', and total is totalexento plus
			// totalimponible, which leaves out the tax amount.
			return db1.DatosTabla("SELECT tipodoc,numero,'nrodoc'=(select serie + '-' + nrodoc from compra where codempresa= " + codempresa.ToString() + " and codcompra=d.numero),'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where status='PEN' " +
				" and codproveedor= '" + Escapar(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + " and tipodoc='FACT' and numero not in (select numero from RetencionpDetalle d2 where  d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa and (select [status] from Retencionp where Retencionp.codempresa=d2.codempresa and d2.codRetencion = Retencionp.codRetencion)<>'ANU')   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}
		/// <summary>
		/// Returns at most the one invoice whose number equals codcompra, and only while
		/// withholding codretencion exists and is not annulled.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,'nrodoc'=(select serie + '-' + nrodoc from compra where codempresa= " + codempresa.ToString() + " and codcompra=d.numero),'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where status='PEN' " +
				" and codproveedor= '" + Escapar(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + "  and d.numero = " + codcompra.ToString() + " and tipodoc='FACT' " +
				" and (select re.status from Retencionp re where re.codempresa="+ codempresa.ToString()+ " and re.codRetencion="+codretencion.ToString()+")<>'ANU'  " +
				"  order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}

		/// <summary>
		/// Looks up the same single invoice as ObtenerDocumentosPendientesISLR2 but without the
		/// status, balance or withholding conditions, so paid or already-withheld invoices are
		/// returned too.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,'nrodoc'=(select serie + '-' + nrodoc from compra where codempresa= " + codempresa.ToString() + " and codcompra=d.numero),'operacion'=(select top 1 tipodoccc.operacion " +
				" from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where " +
				" codproveedor= '" + Escapar(codproveedor) + "' and codempresa=" + codempresa.ToString() + "  and d.numero = " + codcompra.ToString() + " and tipodoc='FACT' " +
				" order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}



		/// <summary>
		/// Lists pending documents of any type with positive balance that are not yet in the detail
		/// rows of codrimun; nrodoc here is the provider's own number.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,numerodocprov as nrodoc,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where status='PEN' " +
				" and codproveedor= '" + Escapar(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallerimuncp d2 where d2.codrimun= " + codrimun.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}

		/// <summary>
		/// Same filter as the RIMUN list but checked against detallerivacp for codriva, and adds
		/// totalimpuesto as montoiva.
		/// </summary>
		public DataTable ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();

			return db1.DatosTabla("SELECT tipodoc,numero,numerodocprov as nrodoc,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total, totalimpuesto as montoiva, convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from Documcp2 d where status='PEN' " +
				" and codproveedor= '" + Escapar(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallerivacp d2 where d2.codriva= " + codriva.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
		}



		/// <summary>
		/// Computes the page count first, then asks the paging procedure for one page; totalpaginas
		/// is set before the second call.
		/// </summary>
		public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
		{
			totalpaginas = 0;
			DBDatos db1=new DBDatos();
			DataRow reg;

			// Ceiling division in SQL integers: 25 rows at 10 per page gives (25-1)/10+1 = 2+1 =
			// 3; 0 rows gives -1/10+1 = 0+1 = 1, since integer division truncates toward zero.
			reg=db1.RegistroTabla("select  (isnull(count(*),0)-1)/" +registrospagina.ToString()+" + 1 as totalpaginas  FROM Documcp2 where  codempresa= " + codempresa.ToString());
			totalpaginas = int.Parse(reg["totalpaginas"].ToString());
			return db1.DatosTabla("exec spDocumcppaginado  " + codempresa.ToString()+"," + paginasolicitada.ToString()+ "," +registrospagina.ToString()); 
		}

		/// <summary>
		/// Search variant: strsql is a filter for the count query and strsql2 a filter for the
		/// procedure, so both must describe the same rows for the page count to match the pages.
		/// </summary>
		public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
		{
			totalpaginas=0;
			DBDatos db1=new DBDatos();
			DataRow reg;

			// strsql is placed right before "codempresa=", so it must be empty or end with a
			// connector such as "and ".
			reg=db1.RegistroTabla("select  (isnull(count(*),0)-1)/" +registrospagina.ToString()+" + 1 as totalpaginas  FROM Documcp2 where " + strsql + " codempresa= " + codempresa.ToString());
			totalpaginas = int.Parse(reg["totalpaginas"].ToString());
			// strsql2 is placed between single quotes as is, so any quote inside it must already
			// be doubled.
			return db1.DatosTabla("exec spDocumcppaginadobusqueda '" + strsql2 + "', " + codempresa.ToString()+"," + paginasolicitada.ToString()+ "," +registrospagina.ToString()); 
		}




		/// <summary>
		/// True when at least one row has this type, number and company.
		/// </summary>
		public bool ExisteReg(string tipodoc, int numero, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg=db1.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp2 where tipodoc='"+ Escapar(tipodoc) +"' and numero="+numero.ToString()+" and codempresa="+codempresa.ToString());
			if(int.Parse(reg["cantreg"].ToString())>0){return true;}
			return false;
		}

	

		/// <summary>
		/// Inserts the current field values as a new row; the column list and the values list are
		/// in the same order, and codempresa comes just before codcorrelativo in both.
		/// </summary>
		public void Agregar()
		{
			DBDatos db1 = new DBDatos();
			string sql;
			sql="insert into Documcp2(tipodoc,codproveedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerocontrol,numerodocprov,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codempresa,codcorrelativo)" +
				" values ('" + Escapar(this.ptipodoc)+ "' , '" + Escapar(this.pcodproveedor)+ "' , " + this.pnumero.ToString()+ ",'" + this.pfecemis.ToString("yyyyMMdd") +
				"','" + this.pfecvenc.ToString("yyyyMMdd") +  "','" + Escapar(this.pstatus) +  "','" + Escapar(this.ptipodocaso) + "'," + this.pnumerodocaso.ToString() + ", '" + Escapar(this.pnumerocontrol)+ "','" + Escapar(this.pnumerodocprov) +
				"','" + Escapar(this.pnumerocomp) + "','" + Escapar(this.pdescripcion)+ "','" + Escapar(this.pcodimp) +
				"'," + this.ptotalexento.ToString().Replace(",",".")+ "," + this.ptotalimponible.ToString().Replace(",",".") +"," + this.pporcimp.ToString().Replace(",", ".") + ", " + this.ptotalimpuesto.ToString().Replace(",",".") +
				" , " + this.ptotalneto.ToString().Replace(",",".") + " , " + this.psaldo.ToString().Replace(",",".") + " , '" + Escapar(this.pnumeroplanillaimp) + "' ,'" +
				Escapar(this.pnumeroexpedienteimp) + "','" + Escapar(this.pnroautorizacion) + "' , " + this.pcodempresa.ToString() + ",'" + Escapar(this.pcodcorrelativo) + "')";
				
			db1.ActualizarTabla(sql);
		}
		/// <summary>
		/// Returns the first column of the row produced by spcorreDOCCXP2 for this type and
		/// company, parsed as an integer.
		/// </summary>
		public int ObtenerNumero(string tipodoc, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg=db1.RegistroTabla("exec spcorreDOCCXP2 '" + Escapar(tipodoc) +"'," + codempresa.ToString()+ " ");
			return int.Parse(reg[0].ToString());
		}
		/// <summary>
		/// Rewrites the row found by the current tipodoc, numero and codempresa; those same fields
		/// are also in the SET list, so the key itself cannot change through this method.
		/// </summary>
		public void Modificar()
		{
			DBDatos db1 = new DBDatos();
			string sql;

			// status is not in the SET list, so changes to the status property are not saved here;
			// it changes through ActualizarSaldo and the annul and activate procedures.
			sql="update Documcp2 set tipodoc='" + Escapar(this.ptipodoc)+ "' , codproveedor='" + Escapar(this.pcodproveedor) + "',numero=" + this.pnumero.ToString()+ ",fecemis='" + 
				this.pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + this.pfecvenc.ToString("yyyyMMdd") + "',tipodocaso='" +
				Escapar(this.ptipodocaso) + "',numerodocaso=" + this.pnumerodocaso.ToString()+ ", numerocontrol='" + Escapar(this.pnumerocontrol) + "', numerodocprov='" + Escapar(this.pnumerodocprov) + "',numerocomp='" +
				Escapar(this.pnumerocomp) + "',descripcion='" + Escapar(this.pdescripcion) + "',codimp='" + Escapar(this.pcodimp) + "',totalexento=" +
				this.ptotalexento.ToString().Replace(",",".")+ ",totalimponible=" + this.ptotalimponible.ToString().Replace(",",".") +",porcimp=" + this.pporcimp.ToString().Replace(",", ".") + ", totalimpuesto=" + this.ptotalimpuesto.ToString().Replace(",",".")+ ",totalneto=" + this.ptotalneto.ToString().Replace(",",".")+ ",saldo=" + this.psaldo.ToString().Replace(",",".")+ ",numeroplanillaimp='" +
				Escapar(this.pnumeroplanillaimp) + "',numeroexpedienteimp='" + Escapar(this.pnumeroexpedienteimp) + "', codempresa=  " + this.pcodempresa.ToString() + ",nroautorizacion='" + 
				Escapar(this.pnroautorizacion) + "',codcorrelativo='" + Escapar(this.pcodcorrelativo) + "' where tipodoc='" + Escapar(this.ptipodoc) + "' and " +
				"numero='" + this.pnumero.ToString() + "' and codempresa=" + this.pcodempresa.ToString();
			db1.ActualizarTabla(sql);
		}

		/// <summary>
		/// Deletes the document's DetalleDocumcp rows first and then the header row, as two
		/// separate statements.
		/// </summary>
		public void Eliminar(string tipodoc, int numero, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			string sql;

			sql="Delete DetalleDocumcp where tipodoc='" + Escapar(tipodoc) + "' and numero=" + numero.ToString()+ " and codempresa=" + codempresa.ToString();
			// If the second statement fails, the detail rows deleted by this first one stay
			// deleted.
			db1.ActualizarTabla(sql);
			sql="Delete Documcp2 where tipodoc='" + Escapar(tipodoc) + "' and numero=" + numero.ToString()+ " and codempresa=" + codempresa.ToString();
			db1.ActualizarTabla(sql);
		}
		/// <summary>
		/// Returns the integer from the DocumentocxpRepetido database function for these values, or
		/// 0 when RegistroTabla returns no row.
		/// </summary>
		public int EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			int estado=0;

			reg=db1.RegistroTabla("select dbo.DocumentocxpRepetido(" + codcompra.ToString() + ", '" + Escapar(tipo) +
				"','" + Escapar(nrodoc) + "', '" + Escapar(codproveedor) + "'," + codempresa.ToString() + ")");
			if(reg==null)
			{
				estado=0;
			}
			else
			{
				estado=int.Parse(reg[0].ToString());
			}
			return estado;
		}

		/// <summary>
		/// Same as EstaRepetido but calls the DocumentocxpRepetido_10 function.
		/// </summary>
		public int EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			int estado = 0;

			reg = db1.RegistroTabla("select dbo.DocumentocxpRepetido_10(" + codcompra.ToString() + ", '" + Escapar(tipo) +
				"','" + Escapar(nrodoc) + "', '" + Escapar(codproveedor) + "'," + codempresa.ToString() + ")");
			if (reg == null)
			{
				estado = 0;
			}
			else
			{
				estado = int.Parse(reg[0].ToString());
			}
			return estado;
		}

		/// <summary>
		/// Writes the new balance and, when it is zero or below, also marks the document 'PAG'.
		/// </summary>
		public void ActualizarSaldo(double saldo, string tipodoc, int numero, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			string sql;
			sql="update Documcp2 set saldo=" + saldo.ToString().Replace(",",".") + " where tipodoc='" + 
				Escapar(tipodoc) + "' and numero='" + numero.ToString() + "' and codempresa=" + codempresa.ToString();
			db1.ActualizarTabla(sql);

			// Example: saldo 0 or -5 sets 'PAG'; saldo 10 on a document already 'PAG' leaves the
			// status as 'PAG', since nothing resets it.
			if(saldo<=0)
			{
				sql="update Documcp2 set status='PAG' where  tipodoc='" + Escapar(tipodoc) + "' and numero='" + numero.ToString() + "' and codempresa=" + codempresa.ToString();
				db1.ActualizarTabla(sql);
			}
		}

		/// <summary>
		/// Returns the text of the first column from FCodigoImpuestoExento.
		/// </summary>
		public string CodigoImpuestoExento()
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg=db1.RegistroTabla("select dbo.FCodigoImpuestoExento()");
			return reg[0].ToString();
		}

		/// <summary>
		/// True when an associated document of this type exists and is not annulled.
		/// </summary>
		public bool ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg = db1.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp2 where status<>'ANU' and tipodoc='" + Escapar(tipodoc) + "' and tipodocaso='" + Escapar(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString());
			if (int.Parse(reg["cantreg"].ToString()) > 0) { return true; }
			return false;
		}
		/// <summary>
		/// Same check as ExisteRegAsociado but counts annulled rows too.
		/// </summary>
		public bool ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg = db1.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp2 where tipodoc='" + Escapar(tipodoc) + "' and tipodocaso='" + Escapar(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString());
			if (int.Parse(reg["cantreg"].ToString()) > 0) { return true; }
			return false;
		}

		/// <summary>
		/// Runs spAnularDocumentocp for the document; whatever row it returns is discarded.
		/// </summary>
		public void AnularDocumcc(string tipodoc, int numerodoc, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			db1.RegistroTabla(" exec dbo.spAnularDocumentocp '" + Escapar(tipodoc) + "', " + numerodoc.ToString() + ", " + codempresa.ToString());
		}


		/// <summary>
		/// Runs spActivarDocumentocp for the document and discards any result.
		/// </summary>
		public void ActivarDocumcc(string tipodoc, int numerodoc, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			db1.RegistroTabla(" exec dbo.spActivarDocumentocp '" + Escapar(tipodoc) + "', " + numerodoc.ToString() + ", " + codempresa.ToString());
		}

		/// <summary>
		/// Calls spAnularDocumentocpAso only when exactly one non-annulled associated document
		/// matches; with 0 or 2 matches nothing is annulled.
		/// </summary>
		public void AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			DBDatos db1 = new DBDatos();
            db1.RegistroTabla(" if(select isnull(count(*),0) as cantreg FROM Documcp2 where status<>'ANU' and tipodoc='" + Escapar(tipodoc) + "' and tipodocaso='" + Escapar(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString() + ")= 1 " +
                "BEGIN exec dbo.spAnularDocumentocpAso '" + Escapar(tipodocaso) + "', " + numerodocaso.ToString() + ", " + codempresa.ToString() + ", '" + Escapar(tipodoc) + "'  select 0 END ");
        }

		/// <summary>
		/// Runs the activation procedure without the single-match check used by AnularDocumcpAso.
		/// </summary>
		public void ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			DBDatos db1 = new DBDatos();
			db1.RegistroTabla(" exec dbo.sActivarDocumentocpAso '" + Escapar(tipodocaso) + "', " + numerodocaso.ToString() + ", " + codempresa.ToString() + ", '" + Escapar(tipodoc) + "' ");
		}

		/// <summary>
		/// Runs spCrearRetencioncxp for the document and returns the first column of its result row
		/// as text in resultado.
		/// </summary>
		public void spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa, out string resultado)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg = db1.RegistroTabla(" exec dbo.spCrearRetencioncxp '" + Escapar(tipodoc) + "'," + coddoc.ToString() + ", " + codempresa.ToString() + " ");
			resultado = reg[0].ToString();
		}


		/// <summary>
		/// Finds the number of the ADEL document whose associated document is payment codpago;
		/// returns 0 when no such document exists.
		/// </summary>
		public int ObtenerNumeroAdelanto(int codpago, int codempresa)
		{
			DBDatos db1 = new DBDatos();
			DataRow reg;
			reg = db1.RegistroTabla("select isnull((numero),0) from Documcp2 where tipodocaso='PAGO' and tipodoc='ADEL' and numerodocaso=" + codpago.ToString() + " and codempresa ="+ codempresa.ToString() + " ");
			// With no matching row the isnull in the query never runs, so the 0 comes from this
			// null check.
			if (reg == null || reg[0] == null){ return 0; }
			return int.Parse(reg[0].ToString());
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside a SQL string literal, for example
		/// A'B becomes A''B; null stays null, and C# concatenation then adds it as an empty string.
		/// </summary>
		private static string Escapar(string valor)
		{
			if (valor == null) { return null; }
			return valor.Replace("'", "''");
		}


	}
}
