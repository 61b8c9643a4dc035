using System;
using System.Data;

namespace Entidades.Client
{
    /// <summary>
    /// Conjunto de catalogos en el MISMO orden dt0..dt13 que usa la pantalla.
    /// El cache entrega a cada consumidor su propia copia.
    /// </summary>
    public sealed class MovimientoBancoCatalogosTablas
    {
        public const int Total = 14;
        private readonly DataTable[] _tablas;

        internal MovimientoBancoCatalogosTablas(DataTable[] tablas)
        {
            if (tablas == null || tablas.Length != Total)
                throw new ArgumentException("Se esperaban " + Total + " catalogos.", "tablas");
            for (var i = 0; i < Total; i++)
                if (tablas[i] == null)
                    throw new ArgumentException("Catalogo dt" + i + " ausente.", "tablas");
            _tablas = tablas;
        }

        public DataTable CuentasBancariasMovimiento => _tablas[0];
        public DataTable TiposMovimientoIngreso => _tablas[1];
        public DataTable CuentasIngresoEgresoLegacy => _tablas[2];
        public DataTable GastosImportacion => _tablas[3];
        public DataTable Duis => _tablas[4];
        public DataTable ProveedoresImportacion => _tablas[5];
        public DataTable CentrosCostos => _tablas[6];
        public DataTable CuentasBancariasReferencia => _tablas[7];
        public DataTable Sucursales => _tablas[8];
        public DataTable TiposMovimientoEgreso => _tablas[9];
        public DataTable PlanContable => _tablas[10];
        public DataTable Cajas => _tablas[11];
        public DataTable GuiasAereas => _tablas[12];
        /// <summary>Parte D (2026-10-13): el Beneficiario se busca en el servidor con
        /// <c>BuscadorTercero.Auxiliares</c> (api/auxiliar/contable). El listado completo de
        /// auxiliares contables incluia todos los clientes.</summary>
        [Obsolete("Parte D (2026-10-13): el Beneficiario se busca en el servidor con " +
                  "BuscadorTercero.Auxiliares (api/auxiliar/contable). El listado completo de " +
                  "auxiliares contables incluia todos los clientes.", true)]
        public DataTable AuxiliaresContables => _tablas[13];

        public DataTable this[int dt] => _tablas[dt];

        public int TotalFilas
        {
            get { var n = 0; foreach (var t in _tablas) n += t.Rows.Count; return n; }
        }

        /// <summary>Clon independiente del catalogo completo para conservar el original en el cache.</summary>
        public MovimientoBancoCatalogosTablas Copiar()
        {
            var copia = new DataTable[Total];
            for (var i = 0; i < Total; i++) copia[i] = _tablas[i].Copy();
            return new MovimientoBancoCatalogosTablas(copia);
        }
    }
}
