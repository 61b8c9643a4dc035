/*
 * Client-side record of a document kept by a remote service reached through
 * ServiceLocator.Documcp, plus pass-through calls to that service. Lookups (constructors,
 * CreateAsync, ObtenerAsync) fill the instance properties through Fill. Agregar, Modificar and
 * their SP variants send those properties back as input DTOs. Most listing calls go through
 * ToDtTipado, which turns the service's column/row payload into a DataTable whose columns are
 * typed from the data. Each operation appears twice: an async form that awaits with
 * ConfigureAwait(false), and a blocking form that waits on the same call with
 * GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
	/// <summary>
	/// The instance is a mutable record: the lookup paths write every property, and ToAgregarDto,
	/// ToModificarDto and VincularProveedor_ADEL_SP read them. The remaining members take all their
	/// inputs as parameters and leave the properties alone. A failed lookup leaves codempresa at 0,
	/// which is the only reliable not-found marker on the instance.
	/// </summary>
	public class Documcp
	{
		// ------------------------------------------------------------------------------------------
		// Capa asincrona nativa
		// ------------------------------------------------------------------------------------------

		public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.Documcp.CantReg(codempresa).ConfigureAwait(false);

		/// <summary>
		/// Every DataTable-returning method funnels through ToDtTipado, so a null payload comes
		/// back as an empty table rather than null.
		/// </summary>
		public async Task<System.Data.DataTable> ObtenerTodosAsync(int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerTodos(codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerTodosTipoDocAsync(string tipo, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerTodosTipoDoc(tipo, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerTodos2TipoAsync(int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerTodos2Tipo(codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerPendientesGlobalFACT_PROVIAsync(int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerPendientesGlobalFACT_PROVI(codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesAsync(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientes(codpago, codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesSPAsync(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesSP(codpago, codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesPlacaTransporteAsync(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesPlacaTransporte(codpago, codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesCajaChicaAsync(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesCajaChica(codpago, codproveedor, codempresa).ConfigureAwait(false));

		/// <summary>
		/// Calls the same service method as ObtenerDocumentosPendientesSinFacturaAsync further
		/// down; the two differ only in name.
		/// </summary>
		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesSinFacturaLegacyAsync(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesSinFactura(codpago, codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesISLRAsync(string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesISLR(codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesISLR2Async(int codretencion, int codcompra, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesISLR2(codretencion, codcompra, codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesISLR3Async(int codretencion, int codcompra, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesISLR3(codretencion, codcompra, codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesRIMUNAsync(int codrimun, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesRIMUN(codrimun, codproveedor, codempresa).ConfigureAwait(false));

		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesRIVAAsync(int codriva, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesRIVA(codriva, codproveedor, codempresa).ConfigureAwait(false));

		/// <summary>
		/// Same service call as ExisteRegAsync, but wrapped in an async state machine instead of
		/// handing back the service task directly.
		/// </summary>
		public async Task<bool> ExisteRegLegacyAsync(string tipodoc, int numero, int codempresa)
			=> await ServiceLocator.Documcp.ExisteReg(tipodoc, numero, codempresa).ConfigureAwait(false);

		/// <summary>
		/// Returns the service's integer unchanged; its meaning is decided by the service, not
		/// here. EstaRepetidoAsync makes the identical call.
		/// </summary>
		public async Task<int> EstaRepetidoLegacyAsync(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
			=> await ServiceLocator.Documcp.EstaRepetido(codcompra, tipo, nrodoc, codproveedor, codempresa).ConfigureAwait(false);

		public async Task<int> EstaRepetido_10Async(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
			=> await ServiceLocator.Documcp.EstaRepetido_10(codcompra, tipo, nrodoc, codproveedor, codempresa).ConfigureAwait(false);

		public async Task<bool> ExisteRegAsociadoLegacyAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> await ServiceLocator.Documcp.ExisteRegAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);

		public async Task<bool> ExisteRegAsociado2Async(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> await ServiceLocator.Documcp.ExisteRegAsociado2(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);

		/// <summary>
		/// Sends a snapshot of the current properties built by ToAgregarDto, so every field must be
		/// set before this call.
		/// </summary>
		public async Task AgregarAsync()
			=> await ServiceLocator.Documcp.Agregar(ToAgregarDto()).ConfigureAwait(false);

		/// <summary>
		/// A null list is replaced by an empty one, so the service always receives a list object.
		/// </summary>
		public async Task<ImportarCatalogoResultDto> ImportarAtomicoAsync(List<DocumcpAgregarInputDto> items)
			=> await ServiceLocator.Documcp.ImportarAtomico(items ?? new List<DocumcpAgregarInputDto>()).ConfigureAwait(false);

		/// <summary>
		/// Uses ToModificarDto, which carries no status field, so status changes made on the
		/// instance are not sent by this path.
		/// </summary>
		public async Task ModificarAsync()
			=> await ServiceLocator.Documcp.Modificar(ToModificarDto()).ConfigureAwait(false);

		public async Task EliminarAsync(string tipodoc, int numero, int codempresa)
			=> await ServiceLocator.Documcp.Eliminar(tipodoc, numero, codempresa).ConfigureAwait(false);

		/// <summary>
		/// The double saldo is cast to decimal. NaN, infinity or a magnitude beyond decimal's range
		/// makes the cast throw OverflowException before any call is made.
		/// </summary>
		public async Task ActualizarSaldoAsync(double saldo, string tipodoc, int numero, int codempresa)
			=> await ServiceLocator.Documcp.ActualizarSaldo(new DocumcpActualizarSaldoInputDto { saldo = (decimal)saldo, tipodoc = tipodoc, numero = numero, codempresa = codempresa }).ConfigureAwait(false);

		public async Task<DocumcpAtomicoResultDto> AgregarAtomicoAsync(DocumcpAtomicoInputDto input)
			=> await ServiceLocator.Documcp.AgregarAtomicoAsync(input).ConfigureAwait(false);

		public async Task<int> ObtenerNumeroAsync(string tipodoc, int codempresa)
			=> await ServiceLocator.Documcp.ObtenerNumero(tipodoc, codempresa).ConfigureAwait(false);

		public async Task<int> ObtenerNumero_OtrosAsync(string tipodoc, int codempresa)
			=> await ServiceLocator.Documcp.ObtenerNumero_Otros(tipodoc, codempresa).ConfigureAwait(false);

		/// <summary>
		/// Forwards to AnularDocumccAso on the service. AnularDocumcc and AnularDocumccAsync below
		/// reach the same method.
		/// </summary>
		public async Task AnularDocumccLegacyAsync(string tipodoc, int numerodoc, int codempresa)
			=> await ServiceLocator.Documcp.AnularDocumccAso(tipodoc, numerodoc, codempresa).ConfigureAwait(false);

		public async Task ActivarDocumccLegacyAsync(string tipodoc, int numerodoc, int codempresa)
			=> await ServiceLocator.Documcp.ActivarDocumccAso(tipodoc, numerodoc, codempresa).ConfigureAwait(false);

		public async Task AnularDocumcpAsoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> await ServiceLocator.Documcp.AnularDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);

		public async Task ActivarDocumcpAsoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> await ServiceLocator.Documcp.ActivarDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);

		public async Task<int> ObtenerNumeroAdelantoAsync(int codpago, int codempresa)
			=> await ServiceLocator.Documcp.ObtenerNumeroAdelanto(codpago, codempresa).ConfigureAwait(false);

		/// <summary>
		/// Returns the integer produced by the service's AgregarSP for the DTO built from the
		/// current properties.
		/// </summary>
		public async Task<int> AgregarSPAsync()
			=> await ServiceLocator.Documcp.AgregarSP(ToAgregarDto()).ConfigureAwait(false);

		/// <summary>
		/// Unlike ModificarAsync, this path builds its payload with ToAgregarDto, so status is
		/// included.
		/// </summary>
		public async Task ModificarSPAsync()
			=> await ServiceLocator.Documcp.ModificarSP(ToAgregarDto()).ConfigureAwait(false);

		public async Task<string> CodigoImpuestoExentoAsync()
			=> await ServiceLocator.Documcp.CodigoImpuestoExento().ConfigureAwait(false);

		/// <summary>
		/// The document is identified by the instance's numero, codempresa and tipodoc, and
		/// descripcion comes from the instance too. Only the supplier code comes from the argument.
		/// Nulls become empty strings.
		/// </summary>
		public async Task<(bool ok, string msg)> VincularProveedor_ADEL_SPAsync(string codproveedor)
		{
			var r = await ServiceLocator.Documcp.VincularProveedorADELAsync(new DocumcpVincularProveedorInputDto
			{
				numero = numero,
				codempresa = codempresa,
				codproveedor = codproveedor ?? "",
				tipodoc = tipodoc ?? "",
				descripcion = descripcion ?? "",
			}).ConfigureAwait(false);
			// Ok is numeric, and any non-zero value counts as success. A null response yields
			// (false, "").
			return ((r?.Ok ?? 0) != 0, r?.Msg ?? "");
		}

		/// <summary>
		/// Async counterpart of the three-argument constructor. It writes the same fields in the
		/// same order, so the two must be kept in step.
		/// </summary>
		private async Task InitializeFromApiAsync1(string tipodoc, int numero, int codempresa)
		{
			// Set before the call so that, on a hit whose DTO has codempresa 0, Fill keeps this
			// requested company.
			this.codempresa = codempresa;
			var r = await ServiceLocator.Documcp.Top1ByTipoNumero(tipodoc, numero, codempresa).ConfigureAwait(false);
			// A null response and a response with Top1Found false are treated alike, as "no
			// document".
			if (r != null && r.Top1Found)
			{
				Fill(r);
			}
			else
			{
				// The miss branch clears every property, so an instance reused for a second lookup
				// keeps nothing from the first.
				this.tipodoc = "";
				codproveedor = "";
				this.numero = 0;
				// The text reads the same under day-first and month-first cultures, so this always
				// yields 1 January 1901, the same sentinel as the property initializers.
				fecemis = Convert.ToDateTime("01/01/1901");
				fecvenc = Convert.ToDateTime("01/01/1901");
				status = "";
				tipodocaso = "";
				numerodocaso = 0;
				numerocontrol = "";
				numerodocprov = "";
				numerocomp = "";
				descripcion = "";
				codimp = "";
				totalexento = 0;
				totalimponible = 0;
				porcimp = 0;
				totalimpuesto = 0;
				totalneto = 0;
				saldo = 0;
				// Overwrites the codempresa set above, making 0 the not-found signal even though a
				// company was requested.
				this.codempresa = 0;
				numeroplanillaimp = "";
				numeroexpedienteimp = "";
				nroautorizacion = "";
				codcorrelativo = "";
			}
		}

		/// <summary>
		/// Async factory: a constructor cannot await, so the instance is built empty and then
		/// loaded by InitializeFromApiAsync1.
		/// </summary>
		public static async Task<Documcp> CreateAsync(string tipodoc, int numero, int codempresa)
		{
			var instance = new Documcp();
			await instance.InitializeFromApiAsync1(tipodoc, numero, codempresa).ConfigureAwait(false);
			return instance;
		}
		/// <summary>
		/// Same shape as InitializeFromApiAsync1, but the lookup keys on the associated document
		/// (tipodocaso, numerodocaso) and the document type.
		/// </summary>
		private async Task InitializeFromApiAsync2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			this.codempresa = codempresa;
			// Top1ByAsociado returns at most one match. The miss branch below clears tipodocaso
			// and numerodocaso as well, even though they were the search keys.
			var r = await ServiceLocator.Documcp.Top1ByAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
			if (r != null && r.Top1Found)
			{
				Fill(r);
			}
			else
			{
				this.tipodoc = "";
				codproveedor = "";
				numero = 0;
				fecemis = Convert.ToDateTime("01/01/1901");
				fecvenc = Convert.ToDateTime("01/01/1901");
				status = "";
				this.tipodocaso = "";
				this.numerodocaso = 0;
				numerocontrol = "";
				numerodocprov = "";
				numerocomp = "";
				descripcion = "";
				codimp = "";
				totalexento = 0;
				totalimponible = 0;
				porcimp = 0;
				totalimpuesto = 0;
				totalneto = 0;
				saldo = 0;
				this.codempresa = 0;
				numeroplanillaimp = "";
				numeroexpedienteimp = "";
				nroautorizacion = "";
				codcorrelativo = "";
			}
		}

		/// <summary>
		/// The only signature difference from the other CreateAsync is the fourth string argument,
		/// which selects the associated-document lookup.
		/// </summary>
		public static async Task<Documcp> CreateAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			var instance = new Documcp();
			await instance.InitializeFromApiAsync2(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
			return instance;
		}


		// ------------------------------------------------------------------------------------------
		// Facade sincrono (bloqueante sobre la capa asincrona)
		// ------------------------------------------------------------------------------------------

		public int numero { get; set; }
		/// <summary>
		/// Amounts are held as double on the instance but travel as decimal in both directions:
		/// Fill casts down from decimal, and the DTO builders cast back up.
		/// </summary>
		public int numerodocaso { get; set; }
		public double totalexento { get; set; }
		public double totalimponible { get; set; }
		public double porcimp { get; set; }
		public double totalimpuesto { get; set; }
		public double totalneto { get; set; }
		public double saldo { get; set; }
		/// <summary>
		/// Doubles as a found flag after a lookup: 0 means nothing was loaded, or the service
		/// returned the company as 0.
		/// </summary>
		public int codempresa { get; set; }

		public string tipodoc { get; set; } = "";
		public string codproveedor { get; set; } = "";
		/// <summary>
		/// The 1901-01-01 default matches the value the miss branches assign, so a fresh instance
		/// and a failed lookup have identical dates.
		/// </summary>
		public DateTime fecemis { get; set; } = new DateTime(1901, 1, 1);
		public DateTime fecvenc { get; set; } = new DateTime(1901, 1, 1);
		public string status { get; set; } = "";
		public string tipodocaso { get; set; } = "";
		public string numerocontrol { get; set; } = "";
		public string numerodocprov { get; set; } = "";
		public string numerocomp { get; set; } = "";
		public string descripcion { get; set; } = "";
		public string codimp { get; set; } = "";
		public string numeroplanillaimp { get; set; } = "";
		public string numeroexpedienteimp { get; set; } = "";
		public string nroautorizacion { get; set; } = "";
		public string codcorrelativo { get; set; } = "";

		/// <summary>
		/// An empty record to be filled by hand before Agregar or AgregarSP. It is also the
		/// starting point for CreateAsync and ObtenerAsync.
		/// </summary>
		public Documcp() { }

		/// <summary>
		/// Blocking lookup by type and number. It waits on the service task, so calling it on a
		/// thread with a single-threaded synchronization context can block that thread until the
		/// call returns.
		/// </summary>
		public Documcp(string tipodoc, int numero, int codempresa)
		{
			this.codempresa = codempresa;
			// A hit returns straight after Fill, so the reset block below runs only on a miss.
			var r = ServiceLocator.Documcp.Top1ByTipoNumero(tipodoc, numero, codempresa).GetAwaiter().GetResult();
			if (r != null && r.Top1Found)
			{
				Fill(r);
				return;
			}
			this.tipodoc = "";
			codproveedor = "";
			this.numero = 0;
			fecemis = Convert.ToDateTime("01/01/1901");
			fecvenc = Convert.ToDateTime("01/01/1901");
			status = "";
			tipodocaso = "";
			numerodocaso = 0;
			numerocontrol = "";
			numerodocprov = "";
			numerocomp = "";
			descripcion = "";
			codimp = "";
			totalexento = 0;
			totalimponible = 0;
			porcimp = 0;
			totalimpuesto = 0;
			totalneto = 0;
			saldo = 0;
			// As in the async path, the requested company is dropped to 0 on a miss.
			this.codempresa = 0;
			numeroplanillaimp = "";
			numeroexpedienteimp = "";
			nroautorizacion = "";
			codcorrelativo = "";
		}

		/// <summary>
		/// Blocking version of the associated-document lookup; it mirrors InitializeFromApiAsync2
		/// field for field.
		/// </summary>
		public Documcp(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
		{
			this.codempresa = codempresa;
			var r = ServiceLocator.Documcp.Top1ByAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).GetAwaiter().GetResult();
			if (r != null && r.Top1Found)
			{
				Fill(r);
				return;
			}
			this.tipodoc = "";
			codproveedor = "";
			numero = 0;
			fecemis = Convert.ToDateTime("01/01/1901");
			fecvenc = Convert.ToDateTime("01/01/1901");
			status = "";
			this.tipodocaso = "";
			this.numerodocaso = 0;
			numerocontrol = "";
			numerodocprov = "";
			numerocomp = "";
			descripcion = "";
			codimp = "";
			totalexento = 0;
			totalimponible = 0;
			porcimp = 0;
			totalimpuesto = 0;
			totalneto = 0;
			saldo = 0;
			this.codempresa = 0;
			numeroplanillaimp = "";
			numeroexpedienteimp = "";
			nroautorizacion = "";
			codcorrelativo = "";
		}

		/// <summary>
		/// Lighter lookup: a null tipodoc is sent as "". On a miss, only codempresa is reset, and
		/// the other properties keep their initializer defaults ("" strings, 0 numbers, 1901-01-01
		/// dates).
		/// </summary>
		public static async Task<Documcp> ObtenerAsync(string tipodoc, int numero, int codempresa)
		{
			var resultado = new Documcp { codempresa = codempresa };
			var r = await ServiceLocator.Documcp.Top1ByTipoNumero(tipodoc ?? "", numero, codempresa).ConfigureAwait(false);
			// Example: ObtenerAsync("FACT", 7, 3) with no match returns an instance with
			// codempresa 0 and numero 0, the same state a constructor miss leaves.
			if (r != null && r.Top1Found) resultado.Fill(r); else resultado.codempresa = 0;
			return resultado;
		}

		/// <summary>
		/// Copies one service DTO into the properties. Null strings become "". Only status is
		/// trimmed, so a padded value such as "A  " is stored as "A".
		/// </summary>
		private void Fill(DocumcpDto d)
		{
			tipodoc = d.tipodoc ?? "";
			codproveedor = d.codproveedor ?? "";
			numero = d.numero;
			fecemis = d.fecemis;
			fecvenc = d.fecvenc;
			// Trimming here keeps comparisons against status working even when the stored value is
			// padded.
			status = (d.status ?? "").Trim();
			tipodocaso = d.tipodocaso ?? "";
			numerodocaso = d.numerodocaso;
			numerocontrol = d.numerocontrol ?? "";
			numerodocprov = d.numerodocprov ?? "";
			numerocomp = d.numerocomp ?? "";
			descripcion = d.descripcion ?? "";
			codimp = d.codimp ?? "";
			totalexento = (double)d.totalexento;
			totalimponible = (double)d.totalimponible;
			porcimp = (double)d.porcimp;
			totalimpuesto = (double)d.totalimpuesto;
			totalneto = (double)d.totalneto;
			saldo = (double)d.saldo;
			numeroplanillaimp = d.numeroplanillaimp ?? "";
			numeroexpedienteimp = d.numeroexpedienteimp ?? "";
			// Keeps the requested company when the DTO carries 0. For example, DTO 0 with the
			// field already 5 stays 5, while DTO 2 replaces it with 2.
			codempresa = d.codempresa != 0 ? d.codempresa : codempresa;
			nroautorizacion = d.nroautorizacion ?? "";
			codcorrelativo = d.codcorrelativo ?? "";
		}

		public int CantReg(int codempresa)
			=> ServiceLocator.Documcp.CantReg(codempresa).GetAwaiter().GetResult();

		/// <summary>
		/// The service computes which page and row the document falls on for the given page size,
		/// and both parts are copied to the out parameters.
		/// </summary>
		public void ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina, out int pagina, out int fila)
		{
			var pos = ServiceLocator.Documcp.ObtenerPosicion(tipodoc, numero, codempresa, registrospagina).GetAwaiter().GetResult();
			pagina = pos.Pagina;
			fila = pos.Fila;
		}

		public System.Data.DataTable ObtenerTodos(int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerTodos(codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerTodosTipoDoc(string tipo, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerTodosTipoDoc(tipo, codempresa).GetAwaiter().GetResult());

		/// <summary>
		/// A null response gives totalpaginas 0 and a table built from a new DocumcpTablaDto
		/// instead of throwing.
		/// </summary>
		public System.Data.DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
		{
			var r = ServiceLocator.Documcp.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
			totalpaginas = r?.TotalPaginas ?? 0;
			return ToDtTipado(r?.Datos ?? new DocumcpTablaDto());
		}

		/// <summary>
		/// Legacy signature that accepts filter text. The text is parsed into typed fields, and the
		/// query itself is run by BusquedaSeguraApiClient.
		/// </summary>
		public System.Data.DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
		{
			// Los filtros de texto se convierten en valores tipados; la consulta viaja por el
			// cliente de busqueda segura en lugar de ejecutarse como SQL.
			string source = !string.IsNullOrWhiteSpace(strsql) ? strsql : strsql2;
			// Equality filters below are read from source, the first non-blank of strsql and
			// strsql2. For example, if strsql is "   " and strsql2 has text, strsql2 supplies
			// them. Parse still receives both strings.
			LegacyPaginadoFilterParser.Result f;
			try
			{
				// The last two arguments name the fields the parser works with; its Fecha,
				// FechaDesde, FechaHasta and Criterio outputs feed the date and text filters.
				f = LegacyPaginadoFilterParser.Parse(strsql, strsql2, "numero", "fecemis");
			}
			catch (System.ArgumentException)
			{
				// Predicado no reconocido: se continua con un filtro tipado vacio.
				f = new LegacyPaginadoFilterParser.Result();
			}
			// The client is built with a null argument on each call. totalpaginas is assigned by
			// ObtenerPaginada through its out parameter, not computed here.
			return new BusquedaSeguraApiClient(null).ObtenerPaginada(new BusquedaPaginadaSeguraInputDto
			{
				Entidad = "documcp",
				Codempresa = codempresa,
				Pagina = paginasolicitada,
				RegistrosPagina = registrospagina,
				Fecha = f.Fecha,
				FechaDesde = f.FechaDesde,
				FechaHasta = f.FechaHasta,
				Texto = f.Criterio,
				Codproveedor = LegacyPaginadoFilterParser.ReadStringEquality(source, "codproveedor"),
				Tipodoc = LegacyPaginadoFilterParser.ReadStringEquality(source, "tipodoc"),
				Tipodocaso = LegacyPaginadoFilterParser.ReadStringEquality(source, "tipodocaso"),
				Numero = LegacyPaginadoFilterParser.ReadIntEquality(source, "numero"),
				Numerodocaso = LegacyPaginadoFilterParser.ReadIntEquality(source, "numerodocaso"),
				Numerocomp = LegacyPaginadoFilterParser.ReadStringEquality(source, "numerocomp"),
				Numerocontrol = LegacyPaginadoFilterParser.ReadStringEquality(source, "numerocontrol"),
			}, out totalpaginas);
		}

		public System.Data.DataTable ObtenerTodos2Tipo(int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerTodos2Tipo(codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerPendientesGlobalFACT_PROVI(int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerPendientesGlobalFACT_PROVI(codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientes(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesSP(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesSP(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesPlacaTransporte(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesCajaChica(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesSinFactura(codpago, codproveedor, codempresa).GetAwaiter().GetResult());

		/// <summary>
		/// Async twin of ObtenerDocumentosPendientesSinFactura; same service method as the
		/// Legacy-named variant above.
		/// </summary>
		public async Task<System.Data.DataTable> ObtenerDocumentosPendientesSinFacturaAsync(int codpago, string codproveedor, int codempresa)
			=> ToDtTipado(await ServiceLocator.Documcp.ObtenerDocumentosPendientesSinFactura(codpago, codproveedor, codempresa).ConfigureAwait(false));

		public System.Data.DataTable ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesISLR(codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesISLR2(codretencion, codcompra, codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesISLR3(codretencion, codcompra, codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesRIMUN(codrimun, codproveedor, codempresa).GetAwaiter().GetResult());

		public System.Data.DataTable ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa)
			=> ToDtTipado(ServiceLocator.Documcp.ObtenerDocumentosPendientesRIVA(codriva, codproveedor, codempresa).GetAwaiter().GetResult());

		public bool ExisteReg(string tipodoc, int numero, int codempresa)
			=> ServiceLocator.Documcp.ExisteReg(tipodoc, numero, codempresa).GetAwaiter().GetResult();

		/// <summary>
		/// Returns the service task as is, with no await, so exceptions surface only when the
		/// caller awaits it. The Async variants below follow the same pattern.
		/// </summary>
		public System.Threading.Tasks.Task<bool> ExisteRegAsync(string tipodoc, int numero, int codempresa)
			=> ServiceLocator.Documcp.ExisteReg(tipodoc, numero, codempresa);

		public int EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
			=> ServiceLocator.Documcp.EstaRepetido(codcompra, tipo, nrodoc, codproveedor, codempresa).GetAwaiter().GetResult();

		public System.Threading.Tasks.Task<int> EstaRepetidoAsync(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
			=> ServiceLocator.Documcp.EstaRepetido(codcompra, tipo, nrodoc, codproveedor, codempresa);

		public int EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
			=> ServiceLocator.Documcp.EstaRepetido_10(codcompra, tipo, nrodoc, codproveedor, codempresa).GetAwaiter().GetResult();

		public System.Threading.Tasks.Task<int> EstaRepetido10Async(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
			=> ServiceLocator.Documcp.EstaRepetido_10(codcompra, tipo, nrodoc, codproveedor, codempresa);

		public bool ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> ServiceLocator.Documcp.ExisteRegAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).GetAwaiter().GetResult();

		public System.Threading.Tasks.Task<bool> ExisteRegAsociadoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> ServiceLocator.Documcp.ExisteRegAsociado(tipodocaso, numerodocaso, codempresa, tipodoc);

		public bool ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> ServiceLocator.Documcp.ExisteRegAsociado2(tipodocaso, numerodocaso, codempresa, tipodoc).GetAwaiter().GetResult();

		public void Agregar()
			=> ServiceLocator.Documcp.Agregar(ToAgregarDto()).GetAwaiter().GetResult();

		/// <summary>
		/// Blocking version of ImportarAtomicoAsync, with the same null-to-empty list substitution.
		/// </summary>
		public ImportarCatalogoResultDto ImportarAtomico(List<DocumcpAgregarInputDto> items)
			=> ServiceLocator.Documcp.ImportarAtomico(items ?? new List<DocumcpAgregarInputDto>()).GetAwaiter().GetResult();

		public void Modificar()
			=> ServiceLocator.Documcp.Modificar(ToModificarDto()).GetAwaiter().GetResult();

		public void Eliminar(string tipodoc, int numero, int codempresa)
			=> ServiceLocator.Documcp.Eliminar(tipodoc, numero, codempresa).GetAwaiter().GetResult();

		/// <summary>
		/// Same decimal cast and OverflowException edge as ActualizarSaldoAsync. The instance's own
		/// saldo property is not touched.
		/// </summary>
		public void ActualizarSaldo(double saldo, string tipodoc, int numero, int codempresa)
			=> ServiceLocator.Documcp.ActualizarSaldo(new DocumcpActualizarSaldoInputDto { saldo = (decimal)saldo, tipodoc = tipodoc, numero = numero, codempresa = codempresa }).GetAwaiter().GetResult();

		public DocumcpAtomicoResultDto AgregarAtomico(DocumcpAtomicoInputDto input)
			=> ServiceLocator.Documcp.AgregarAtomicoAsync(input).GetAwaiter().GetResult();

		public int ObtenerNumero(string tipodoc, int codempresa)
			=> ServiceLocator.Documcp.ObtenerNumero(tipodoc, codempresa).GetAwaiter().GetResult();

		public int ObtenerNumero_Otros(string tipodoc, int codempresa)
			=> ServiceLocator.Documcp.ObtenerNumero_Otros(tipodoc, codempresa).GetAwaiter().GetResult();

		public void AnularDocumcc(string tipodoc, int numerodoc, int codempresa)
			=> ServiceLocator.Documcp.AnularDocumccAso(tipodoc, numerodoc, codempresa).GetAwaiter().GetResult();

		public System.Threading.Tasks.Task AnularDocumccAsync(string tipodoc, int numerodoc, int codempresa)
			=> ServiceLocator.Documcp.AnularDocumccAso(tipodoc, numerodoc, codempresa);

		public void ActivarDocumcc(string tipodoc, int numerodoc, int codempresa)
			=> ServiceLocator.Documcp.ActivarDocumccAso(tipodoc, numerodoc, codempresa).GetAwaiter().GetResult();

		public System.Threading.Tasks.Task ActivarDocumccAsync(string tipodoc, int numerodoc, int codempresa)
			=> ServiceLocator.Documcp.ActivarDocumccAso(tipodoc, numerodoc, codempresa);

		public void AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> ServiceLocator.Documcp.AnularDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc).GetAwaiter().GetResult();

		public void ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
			=> ServiceLocator.Documcp.ActivarDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc).GetAwaiter().GetResult();

		/// <summary>
		/// The service result's Resultado text is returned through the out parameter, with null
		/// mapped to "".
		/// </summary>
		public void spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa, out string resultado)
		{
			var r = ServiceLocator.Documcp.spCrearRetencioncxp(tipodoc, coddoc, codempresa).GetAwaiter().GetResult();
			resultado = r.Resultado ?? "";
		}

		public int ObtenerNumeroAdelanto(int codpago, int codempresa)
			=> ServiceLocator.Documcp.ObtenerNumeroAdelanto(codpago, codempresa).GetAwaiter().GetResult();

		public int AgregarSP()
			=> ServiceLocator.Documcp.AgregarSP(ToAgregarDto()).GetAwaiter().GetResult();

		public void ModificarSP()
			=> ServiceLocator.Documcp.ModificarSP(ToAgregarDto()).GetAwaiter().GetResult();

		public string CodigoImpuestoExento()
			=> ServiceLocator.Documcp.CodigoImpuestoExento().GetAwaiter().GetResult();

		/// <summary>
		/// Blocking form of VincularProveedor_ADEL_SPAsync. It reads the same instance fields, so
		/// the record must be loaded or filled first.
		/// </summary>
		public (bool ok, string msg) VincularProveedor_ADEL_SP(string codproveedor)
		{
			var r = ServiceLocator.Documcp.VincularProveedorADELAsync(new DocumcpVincularProveedorInputDto
			{
				numero = numero,
				codempresa = codempresa,
				codproveedor = codproveedor ?? "",
				tipodoc = tipodoc ?? "",
				descripcion = descripcion ?? "",
			}).GetAwaiter().GetResult();
			// A response with Ok 0 or null maps to false. Msg is passed through, with null mapped
			// to "".
			return ((r?.Ok ?? 0) != 0, r?.Msg ?? "");
		}

		// ------------------------------------------------------------------------------------------
		// Mapeo y conversion de tipos (sin ADO.NET)
		// ------------------------------------------------------------------------------------------

		private DocumcpAgregarInputDto ToAgregarDto() => new DocumcpAgregarInputDto
		{
			tipodoc = tipodoc ?? "",
			codproveedor = codproveedor ?? "",
			numero = numero,
			fecemis = fecemis,
			fecvenc = fecvenc,
			status = status ?? "",
			tipodocaso = tipodocaso ?? "",
			numerodocaso = numerodocaso,
			numerocontrol = numerocontrol ?? "",
			numerodocprov = numerodocprov ?? "",
			numerocomp = numerocomp ?? "",
			descripcion = descripcion ?? "",
			codimp = codimp ?? "",
			totalexento = (decimal)totalexento,
			totalimponible = (decimal)totalimponible,
			porcimp = (decimal)porcimp,
			totalimpuesto = (decimal)totalimpuesto,
			totalneto = (decimal)totalneto,
			saldo = (decimal)saldo,
			numeroplanillaimp = numeroplanillaimp ?? "",
			numeroexpedienteimp = numeroexpedienteimp ?? "",
			codempresa = codempresa,
			nroautorizacion = nroautorizacion ?? "",
			codcorrelativo = codcorrelativo ?? "",
		};

		/// <summary>
		/// Update payload: the same fields as ToAgregarDto minus status. The double-to-decimal
		/// casts throw OverflowException on NaN or infinity.
		/// </summary>
		private DocumcpModificarInputDto ToModificarDto() => new DocumcpModificarInputDto
		{
			tipodoc = tipodoc ?? "",
			codproveedor = codproveedor ?? "",
			numero = numero,
			fecemis = fecemis,
			fecvenc = fecvenc,
			tipodocaso = tipodocaso ?? "",
			numerodocaso = numerodocaso,
			numerocontrol = numerocontrol ?? "",
			numerodocprov = numerodocprov ?? "",
			numerocomp = numerocomp ?? "",
			descripcion = descripcion ?? "",
			codimp = codimp ?? "",
			totalexento = (decimal)totalexento,
			totalimponible = (decimal)totalimponible,
			porcimp = (decimal)porcimp,
			totalimpuesto = (decimal)totalimpuesto,
			totalneto = (decimal)totalneto,
			saldo = (decimal)saldo,
			numeroplanillaimp = numeroplanillaimp ?? "",
			numeroexpedienteimp = numeroexpedienteimp ?? "",
			codempresa = codempresa,
			nroautorizacion = nroautorizacion ?? "",
			codcorrelativo = codcorrelativo ?? "",
		};

		// Reconstruye un DataTable a partir de la tabla del servicio: filas como List<object> ->
		// DataTable con DataColumns object (celdas sobrantes se ignoran; null -> DBNull).
		private static System.Data.DataTable ToDt(DocumcpTablaDto src)
		{
			var dt = new System.Data.DataTable();
			if (src == null) return dt;
			foreach (string c in src.Columnas)
				dt.Columns.AddDedup(c, typeof(object));
			foreach (List<object> fila in src.Filas)
			{
				var row = dt.NewRow();
				int n = Math.Min(fila.Count, dt.Columns.Count);
				for (int i = 0; i < n; i++)
					row[i] = Unwrap(fila[i]) ?? DBNull.Value;
				dt.Rows.Add(row);
			}
			dt.AcceptChanges();
			return dt;
		}

		/// <summary>
		/// Builds a DataTable from the service payload in two passes. First all rows are unwrapped,
		/// then each column's type is chosen from those values. A null source gives an empty table
		/// with no columns.
		/// </summary>
		private static System.Data.DataTable ToDtTipado(DocumcpTablaDto src)
		{
			var dt = new System.Data.DataTable();
			if (src == null) return dt;
			// The column count from Columnas fixes the width of every row array. Rows shorter than
			// that leave trailing nulls, and longer rows have their extra cells dropped.
			int cols = src.Columnas.Count;
			var filas = new List<object[]>();
			foreach (var fila in src.Filas)
			{
				// Each row is unwrapped once into an array so that the type scan and the row fill
				// work on the same CLR values.
				var arrayFila = new object[cols];
				int n = Math.Min(fila.Count, cols);
				for (int i = 0; i < n; i++) arrayFila[i] = Unwrap(fila[i]);
				filas.Add(arrayFila);
			}
			// Only the first non-null value in a column decides its type. For example, [null, "A",
			// 5] gives a string column, while [5, "A"] gives an object column.
			for (int i = 0; i < cols; i++)
			{
				bool hayValor = false, esString = false;
				foreach (var f in filas)
				{
					if (f[i] == null) continue;
					hayValor = true;
					esString = f[i] is string;
					break;
				}
				// A column with no values at all also becomes string, so an empty result set
				// yields all-string columns.
				Type tipo = (hayValor && esString) || !hayValor ? typeof(string) : typeof(object);
				dt.Columns.AddDedup(src.Columnas[i], tipo);
			}
			// Null cells are stored as DBNull.Value, since a DataRow does not accept plain null.
			foreach (var f in filas)
			{
				var row = dt.NewRow();
				for (int i = 0; i < cols; i++) row[i] = f[i] ?? DBNull.Value;
				dt.Rows.Add(row);
			}
			// Marks every added row Unchanged, so the table reports no pending changes to its
			// consumers.
			dt.AcceptChanges();
			return dt;
		}

		// Si el valor es un JsonElement se desenvuelve a su valor primitivo CLR; si ya es un
		// tipo .NET, pasa tal cual.
		private static object Unwrap(object v)
		{
			// Values that are not JsonElement are returned unchanged.
			if (v == null) return null;
			if (v is System.Text.Json.JsonElement je)
			{
				switch (je.ValueKind)
				{
					case System.Text.Json.JsonValueKind.Null: return null;
					case System.Text.Json.JsonValueKind.True: return true;
					case System.Text.Json.JsonValueKind.False: return false;
					case System.Text.Json.JsonValueKind.String:
						// JSON strings that parse as dates come back as DateTime. A column whose
						// first value is such a string therefore becomes an object column in
						// ToDtTipado.
						if (je.TryGetDateTime(out var dt)) return dt;
						return je.GetString();
					case System.Text.Json.JsonValueKind.Number:
						// Integers that fit in a long come back as long (for example 12 gives
						// 12L). Fractional values such as 12.5 come back as double, and anything
						// else as its raw text.
						if (je.TryGetInt64(out long l)) return l;
						if (je.TryGetDouble(out double d2)) return d2;
						return je.GetRawText();
					default: return je.GetRawText(); // objetos anidados insoportados en grilla: raw JSON
				}
			}
			return v;
		}
	}
}
