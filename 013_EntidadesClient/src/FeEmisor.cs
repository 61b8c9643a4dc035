/*
 * Gives callers a DataTable-based front end to the issuer service reached through
 * ServiceLocator.FeEmisor. Each operation comes in two forms. The async form awaits the service
 * call, and the form under Compat bloqueante blocks on the same call with
 * GetAwaiter().GetResult(). Writes pass their seventeen loose parameters through BuildInput, which
 * replaces null strings with empty ones. Reads pass the returned DTO list through
 * MuestraDatosToDt, which lays it out as a table with fixed column names and types.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Holds no state. Every member goes through ServiceLocator, so any instance behaves the same
    /// as any other.
    /// </summary>
    public class FeEmisor
    {
        /// <summary>
        /// The table has the same columns whether the service returns rows, an empty list or null.
        /// </summary>
        public async Task<DataTable> MuestraDatosAsync(int codempresa)
        {
            var dtos = await ServiceLocator.FeEmisor.MuestraDatos(codempresa).ConfigureAwait(false);
            return MuestraDatosToDt(dtos);
        }

        /// <summary>
        /// Static, so callers need no instance. The service's value is returned unchanged.
        /// </summary>
        public static async Task<int> ObtenerAmbienteAsync(int codempresa)
        {
            return await ServiceLocator.FeEmisor.ObtenerAmbiente(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// All parameters go through BuildInput, so null text reaches the service as empty strings.
        /// </summary>
        public async Task AgregarAsync(
            string ruc, string NomRazonSoc, string NomComercial, string DireccionMatriz,
            string DirEstab, string CdEstablecimiento, string CodPuntEmision,
            string iContEsp, string NroEspecial, string iObigaConta, string sLogo,
            string TiempoEspera, string Femision, string RutaFirma, string pwdfirma,
            int codempresa, short iAmbiente)
        {
            await ServiceLocator.FeEmisor.Agregar(BuildInput(ruc, NomRazonSoc, NomComercial, DireccionMatriz,
                DirEstab, CdEstablecimiento, CodPuntEmision, iContEsp, NroEspecial, iObigaConta, sLogo,
                TiempoEspera, Femision, RutaFirma, pwdfirma, codempresa, iAmbiente)).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same FeEmisorAgregarInputDto as AgregarAsync; only the service method it
        /// calls is different.
        /// </summary>
        public async Task ModificarAsync(
            string ruc, string NomRazonSoc, string NomComercial, string DireccionMatriz,
            string DirEstab, string CdEstablecimiento, string CodPuntEmision,
            string iContEsp, string NroEspecial, string iObigaConta, string sLogo,
            string TiempoEspera, string Femision, string RutaFirma, string pwdfirma,
            int codempresa, short iAmbiente)
        {
            await ServiceLocator.FeEmisor.Modificar(BuildInput(ruc, NomRazonSoc, NomComercial, DireccionMatriz,
                DirEstab, CdEstablecimiento, CodPuntEmision, iContEsp, NroEspecial, iObigaConta, sLogo,
                TiempoEspera, Femision, RutaFirma, pwdfirma, codempresa, iAmbiente)).ConfigureAwait(false);
        }

        #region Compat bloqueante

        /// <summary>
        /// Blocks the calling thread until the service call finishes. GetResult rethrows the
        /// original exception, not an AggregateException.
        /// </summary>
        public DataTable MuestraDatos(int codempresa)
        {
            var dtos = ServiceLocator.FeEmisor.MuestraDatos(codempresa).GetAwaiter().GetResult();
            return MuestraDatosToDt(dtos);
        }

        /// <summary>
        /// Blocking twin of ObtenerAmbienteAsync, with the same return value and the same
        /// exceptions.
        /// </summary>
        public static int ObtenerAmbiente(int codempresa)
        {
            return ServiceLocator.FeEmisor.ObtenerAmbiente(codempresa).GetAwaiter().GetResult();
        }

        public void Agregar(
            string ruc, string NomRazonSoc, string NomComercial, string DireccionMatriz,
            string DirEstab, string CdEstablecimiento, string CodPuntEmision,
            string iContEsp, string NroEspecial, string iObigaConta, string sLogo,
            string TiempoEspera, string Femision, string RutaFirma, string pwdfirma,
            int codempresa, short iAmbiente)
        {
            // Same blocking wait as MuestraDatos, so a failing call throws here on the caller's
            // thread.
            ServiceLocator.FeEmisor.Agregar(BuildInput(ruc, NomRazonSoc, NomComercial, DireccionMatriz,
                DirEstab, CdEstablecimiento, CodPuntEmision, iContEsp, NroEspecial, iObigaConta, sLogo,
                TiempoEspera, Femision, RutaFirma, pwdfirma, codempresa, iAmbiente)).GetAwaiter().GetResult();
        }

        public void Modificar(
            string ruc, string NomRazonSoc, string NomComercial, string DireccionMatriz,
            string DirEstab, string CdEstablecimiento, string CodPuntEmision,
            string iContEsp, string NroEspecial, string iObigaConta, string sLogo,
            string TiempoEspera, string Femision, string RutaFirma, string pwdfirma,
            int codempresa, short iAmbiente)
        {
            ServiceLocator.FeEmisor.Modificar(BuildInput(ruc, NomRazonSoc, NomComercial, DireccionMatriz,
                DirEstab, CdEstablecimiento, CodPuntEmision, iContEsp, NroEspecial, iObigaConta, sLogo,
                TiempoEspera, Femision, RutaFirma, pwdfirma, codempresa, iAmbiente)).GetAwaiter().GetResult();
        }

        #endregion

        #region helpers

        /// <summary>
        /// Each of the fifteen strings maps to the property of the same name, with null replaced by
        /// "". codempresa and iAmbiente are copied as given. For example, a null NroEspecial is
        /// sent as an empty string.
        /// </summary>
        private static FeEmisorAgregarInputDto BuildInput(
            string ruc, string NomRazonSoc, string NomComercial, string DireccionMatriz,
            string DirEstab, string CdEstablecimiento, string CodPuntEmision,
            string iContEsp, string NroEspecial, string iObigaConta, string sLogo,
            string TiempoEspera, string Femision, string RutaFirma, string pwdfirma,
            int codempresa, short iAmbiente)
            => new FeEmisorAgregarInputDto
            {
                ruc = ruc ?? "",
                NomRazonSoc = NomRazonSoc ?? "",
                NomComercial = NomComercial ?? "",
                DireccionMatriz = DireccionMatriz ?? "",
                DirEstab = DirEstab ?? "",
                CdEstablecimiento = CdEstablecimiento ?? "",
                CodPuntEmision = CodPuntEmision ?? "",
                iContEsp = iContEsp ?? "",
                NroEspecial = NroEspecial ?? "",
                iObigaConta = iObigaConta ?? "",
                sLogo = sLogo ?? "",
                TiempoEspera = TiempoEspera ?? "",
                Femision = Femision ?? "",
                RutaFirma = RutaFirma ?? "",
                pwdfirma = pwdfirma ?? "",
                codempresa = codempresa,
                iAmbiente = iAmbiente
            };

        /// <summary>
        /// Column order matters. Rows.Add takes its values by position, so each column here must
        /// line up with the value at the same position in the Rows.Add call below.
        /// </summary>
        private static DataTable MuestraDatosToDt(System.Collections.Generic.List<FeEmisorDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("d_RUC", typeof(string));
            dt.Columns.AddDedup("d_NombreRazonSoc", typeof(string));
            dt.Columns.AddDedup("d_nombreComercial", typeof(string));
            dt.Columns.AddDedup("d_dirmatriz", typeof(string));
            dt.Columns.AddDedup("d_direstablecimiento", typeof(string));
            dt.Columns.AddDedup("d_codestablecimiento", typeof(string));
            dt.Columns.AddDedup("d_codptoemision", typeof(string));
            dt.Columns.AddDedup("b_contribuyenteesp", typeof(byte));
            dt.Columns.AddDedup("d_numeroespecial", typeof(string));
            dt.Columns.AddDedup("b_obligadoconta", typeof(byte));
            dt.Columns.AddDedup("d_logo", typeof(string));
            dt.Columns.AddDedup("n_tiempomaxespera", typeof(short));
            dt.Columns.AddDedup("f_emision", typeof(string));
            dt.Columns.AddDedup("d_RutaFirma", typeof(string));
            dt.Columns.AddDedup("d_pwdfirma", typeof(string));
            dt.Columns.AddDedup("c_ambiente", typeof(byte));

            // A null list leaves a table that has its columns but no rows.
            if (lista != null)
            {
                foreach (var d in lista)
                {
                    // Null strings become "", so the text cells hold empty strings and never a
                    // missing value. The four numeric fields are added without any substitution.
                    dt.Rows.Add(
                        d.d_RUC ?? "",
                        d.d_NombreRazonSoc ?? "",
                        d.d_nombreComercial ?? "",
                        d.d_dirmatriz ?? "",
                        d.d_direstablecimiento ?? "",
                        d.d_codestablecimiento ?? "",
                        d.d_codptoemision ?? "",
                        d.b_contribuyenteesp,
                        d.d_numeroespecial ?? "",
                        d.b_obligadoconta,
                        d.d_logo ?? "",
                        d.n_tiempomaxespera,
                        d.f_emision ?? "",
                        d.d_RutaFirma ?? "",
                        d.d_pwdfirma ?? "",
                        d.c_ambiente
                    );
                }
            }

            return dt;
        }

        #endregion
    }
}
