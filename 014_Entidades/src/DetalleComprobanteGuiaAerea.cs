/*
 * Reads and writes the guiaaerea column of DetalleComprobante for the lines of one voucher.
 * CampoDisponible reports whether that column exists, Obtener lists each line with its guide, and
 * Guardar writes guides for chosen lines. Guardar sends one parameterized batch through
 * EjecutarSqlParametrizado. Inside a single transaction, that batch checks the column, validates
 * each guide against GuiaAerea, and updates each line, so an error leaves no guide changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DBAccess;

namespace Entidades
{
	/// <summary>
	/// Maneja únicamente la guía aérea guardada en cada renglón del comprobante.
	/// Antes de escribir en la base de datos verifica la migración.
	/// </summary>
	public class DetalleComprobanteGuiaAerea
	{
		/// <summary>
		/// Carries one line into Guardar. Only registro and guiaaerea are read there; the other
		/// properties mirror the columns Obtener returns.
		/// </summary>
		public class RegistroGuia
		{
			public int registro { get; set; }
			public string codcuenta { get; set; }
			public string descripcion { get; set; }
			public decimal debe { get; set; }
			public decimal haber { get; set; }
			public string auxiliard { get; set; }
			public string codcentrocostos { get; set; }
			public string guiaaerea { get; set; }
		}

		/// <summary>
		/// Indica si DetalleComprobante.guiaaerea ya fue creada por la migración.
		/// Esto evita intentar escribir en una base anterior y provocar errores SQL.
		/// </summary>
		public bool CampoDisponible()
		{
			DBDatos datos = new DBDatos();
			// COL_LENGTH is NULL when the table or the column is absent, so the query yields 0 or
			// 1; the null check on fila covers an empty result.
			DataRow fila = datos.RegistroTabla(
				"SELECT CASE WHEN COL_LENGTH('dbo.DetalleComprobante','guiaaerea') IS NULL THEN 0 ELSE 1 END AS Disponible");
			return fila != null && Convert.ToInt32(fila["Disponible"]) == 1;
		}

		public DataTable Obtener(int numerocomprobante, int codempresa)
		{
			DBDatos datos = new DBDatos();
			// This query names guiaaerea directly, so it fails on a database without that column.
			// ISNULL turns a missing guide into an empty string, and rows come back in registro
			// order.
			return datos.DatosTabla(
				"SELECT registro,codcuenta,descripcion,debe,haber,auxiliard,codcentrocostos,ISNULL(guiaaerea,'') AS guiaaerea " +
				"FROM dbo.DetalleComprobante " +
				"WHERE codempresa=" + codempresa.ToString() +
				" AND numerocomprobante=" + numerocomprobante.ToString() +
				" ORDER BY registro");
		}

		public void Guardar(int numerocomprobante, int codempresa, IList<RegistroGuia> registros)
		{
			if (registros == null || registros.Count == 0)
				return;

			StringBuilder sql = new StringBuilder();
			List<SqlParameter> parametros = new List<SqlParameter>();

			// XACT_ABORT makes any THROW or runtime error roll back the whole transaction, so
			// either every listed line gets its guide or none does.
			sql.AppendLine("SET XACT_ABORT ON;");
			sql.AppendLine("BEGIN TRANSACTION;");
			sql.AppendLine("IF COL_LENGTH('dbo.DetalleComprobante','guiaaerea') IS NULL");
			sql.AppendLine("    THROW 50001, 'Falta aplicar la migración de DetalleComprobante.guiaaerea.', 1;");

			parametros.Add(new SqlParameter("@numerocomprobante", SqlDbType.Int) { Value = numerocomprobante });
			parametros.Add(new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa });

			for (int i = 0; i < registros.Count; i++)
			{
				RegistroGuia fila = registros[i];
				// Parameter names carry the list index, so each line's values stay distinct within
				// the one batch; for example, the third entry uses @registro2 and @guiaaerea2.
				string pRegistro = "@registro" + i.ToString();
				string pGuia = "@guiaaerea" + i.ToString();

				// Defensa adicional para poder llamar este método también desde otras pantallas.
				sql.AppendLine("IF " + pGuia + "<>'' AND NOT EXISTS (" +
					"SELECT 1 FROM dbo.GuiaAerea " +
					" WHERE codempresa=@codempresa" +
					"    AND LTRIM(RTRIM(codaerolinea))+'-'+LTRIM(RTRIM(codguia))=" + pGuia + ")");
				sql.AppendLine("    THROW 50002, 'La guía aérea seleccionada no existe en GuiaAerea.', 1;");

				sql.AppendLine("UPDATE dbo.DetalleComprobante SET guiaaerea=" + pGuia +
					" WHERE codempresa=@codempresa AND numerocomprobante=@numerocomprobante AND registro=" + pRegistro + ";");
				// The update must touch exactly one row. An unknown registro raises 50003 and
				// rolls back guides already written earlier in this batch.
				sql.AppendLine("IF @@ROWCOUNT<>1 THROW 50003, 'No se encontró el detalle contable para guardar la guía aérea.', 1;");

				parametros.Add(new SqlParameter(pRegistro, SqlDbType.Int) { Value = fila.registro });
				// Guides are trimmed before sending, and a null guide becomes an empty string,
				// which the batch treats as clearing the guide.
				parametros.Add(new SqlParameter(pGuia, SqlDbType.VarChar, 150) { Value = (fila.guiaaerea ?? "").Trim() });
			}

			sql.AppendLine("COMMIT TRANSACTION;");

			DBDatos datos = new DBDatos();
			datos.EjecutarSqlParametrizado(sql.ToString(), parametros.ToArray());
		}
	}
}
