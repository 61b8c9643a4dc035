/*
 * Defines caja data objects: search inputs and rows, full and save shapes, an opening input/result
 * pair, a configure input that nests an arqueo, an account-link input and a generic column/row
 * table. Amounts such as saldo, cupoChica and umbralAutorizaChica are decimal, so they stay exact
 * in base 10. Flags such as inactiva, transitoria and cajachica are ints rather than bools.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CajaAbrirDesdeFacturaAtomicoInputDto
    {
    }

    public class CajaAbrirDesdeFacturaAtomicoResultDto
    {
    }

    /// <summary>
    /// Pairs the caja and company keys with a bool and an int, CajaAbiertaVista and CodarqueoVisto,
    /// plus a reference date and the user. Unset, the bool is false and the int is 0.
    /// </summary>
    public class CajaAbrirPronosticoAtomicoInputDto
    {
        public bool CajaAbiertaVista { get; set; }
        public int CodarqueoVisto { get; set; }
        public string Codcaja { get; set; }
        public int Codempresa { get; set; }
        public DateTime FechaReferencia { get; set; }
        public string Usuario { get; set; }
    }

    /// <summary>
    /// Success defaults to false and Codarqueo to 0, so an unfilled result reads as a failure with
    /// no arqueo number.
    /// </summary>
    public class CajaAbrirPronosticoAtomicoResultDto
    {
        public int Codarqueo { get; set; }
        public bool Success { get; set; }
    }

    public class CajaAperturaPronosticoVistaPreviaDto
    {
    }

    public class CajaBuscarDto
    {
        public string codcaja { get; set; }
        public string descripcioncaja { get; set; }
        public string nombre { get; set; }
        public decimal saldo { get; set; }
    }

    public class CajaBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    public class CajaCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Mixes PascalCase keys with camelCase fields prefixed caja, and nests an
    /// ArqueoAgregarInputDto in Arqueo.
    /// </summary>
    public class CajaConfigurarAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public ArqueoAgregarInputDto Arqueo { get; set; }
        public string cajaUsuario { get; set; }
        public string cajaStatus { get; set; }
        public string cajaCodcaja { get; set; }
        public string cajaVendedor { get; set; }
    }

    public class CajaConfigurarAtomicoResultDto
    {
    }

    public class CajaCuentaInputDto
    {
        public string codcaja { get; set; }
        public string cuenta { get; set; }
        public int codempresa { get; set; }
    }

    public class CajaCuentasParaNuevaInputDto
    {
    }

    public class CajaCuentaSugeridaDto
    {
    }

    /// <summary>
    /// inactiva, transitoria and cajachica are ints, not bools, so the type accepts any integer for
    /// them.
    /// </summary>
    public class CajaDto
    {
        public string codcaja { get; set; }
        public string nombre { get; set; }
        public decimal saldo { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public string usuario { get; set; }
        public string vendedor { get; set; }
        public int codarqueo { get; set; }
        public int inactiva { get; set; }
        public int transitoria { get; set; }
        public int cajachica { get; set; }
        public decimal cupoChica { get; set; }
        public decimal umbralAutorizaChica { get; set; }
        public string sucursal { get; set; }
    }

    public class CajaElegirParaCobroAtomicoInputDto
    {
    }

    public class CajaElegirParaCobroAtomicoResultDto
    {
    }

    public class CajaEstadoParaCobroDto
    {
    }

    public class CajaEstadoParaCobroInputDto
    {
    }

    /// <summary>
    /// esNuevo and crearCuentaContable are bools that default to false. cuentaContablePadre and
    /// cuentaContableDescripcion sit beside crearCuentaContable and are null until set.
    /// </summary>
    public class CajaGuardarAtomicoInputDto
    {
        public bool esNuevo { get; set; }
        public string codcaja { get; set; }
        public string nombre { get; set; }
        public decimal saldo { get; set; }
        public string codcuenta { get; set; }
        public int codempresa { get; set; }
        public int cajachica { get; set; }
        public decimal cupoChica { get; set; }
        public decimal umbralAutorizaChica { get; set; }
        public string sucursal { get; set; }
        public bool crearCuentaContable { get; set; }
        public string cuentaContablePadre { get; set; }
        public string cuentaContableDescripcion { get; set; }
    }

    public class CajaGuardarAtomicoResultDto
    {
    }

    public class CajaMovDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public decimal Saldo { get; set; }
    }

    public class CajaRecaudacionParaCobroDto
    {
    }

    public class CajaSolicitudDto
    {
    }

    public class CajaSolicitudInputDto
    {
    }

    /// <summary>
    /// Has the same shape as Articulo2TablaDto: both lists start empty, cells are boxed objects,
    /// and a row's length isn't tied to Columnas.Count.
    /// </summary>
    public class CajaTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }
}
