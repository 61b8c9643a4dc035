/*
 * Validates two compact catalog response groups and turns them into the fourteen DataTables in
 * dt0..dt13 order. Materializar calls ExigirCompleto on both groups before building anything, so a
 * wrong contract version or a missing piece throws MovimientoBancoCatalogosException instead of
 * returning a partial set. Group 1 fills positions 0–6 and group 2 fills 7–13. The two local
 * converters build fixed-schema tables; the other positions use each type's
 * MovBancoCatalogo_ToDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Convierte la respuesta compacta en los 14 catalogos, en el orden dt0..dt13.
    /// </summary>
    public static class MovimientoBancoCatalogosMaterializador
    {
        public static MovimientoBancoCatalogosTablas Materializar(
            MovimientoBancoCatalogosGrupo1Dto grupo1,
            MovimientoBancoCatalogosGrupo2Dto grupo2)
        {
            // Validation runs first because the local converters turn a null list into an empty
            // table, which would otherwise hide a missing catalog.
            MovimientoBancoCatalogosValidacion.ExigirCompleto(grupo1);
            MovimientoBancoCatalogosValidacion.ExigirCompleto(grupo2);

            // Array position is the dt index, so the order here must match the index each property
            // reads in MovimientoBancoCatalogosTablas. Its constructor requires exactly 14
            // non-null tables. CuentasToDataTable fills both dt0 and dt7, and TipoMovimientoBanco
            // fills both dt1 and dt9.
            return new MovimientoBancoCatalogosTablas(new[]
            {
                CuentasToDataTable(grupo1.CuentasBancariasMovimiento),
                TipoMovimientoBanco.MovBancoCatalogo_ToDataTable(grupo1.TiposMovimientoIngreso),
                TipoMovimientoCaja.MovBancoCatalogo_ToDataTable(grupo1.CuentasIngresoEgresoLegacy),
                DuiGastos.MovBancoCatalogo_ToDataTable(grupo1.GastosImportacion),
                Dui.MovBancoCatalogo_ToDataTable(grupo1.Duis),
                Proveedor.MovBancoCatalogo_ToDataTable(grupo1.ProveedoresImportacion),
                CentroCostos.MovBancoCatalogo_ToDataTable(grupo1.CentrosCostos),
                CuentasToDataTable(grupo2.CuentasBancariasReferencia),
                Sucursal.MovBancoCatalogo_ToDataTable(grupo2.Sucursales),
                TipoMovimientoBanco.MovBancoCatalogo_ToDataTable(grupo2.TiposMovimientoEgreso),
                PlanContable.MovBancoCatalogo_ToDataTable(grupo2.PlanContable),
                CajasToDataTable(grupo2.Cajas),
                GuiaAerea.MovBancoCatalogo_ToDataTable(grupo2.GuiasAereas),
                Auxiliar.MovBancoCatalogo_ToDataTable(grupo2.AuxiliaresContables)
            });
        }

        /// <summary>
        /// Builds a table with the columns Cod, Cuenta and Saldo. A null Cod or Cuenta is stored as
        /// an empty string, and Saldo is copied as given.
        /// </summary>
        internal static DataTable CuentasToDataTable(List<MovimientoBancoCuentaCatalogoDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Cod", typeof(string));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            dt.Columns.AddDedup("Saldo", typeof(decimal));
            // A null list yields a table with columns but no rows; Materializar only passes lists
            // that validation has already checked.
            if (lista != null)
                foreach (var item in lista)
                    dt.Rows.Add(item.Cod ?? "", item.Cuenta ?? "", item.Saldo);
            return dt;
        }

        /// <summary>Catalogo de cajas con columnas Codigo/Nombre/Saldo.</summary>
        internal static DataTable CajasToDataTable(List<MovimientoBancoCajaCatalogoDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Saldo", typeof(decimal));
            // As with cuentas, a null list gives an empty table with the three columns Codigo,
            // Nombre and Saldo.
            if (lista != null)
                foreach (var item in lista)
                    dt.Rows.Add(item.Codigo ?? "", item.Nombre ?? "", item.Saldo);
            return dt;
        }
    }

    /// <summary>
    /// Valida que cada pieza del contrato de catalogos venga presente; en los arreglos
    /// dinamicos exige tambien <c>Columnas</c> y <c>Filas</c>.
    /// Fallo -> carga fallida: nunca se sustituye con un catalogo vacio.
    /// </summary>
    public static class MovimientoBancoCatalogosValidacion
    {
        /// <summary>
        /// Checks the version, then each group-1 catalog in dt order, and throws on the first one
        /// missing. For dt5, the dynamic array must also have non-null Columnas and Filas.
        /// </summary>
        public static void ExigirCompleto(MovimientoBancoCatalogosGrupo1Dto g)
        {
            if (g == null) throw Incompleto(1, "respuesta vacia");
            ExigirVersion(1, g.ContratoVersion);
            if (g.CuentasBancariasMovimiento == null) throw Incompleto(1, "dt0");
            if (g.TiposMovimientoIngreso == null) throw Incompleto(1, "dt1");
            if (g.CuentasIngresoEgresoLegacy == null) throw Incompleto(1, "dt2");
            if (g.GastosImportacion == null) throw Incompleto(1, "dt3");
            if (g.Duis == null) throw Incompleto(1, "dt4");
            if (g.ProveedoresImportacion == null || g.ProveedoresImportacion.Columnas == null ||
                g.ProveedoresImportacion.Filas == null) throw Incompleto(1, "dt5");
            if (g.CentrosCostos == null) throw Incompleto(1, "dt6");
        }

        /// <summary>
        /// Group 2 applies the same pattern to dt7..dt13. Here dt10 and dt12 are the dynamic arrays
        /// that also need Columnas and Filas.
        /// </summary>
        public static void ExigirCompleto(MovimientoBancoCatalogosGrupo2Dto g)
        {
            if (g == null) throw Incompleto(2, "respuesta vacia");
            ExigirVersion(2, g.ContratoVersion);
            if (g.CuentasBancariasReferencia == null) throw Incompleto(2, "dt7");
            if (g.Sucursales == null) throw Incompleto(2, "dt8");
            if (g.TiposMovimientoEgreso == null) throw Incompleto(2, "dt9");
            if (g.PlanContable == null || g.PlanContable.Columnas == null ||
                g.PlanContable.Filas == null) throw Incompleto(2, "dt10");
            if (g.Cajas == null) throw Incompleto(2, "dt11");
            if (g.GuiasAereas == null || g.GuiasAereas.Columnas == null ||
                g.GuiasAereas.Filas == null) throw Incompleto(2, "dt12");
            if (g.AuxiliaresContables == null) throw Incompleto(2, "dt13");
        }

        private static void ExigirVersion(int grupo, int version)
        {
            // Only contract version 1 is accepted. For example, version 2 fails with the message
            // ending "(2)." and carries the group number.
            if (version != 1)
                throw new MovimientoBancoCatalogosException(grupo, null, null,
                    "Version de contrato de catalogos no soportada (" + version + ").", null);
        }

        /// <summary>
        /// Returns the exception rather than throwing it, so each caller writes throw. For example,
        /// Incompleto(2, "dt11") carries group 2 and the message "Respuesta de catalogos incompleta
        /// (dt11).".
        /// </summary>
        private static MovimientoBancoCatalogosException Incompleto(int grupo, string que) =>
            new MovimientoBancoCatalogosException(grupo, null, null,
                "Respuesta de catalogos incompleta (" + que + ").", null);
    }
}
