using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Adapter delgado sobre el servicio de retenciones pendientes:
    /// los métodos retornan DataTable (lo que la UI ya consume)
    /// pero por debajo llaman al API REST.
    /// </summary>
    public class RetencionPendiente
    {

        /// <summary>Lista async (no bloquea).</summary>
        public async Task<DataTable> ListarAsync(int codempresa, bool soloPendientes = true)
        {
            var t = await ServiceLocator.RetencionPendiente.Listar(codempresa, soloPendientes).ConfigureAwait(false);
            return GalvefenToDt(t);
        }

        public async Task<DataTable> ListarFacturasCandidatasAsync(string codcliente, int codempresa, string filtro = null)
        {
            var t = await ServiceLocator.RetencionPendiente
                .ListarFacturasCandidatas(codcliente, codempresa, filtro ?? "")
                .ConfigureAwait(false);
            return GalvefenToDt(t);
        }

        public async Task<bool> UsuarioRecibeAsync(string usuario, int codempresa)
        {
            return await ServiceLocator.RetencionPendiente.UsuarioRecibe(usuario, codempresa).ConfigureAwait(false);
        }
  
  
        /// <summary>Lista retenciones (soloPendientes=true → solo las pendientes).</summary>
        public DataTable Listar(int codempresa, bool soloPendientes = true)
        {
            var t = ServiceLocator.RetencionPendiente.Listar(codempresa, soloPendientes).GetAwaiter().GetResult();
            return GalvefenToDt(t);
        }

        /// <summary>
        /// Facturas candidatas para vincular.
        /// filtro null se envía como "".
        /// </summary>
        public DataTable ListarFacturasCandidatas(string codcliente, int codempresa, string filtro = null)
        {
            var t = ServiceLocator.RetencionPendiente
                .ListarFacturasCandidatas(codcliente, codempresa, filtro ?? "")
                .GetAwaiter().GetResult();
            return GalvefenToDt(t);
        }

        /// <summary>Vincula ret → factura (resultado 1 o mayor es OK).</summary>
        public bool Vincular(int id, int codfactura, string usuario, int codempresa, out string mensaje)
        {
            var r = ServiceLocator.RetencionPendiente.Vincular(
                new RetencionVincularInputDto { id = id, codfactura = codfactura, usuario = usuario, codempresa = codempresa })
                .GetAwaiter().GetResult();

            mensaje = r?.mensaje ?? "";
            return (r?.resultado ?? -99) >= 1;
        }

        public bool UsuarioRecibe(string usuario, int codempresa)
        {
            return ServiceLocator.RetencionPendiente.UsuarioRecibe(usuario, codempresa).GetAwaiter().GetResult();
        }

        // -------- helper: tabla genérica → DataTable --------

        private static DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;

            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (List<object> fila in t.Filas)
            {
                var arr = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    arr[i] = Unwrap(fila[i]);
                dt.Rows.Add(arr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Desempaqueta el JsonElement que deja el deserializador en las
        /// celdas sin tipo: cada JsonValueKind se convierte a su tipo CLR nativo.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    case System.Text.Json.JsonValueKind.True:   return true;
                    case System.Text.Json.JsonValueKind.False:  return false;
                    case System.Text.Json.JsonValueKind.Number:
                        if (e.TryGetInt64(out var l)) return l;
                        return e.GetDouble();
                    case System.Text.Json.JsonValueKind.String:
                        if (e.TryGetDateTime(out var d)) return d;
                        return e.GetString() ?? "";
                    default:
                        // Object / Array — último recurso: RawText coherente
                        return e.GetRawText() ?? "";
                }
            }
            return v;
        }
    }
}
