/*
 * Defines a generic key/value row for HR auxiliary tables, lighter list shapes for combos, and an
 * input that updates one salary value per company. The full row offers four double, four string
 * and four int slots under a tipo and codigo key, scoped by codempresa. The list shapes expose
 * only Codigo and Nombre, and add Cuenta or Multa where relevant.
 */
namespace Entidades.Contracts.Dtos
{
    // ================================================================
    // RhAuxiliaresDto — fila de tabla auxiliar (clave/valor RRHH).
    // Sirve a: sp_rh_auxiliares_upsert; sp_rh_auxiliares_get_by_tipo_codigo.
    // ================================================================
    public class RhAuxiliaresDto
    {
        /// <summary>
        /// tipo and codigo together form the lookup pair.
        /// </summary>
        public string tipo { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public double valor3 { get; set; }
        public double valor4 { get; set; }
        public string parametro1 { get; set; }
        public string parametro2 { get; set; }
        public string parametro3 { get; set; }
        public string parametro4 { get; set; }
        /// <summary>
        /// The numbered slots have no fixed meaning in this class, so anyone reading them must know
        /// which slot a given tipo uses.
        /// </summary>
        public int entero1 { get; set; }
        public int entero2 { get; set; }
        public int entero3 { get; set; }
        public int entero4 { get; set; }
        public int codempresa { get; set; }
    }

    // ================================================================
    // RhAuxiliaresTipoListaDto — item del combo por tipo.
    // Sirve a: sp_rh_auxiliares_get_lista_por_tipo — devuelve par codigo+nombre+cuenta.
    // ================================================================
    public class RhAuxiliaresTipoListaDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Cuenta { get; set; }
    }

    // ================================================================
    // RhAuxiliaresDescuentoListaDto — item con multa para tipo DESCUENTO.
    // Sirve a: sp_rh_auxiliares_get_lista_descuentos_por_tipo.
    // ================================================================
    public class RhAuxiliaresDescuentoListaDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Multa is an int rather than a bool, so it can carry more than a yes-or-no value.
        /// </summary>
        public int Multa { get; set; }
        public string Cuenta { get; set; }
    }

    // ================================================================
    // RhAuxiliaresCboDto — combo básico codigo+nombre.
    // Sirve a: sp_rh_auxiliares_get_lista_cbo_por_tipo.
    // ================================================================
    public class RhAuxiliaresCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    // ================================================================
    // RhAuxiliaresModificarSBUInputDto — entrada para sp_rh_auxiliares_update_sbu.
    // Sirve a: nomina.sp_rh_auxiliares_update_sbu.
    // ================================================================
    public class RhAuxiliaresModificarSBUInputDto
    {
        /// <summary>
        /// sueldo is a double with no range check, so zero or negative values are not rejected
        /// here.
        /// </summary>
        public double sueldo { get; set; }
        public int codempresa { get; set; }
    }
}
