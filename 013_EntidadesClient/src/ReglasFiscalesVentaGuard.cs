/*
 * Blocks a sale when fiscal limits are exceeded, and does so by throwing
 * InvalidOperationException; if the sale passes, the methods simply return. ValidarClienteAsync
 * takes the RUC from a client DataTable and passes it to ValidarConsumidorFinalAsync, which checks
 * the total against 50 for one fixed RUC. ValidarAsync loads the client through
 * Cliente.CreateAsync, runs that same check, and then caps the summed cash payments at 500.
 * Document code "370", already-issued documents and companies that ExentaAsync reports as exempt
 * all skip the checks.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class ReglasFiscalesVentaGuard
    {
        public const string MensajeConsumidorFinal =
            "No se puede facturar a CONSUMIDOR FINAL por mas de 50,00 USD. Registre los datos del cliente.";

        public static Task ValidarClienteAsync(DataTable cliente, decimal total, int empresa,
            string codigoDocumento, bool yaEmitido = false)
        {
            // An empty table yields an empty RUC, which cannot match, so the check passes.
            string ruc = cliente.Rows.Count == 0 ? "" : Convert.ToString(cliente.Rows[0]["ruc"]);
            return ValidarConsumidorFinalAsync(ruc, total, empresa, codigoDocumento, yaEmitido);
        }

        public static async Task ValidarConsumidorFinalAsync(string ruc, decimal total, int empresa,
            string codigoDocumento, bool yaEmitido = false)
        {
            // The cheap tests run first, so the remote exemption lookup happens only when an
            // exception would otherwise be thrown. For example, 50.004 rounds to 50.00 and passes,
            // while 50.005 rounds to 50.01 and fails.
            if (yaEmitido || codigoDocumento == "370"
                || ruc?.Trim() != "9999999999999"
                || Math.Round(total, 2, MidpointRounding.AwayFromZero) <= 50m)
                return;
            if (await ExentaAsync(empresa).ConfigureAwait(false))
                return;
            throw new InvalidOperationException(MensajeConsumidorFinal);
        }

        public static async Task ValidarAsync(CobroAtomicoInputDto input)
        {
            if (input.CodigoDocumSerie == "370" ||
                input.RegistroDocumentoYaEmitido)
                return;
            if (await ExentaAsync(input.Codempresa).ConfigureAwait(false))
                return;
            Cliente cliente = await Cliente.CreateAsync(input.Factura.codcliente, input.Codempresa)
                .ConfigureAwait(false);
            await ValidarConsumidorFinalAsync(cliente.ruc, input.Factura.total, input.Codempresa, input.CodigoDocumSerie)
                .ConfigureAwait(false);
            // A null list, a null entry or a null monto each count as zero cash.
            decimal efectivo = (input.DetallesCobroForma ?? new System.Collections.Generic.List<DetalleCobroFormaInputDto>())
                .Where(f => f != null && EsEfectivo(f.tipo)).Sum(f => f.monto ?? 0m);
            if (Math.Round(efectivo, 2, MidpointRounding.AwayFromZero) > 500m)
                throw new InvalidOperationException("El efectivo no puede superar 500,00 USD por factura.");
        }

        private static bool EsEfectivo(string tipo)
        {
            string codigo = tipo?.Trim().ToUpperInvariant();
            return codigo == "EFEC" || codigo == "EF" || codigo == "EFE";
        }

        private static async Task<bool> ExentaAsync(int empresa)
        {
            // Only company 94 can be exempt, and only when its fetched snapshot has evaluated UI
            // policies with MostrarCircuitoVentanilla set.
            if (empresa != 94) return false;
            VersionEmpresaSnapshotDto snapshot = await new VersionEmpresaApiClient()
                .ObtenerSnapshotEmpresaAsync(empresa).ConfigureAwait(false);
            return snapshot.PoliticasUi?.Evaluadas == true && snapshot.PoliticasUi.MostrarCircuitoVentanilla;
        }
    }
}
