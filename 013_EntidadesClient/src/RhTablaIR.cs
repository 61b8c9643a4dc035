/*
 * Holds one row of a yearly table keyed by anio, numreg and codempresa, with range bounds, amounts
 * and audit fields, and forwards every data operation to ServiceLocator.RhTablaIR. Write methods
 * send the object's current properties through ToDto, while queries and deletes take explicit keys
 * and ignore the instance. Tabular results arrive as GalvefenTablaDto and are turned into a
 * DataTable by ToDt, with Unwrap converting JsonElement cells into plain values. Each async method
 * has a blocking counterpart that waits with GetAwaiter().GetResult().
 */
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
	// API-first: todo el acceso a datos pasa por ServiceLocator.RhTablaIR.
	public class RhTablaIR
	{
		/// <summary>
		/// Queries use their own arguments, so they can be called on a blank instance.
		/// </summary>
		public async Task<bool> ExisteRegAsync(int anio, int numreg, int codempresa)
			=> await ServiceLocator.RhTablaIR.ExisteRegAsync(anio, numreg, codempresa).ConfigureAwait(false);

		public async Task<int> SiguienteNumregAsync(int anio, int codempresa)
			=> await ServiceLocator.RhTablaIR.SiguienteNumregAsync(anio, codempresa).ConfigureAwait(false);

		/// <summary>
		/// A null table from the service becomes an empty DataTable with no columns.
		/// </summary>
		public async Task<DataTable> ObtenerPorAnioAsync(int anio, int codempresa)
			=> ToDt(await ServiceLocator.RhTablaIR.ObtenerPorAnioAsync(anio, codempresa).ConfigureAwait(false));

		public async Task<DataTable> AniosDisponiblesAsync(int codempresa)
			=> ToDt(await ServiceLocator.RhTablaIR.AniosDisponiblesAsync(codempresa).ConfigureAwait(false));

		/// <summary>
		/// Sends the current property values, so the key and audit fields must be set first; the
		/// constructor leaves the user names empty rather than null.
		/// </summary>
		public async Task AgregarAsync()
			=> await ServiceLocator.RhTablaIR.AgregarAsync(ToDto()).ConfigureAwait(false);

		public async Task ModificarAsync()
			=> await ServiceLocator.RhTablaIR.ModificarAsync(ToDto()).ConfigureAwait(false);

		public async Task EliminarAsync(int anio, int numreg, int codempresa)
			=> await ServiceLocator.RhTablaIR.EliminarAsync(anio, numreg, codempresa).ConfigureAwait(false);

		public async Task EliminarAnioAsync(int anio, int codempresa)
			=> await ServiceLocator.RhTablaIR.EliminarAnioAsync(anio, codempresa).ConfigureAwait(false);

		public async Task CopiarDesdeAnioAsync(int anioOrigen, int anioDestino, int codempresa, string usuario)
			=> await ServiceLocator.RhTablaIR.CopiarDesdeAnioAsync(new RhTablaIRCopiarInputDto
			{
				anioOrigen = anioOrigen, anioDestino = anioDestino, codempresa = codempresa, usuario = usuario
			}).ConfigureAwait(false);

		public async Task<double> CalcularImpuestoAsync(int anio, int codempresa, double baseImponible)
			=> await ServiceLocator.RhTablaIR.CalcularImpuestoAsync(anio, codempresa, baseImponible).ConfigureAwait(false);

		/// <summary>
		/// anio, numreg and codempresa together identify the row, matching the keys taken by
		/// Top1Async, ExisteReg and Eliminar.
		/// </summary>
		public int anio { get; set; }
		public int numreg { get; set; }
		public double fracDesde { get; set; }
		public double fracHasta { get; set; }
		public double impFracDesde { get; set; }
		public double porcExcedente { get; set; }
		public int codempresa { get; set; }

		public string usr_agr { get; set; }
		public string usr_cor { get; set; }
		public DateTime fec_agr { get; set; }
		public DateTime fec_cor { get; set; }
		/// <summary>
		/// Numeric properties stay 0, and the audit fields get non-null values so that ToDto never
		/// sends null user names or a default DateTime.
		/// </summary>
		public RhTablaIR()
		{
			// Nunca invocar la API en el constructor: vacío en blanco.
			var vacia = new DateTime(1901, 1, 1);
			usr_agr = ""; usr_cor = ""; fec_agr = vacia; fec_cor = vacia;
		}

		/// <summary>
		/// The instance is returned even when no row exists; in that case it keeps its blank
		/// values, with anio still 0.
		/// </summary>
		public static async Task<RhTablaIR> CreateAsync(int anio, int numreg, int codempresa)
		{
			var instance = new RhTablaIR();
			await instance.InitializeFromApiAsync1(anio, numreg, codempresa).ConfigureAwait(false);
			return instance;
		}

		private async Task InitializeFromApiAsync1(int anio, int numreg, int codempresa)
		{
			// A null DTO leaves the constructor's values in place instead of throwing.
			var dto = await ServiceLocator.RhTablaIR.Top1Async(anio, numreg, codempresa).ConfigureAwait(false);
			if (dto == null) return;
			this.anio = dto.anio;
			this.numreg = dto.numreg;
			this.fracDesde = dto.fracDesde;
			this.fracHasta = dto.fracHasta;
			this.impFracDesde = dto.impFracDesde;
			this.porcExcedente = dto.porcExcedente;
			this.codempresa = dto.codempresa;
			this.usr_agr = dto.usr_agr;
			this.usr_cor = dto.usr_cor;
			this.fec_agr = dto.fec_agr;
			this.fec_cor = dto.fec_cor;
		}

		#region Wrappers síncronos (legacy)

		/// <summary>
		/// Same loading as InitializeFromApiAsync1 but blocking; a property added to the DTO has to
		/// be copied in both places.
		/// </summary>
		public RhTablaIR(int anio, int numreg, int codempresa) : this()
		{
			var dto = ServiceLocator.RhTablaIR.Top1Async(anio, numreg, codempresa).GetAwaiter().GetResult();
			if (dto == null) return;
			this.anio = dto.anio;
			this.numreg = dto.numreg;
			this.fracDesde = dto.fracDesde;
			this.fracHasta = dto.fracHasta;
			this.impFracDesde = dto.impFracDesde;
			this.porcExcedente = dto.porcExcedente;
			this.codempresa = dto.codempresa;
			this.usr_agr = dto.usr_agr;
			this.usr_cor = dto.usr_cor;
			this.fec_agr = dto.fec_agr;
			this.fec_cor = dto.fec_cor;
		}

		public bool ExisteReg(int anio, int numreg, int codempresa)
			=> ServiceLocator.RhTablaIR.ExisteRegAsync(anio, numreg, codempresa).GetAwaiter().GetResult();

		public int SiguienteNumreg(int anio, int codempresa)
			=> ServiceLocator.RhTablaIR.SiguienteNumregAsync(anio, codempresa).GetAwaiter().GetResult();

		public DataTable ObtenerPorAnio(int anio, int codempresa)
			=> ToDt(ServiceLocator.RhTablaIR.ObtenerPorAnioAsync(anio, codempresa).GetAwaiter().GetResult());

		public DataTable AniosDisponibles(int codempresa)
			=> ToDt(ServiceLocator.RhTablaIR.AniosDisponiblesAsync(codempresa).GetAwaiter().GetResult());

		public void Agregar()
			=> ServiceLocator.RhTablaIR.AgregarAsync(ToDto()).GetAwaiter().GetResult();

		public void Modificar()
			=> ServiceLocator.RhTablaIR.ModificarAsync(ToDto()).GetAwaiter().GetResult();

		public void Eliminar(int anio, int numreg, int codempresa)
			=> ServiceLocator.RhTablaIR.EliminarAsync(anio, numreg, codempresa).GetAwaiter().GetResult();

		public void EliminarAnio(int anio, int codempresa)
			=> ServiceLocator.RhTablaIR.EliminarAnioAsync(anio, codempresa).GetAwaiter().GetResult();

		public void CopiarDesdeAnio(int anioOrigen, int anioDestino, int codempresa, string usuario)
			=> ServiceLocator.RhTablaIR.CopiarDesdeAnioAsync(new RhTablaIRCopiarInputDto
			{
				anioOrigen = anioOrigen, anioDestino = anioDestino, codempresa = codempresa, usuario = usuario
			}).GetAwaiter().GetResult();

		public double CalcularImpuesto(int anio, int codempresa, double baseImponible)
			=> ServiceLocator.RhTablaIR.CalcularImpuestoAsync(anio, codempresa, baseImponible).GetAwaiter().GetResult();

		#endregion

		#region Mapping

		/// <summary>
		/// Copies all eleven properties, including the audit fields, so the server receives
		/// whatever the caller left in them.
		/// </summary>
		private RhTablaIRDto ToDto() => new RhTablaIRDto
		{
			anio = anio, numreg = numreg,
			fracDesde = fracDesde, fracHasta = fracHasta,
			impFracDesde = impFracDesde, porcExcedente = porcExcedente,
			codempresa = codempresa, usr_agr = usr_agr, usr_cor = usr_cor,
			fec_agr = fec_agr, fec_cor = fec_cor
		};

		private static DataTable ToDt(GalvefenTablaDto dto)
		{
			var dt = new DataTable();
			if (dto == null) return dt;
			// Every column is typed object, so cell types come from Unwrap and not from the
			// schema.
			foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
			// Filas is cast to List<List<object>>, and any other runtime type throws
			// InvalidCastException.
			foreach (var row in (List<List<object>>)dto.Filas)
			{
				var r = dt.NewRow();
				// Extra values in a row are dropped, and short rows leave the remaining cells
				// unset: with 3 columns, a 4-value row loses its fourth value and a 2-value row
				// leaves the third cell empty.
				for (int i = 0; i < row.Count && i < dt.Columns.Count; i++)
					r[i] = Unwrap(row[i]) ?? DBNull.Value;
				dt.Rows.Add(r);
			}
			return dt;
		}

		private static object Unwrap(object v)
		{
			if (v == null) return null;
			// Deserialized object cells come back as JsonElement, so they are converted here
			// before they reach the DataTable.
			if (v is JsonElement je)
			{
				switch (je.ValueKind)
				{
					case JsonValueKind.String:
						var s = je.GetString();
						// Any string that parses as a date becomes a DateTime, including a text
						// column whose value only looks like one.
						if (je.TryGetDateTime(out var d)) return d;
						return s;
					case JsonValueKind.Number:
						// Whole numbers become long and not int: 5 gives 5L, while 2.5 falls
						// through to double.
						if (je.TryGetInt64(out var l)) return l;
						if (je.TryGetDouble(out var db)) return db;
						return je.GetRawText();
					case JsonValueKind.True: return true;
					case JsonValueKind.False: return false;
					case JsonValueKind.Null: return null;
					// Objects and arrays are kept as their raw JSON text.
					default: return je.GetRawText();
				}
			}
			// Values that are not JsonElement pass through unchanged.
			return v;
		}

		#endregion
	}
}
