using System;
using System.Collections.Generic;
using System.Linq;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Regla del SUPERVISOR DE INDEPENDENCIA por sucursal (independiente de
    /// las politicas). Se obtiene con <see cref="PoliticaVenta.ObtenerReglaSupervisorAsync"/>.
    /// </summary>
    public class ReglaSupervisorSucursal
    {
        /// <summary>True si la carga salio bien. False = FAIL-OPEN (no pudo consultar la API):
        /// entonces no restringe (<see cref="Exige"/> es false) — la operacion sigue como antes.</summary>
        public bool Cargada { get; set; }
        public string CodSucursal { get; set; }
        public string NombreSucursal { get; set; }

        /// <summary>True si la sucursal de la caja exige supervisor de independencia y tiene elegibles.</summary>
        public bool Exige { get; set; }

        /// <summary>Supervisores elegibles de esa sucursal: (usuario, nombre).</summary>
        public List<KeyValuePair<string, string>> Elegibles { get; private set; }

        /// <summary>True si la aprobacion puede pedirse por la app movil. Solo puede ser
        /// true cuando <see cref="Exige"/> es true.</summary>
        public bool Movil { get; set; }

        public ReglaSupervisorSucursal()
        {
            CodSucursal = "";
            NombreSucursal = "";
            Elegibles = new List<KeyValuePair<string, string>>();
        }

        /// <summary>Si ese usuario puede ser elegido supervisor en este caso (case-insensitive).</summary>
        public bool EsElegible(string usuario)
        {
            return Elegibles.Any(kv => string.Equals(kv.Key, usuario ?? "", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Colección de políticas vigentes para UN CASO (cliente / vendedor / documento).
    /// Se obtiene con <see cref="PoliticaVenta.CargarAsync"/> y las pantallas consultan acá.
    /// FAIL-OPEN: si la carga falla o el cliente no existe, las políticas de cliente
    /// no restringen — nunca se bloquea una operación por error de sistema.
    /// </summary>
    public class PoliticasVigentes
    {
        private readonly Dictionary<string, bool> activas = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, decimal> valores = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);

        public int CodEmpresa { get; private set; }
        public string Usuario { get; private set; }
        /// <summary>Documento del vendedor de la sesión.</summary>
        public string CodVendedor { get; private set; }
        public string CodCliente { get; private set; }
        public bool Cargada { get; private set; }
        public bool ClienteEncontrado { get; private set; }

        // Estado del cliente
        public int Bloqueo { get; private set; }
        public string MotivoBloqueo { get; private set; }
        public string UsuarioBloqueo { get; private set; }
        public DateTime? FechaBloqueo { get; private set; }
        public string CreditoEstado { get; private set; }
        public string MotivoCredito { get; private set; }
        public bool CreditoAutorizado { get; private set; }
        public decimal Limite { get; private set; }
        public int Dias { get; private set; }
        public decimal Saldo { get; private set; }
        public int DiasMora { get; private set; }
        public DateTime? UltimoChequeDevuelto { get; private set; }
        public bool EnCartera { get; private set; }
        /// <summary>Lista de precio del CLIENTE.</summary>
        public string CodLista { get; private set; }

        /// <summary>True si la política está habilitada en efecto para esta corrida.</summary>
        public bool Activa(string codpolitica)
        {
            bool a;
            return activas.TryGetValue(codpolitica, out a) && a;
        }

        /// <summary>Valor efectivo (porcentaje / días / monto). 0 si no hay.</summary>
        public decimal Valor(string codpolitica)
        {
            decimal v;
            return valores.TryGetValue(codpolitica, out v) ? v : 0;
        }

        /// <summary>True si alguna política quedó activa en esta corrida.</summary>
        public bool AlgunaActiva() => activas.Values.Any(b => b);

        /// <summary>Corrida sin políticas (fail-open).</summary>
        public static PoliticasVigentes Vacia(int codempresa, string usuario, string codcliente)
        {
            return new PoliticasVigentes
            {
                CodEmpresa = codempresa,
                Usuario = usuario ?? "",
                CodVendedor = "",
                CodCliente = codcliente ?? "",
                MotivoBloqueo = "",
                UsuarioBloqueo = "",
                CreditoEstado = "N",
                MotivoCredito = "",
                CodLista = "",
                Cargada = false
            };
        }

        /// <summary>Construye desde el caso devuelto por la API.</summary>
        public static PoliticasVigentes Desde(PoliticasVigentesDto dto, int codempresa, string usuario, string codcliente)
        {
            var c = Vacia(codempresa, usuario, codcliente);
            if (dto == null) return c;
            c.CodVendedor = dto.Codvendedor ?? "";
            var politicas = dto.Politicas ?? new System.Collections.Generic.List<PoliticaVigenteDto>();
            foreach (var p in politicas)
            {
                c.activas[p.Codpolitica] = p.Activa;
                c.valores[p.Codpolitica] = p.Valor;
            }

            var cli = dto.Cliente;
            if (cli != null)
            {
                c.ClienteEncontrado = true;
                c.Bloqueo = cli.Bloqueo;
                c.MotivoBloqueo = cli.Motivobloqueo ?? "";
                c.UsuarioBloqueo = cli.Usuariobloqueo ?? "";
                c.FechaBloqueo = cli.Fechabloqueo;
                c.CreditoEstado = (cli.Creditoestado ?? "N").Trim();
                c.MotivoCredito = cli.Motivocredito ?? "";
                c.CreditoAutorizado = cli.Creditoautorizado;
                c.Limite = cli.Limite;
                c.Dias = cli.Dias;
                c.Saldo = cli.Saldo;
                c.DiasMora = cli.Diasmora;
                c.UltimoChequeDevuelto = cli.Ultimochequedevuelto;
                c.EnCartera = cli.Encartera;
                c.CodLista = (cli.Codlista ?? "").Trim();
            }
            c.Cargada = true;
            return c;
        }

        // ─────────────────────────────────────────────────────────────────
        // HELPERS (todos respetan el flag activo)
        // ─────────────────────────────────────────────────────────────────

        /// <summary>CLI_BLOQ_VENTA: cliente con venta bloqueada → no se factura.</summary>
        public bool VentaBloqueada()
            => Activa(PoliticaVenta.CLI_BLOQ_VENTA) && ClienteEncontrado && Bloqueo == 1;

        // CLI_CRED_DENEG: el ESTADO del crédito es NEGADO ('D') o SUSPENDIDO ('S').
        /// <summary>CLI_CRED_DENEG: crédito denegado o suspendido por estado.</summary>
        public bool CreditoDenegado()
            => Activa(PoliticaVenta.CLI_CRED_DENEG) && ClienteEncontrado
               && (CreditoEstado == "D" || CreditoEstado == "S");

        /// <summary>CLI_MORA_SUSPENDE: días de mora del cliente supera el máximo.</summary>
        public bool SuspendidoPorMora()
            => Activa(PoliticaVenta.CLI_MORA_SUSPENDE) && ClienteEncontrado
               && DiasMora > Valor(PoliticaVenta.CLI_MORA_SUSPENDE);

        /// <summary>CLI_NUEVO_SIN_CRED: cliente nuevo sin crédito autorizado.</summary>
        public bool CreditoNoAutorizado()
            => Activa(PoliticaVenta.CLI_NUEVO_SIN_CRED) && ClienteEncontrado && !CreditoAutorizado;

        /// <summary>CLI_CHEQUE_DEVUELTO: último cheque devuelto dentro de la ventana (meses; 6 por defecto).</summary>
        public bool ChequeRestringido(DateTime hoy)
        {
            if (!Activa(PoliticaVenta.CLI_CHEQUE_DEVUELTO)) return false;
            if (!UltimoChequeDevuelto.HasValue) return false;
            int ventana = (int)Valor(PoliticaVenta.CLI_CHEQUE_DEVUELTO);
            if (ventana <= 0) ventana = 6;
            return UltimoChequeDevuelto.Value.Date >= hoy.Date.AddMonths(-ventana);
        }

        /// <summary>Texto para mostrar al bloquear una venta.</summary>
        public string DescripcionBloqueo()
        {
            string txt = "Cliente con venta BLOQUEADA.";
            if (MotivoBloqueo != "") txt += "\r\nMotivo: " + MotivoBloqueo;
            if (UsuarioBloqueo != "")
                txt += "\r\nBloqueado por: " + UsuarioBloqueo
                     + (FechaBloqueo.HasValue ? " el " + FechaBloqueo.Value.ToString("dd/MM/yyyy HH:mm") : "");
            return txt;
        }
    }
}
