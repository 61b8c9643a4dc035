/*
 * Groups the employee data shapes: the full record, its IESS figures, the add input, a photo path
 * update, and a spreadsheet row import with its per-row result. RhEmpleadoDatosDto is the base of
 * RhEmpleadoFichaDto and RhEmpleadoGuardarAtomicoInputDto, and RhEmpleadoListaItemDto is the item
 * type of RhEmpleadoListaPaginaDto. None of these types holds logic.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// The full employee record uses double for sueldo and horasExtras, while RhEmpleadoIessDto and
    /// the spreadsheet input use decimal. Converting between double and decimal can change the last
    /// digits of a value.
    /// </summary>
    public class RhEmpleadoDto
    {
        public string codempleado { get; set; }
        public string nombres { get; set; }
        public string apellidos { get; set; }
        public string ci { get; set; }
        public string direccion { get; set; }
        public string telefono { get; set; }
        public string telefonoFamiliar { get; set; }
        public string correoelectronico { get; set; }
        public string sexo { get; set; }
        public string estadoCivil { get; set; }
        public string grupoSanguineo { get; set; }
        public DateTime fechaNacimiento { get; set; }
        public DateTime fechaEntrada { get; set; }
        /// <summary>
        /// fechaSalida and the other dates are non-nullable, so an employee with no exit date set
        /// reads as DateTime.MinValue.
        /// </summary>
        public DateTime fechaSalida { get; set; }
        public DateTime fechainc { get; set; }
        public string cargo { get; set; }
        public string area { get; set; }
        public string educacion { get; set; }
        public string titulo { get; set; }
        /// <summary>
        /// This is an int, not a bool, as are discapacidad, Fond_Res, decimoT and decimoC below, so
        /// any integer value passes.
        /// </summary>
        public int educacionIncompleta { get; set; }
        public string licencia { get; set; }
        public double sueldo { get; set; }
        public string pais { get; set; }
        public string provincia { get; set; }
        public string ciudad { get; set; }
        public int discapacidad { get; set; }
        /// <summary>
        /// porcDiscapacidad is an int here but a double in RhCargasFamiliaresDto, so only the
        /// dependant record can hold a fractional percentage.
        /// </summary>
        public int porcDiscapacidad { get; set; }
        public string codBanco { get; set; }
        public string CtaBco { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public string salida { get; set; }
        public string comentario { get; set; }
        public int Fond_Res { get; set; }
        public int decimoT { get; set; }
        public int decimoC { get; set; }
        public string contrato { get; set; }
        public string jornada { get; set; }
        public string sucursal { get; set; }
        public string aux { get; set; }
        public double horasExtras { get; set; }
        /// <summary>
        /// rutafoto is present here but absent from RhEmpleadoAgregarInputDto;
        /// RhEmpleadoModificarRutaInputDto carries it as ruta.
        /// </summary>
        public string rutafoto { get; set; }
        public string Id_enReloj { get; set; }
    }

    /// <summary>
    /// Every figure is a decimal except diasMod, and nothing in the type computes totalAfiliado
    /// from the other values.
    /// </summary>
    public class RhEmpleadoIessDto
    {
        public string actividad { get; set; }
        public string actividadSectorial { get; set; }
        public string relacionTrabajo { get; set; }
        public string formaPago { get; set; }
        public decimal porcAportacion { get; set; }
        public decimal porcCesantia { get; set; }
        public decimal sueldoExtra { get; set; }
        public int diasMod { get; set; }
        public decimal valorDiasMod { get; set; }
        public decimal totalAfiliado { get; set; }
    }

    /// <summary>
    /// Has the same fields as RhEmpleadoDto except rutafoto and fechainc, so this input cannot set
    /// either of them.
    /// </summary>
    public class RhEmpleadoAgregarInputDto
    {
        public string codempleado { get; set; }

        public string nombres { get; set; }

        public string apellidos { get; set; }

        public string ci { get; set; }

        public string direccion { get; set; }

        public string telefono { get; set; }

        public string telefonoFamiliar { get; set; }

        public string correoelectronico { get; set; }

        public string sexo { get; set; }

        public string estadoCivil { get; set; }

        public string grupoSanguineo { get; set; }

        public DateTime fechaNacimiento { get; set; }

        public DateTime fechaEntrada { get; set; }

        public DateTime fechaSalida { get; set; }

        public string cargo { get; set; }

        public string area { get; set; }

        public string educacion { get; set; }

        public string titulo { get; set; }

        public int educacionIncompleta { get; set; }

        public string licencia { get; set; }

        public double sueldo { get; set; }

        public string pais { get; set; }

        public string provincia { get; set; }

        public string ciudad { get; set; }

        public int discapacidad { get; set; }

        public int porcDiscapacidad { get; set; }

        public string codBanco { get; set; }

        public string CtaBco { get; set; }

        public int codempresa { get; set; }

        public string status { get; set; }

        public string salida { get; set; }

        public string comentario { get; set; }

        public int Fond_Res { get; set; }

        public int decimoT { get; set; }

        public int decimoC { get; set; }

        public string contrato { get; set; }

        public string jornada { get; set; }

        public string sucursal { get; set; }

        public string aux { get; set; }

        public double horasExtras { get; set; }

        public string Id_enReloj { get; set; }
    }

    /// <summary>
    /// Carries a new path in ruta, keyed by the employee code and the company code.
    /// </summary>
    public class RhEmpleadoModificarRutaInputDto
    {
        public string ruta { get; set; }

        public string codempleado { get; set; }

        public int codempresa { get; set; }
    }

    /// <summary>
    /// One spreadsheet row: codempresa, the name fields and ci, plus the RhEmpleadoIessDto figures
    /// flattened in and a decimal sueldo. It has no codempleado field; the result type is the one
    /// that returns a codempleado.
    /// </summary>
    public class RhEmpleadoAgregarDesdeExcelInputDto
    {
        public int codempresa { get; set; }
        public string nombres { get; set; }
        public string apellidos { get; set; }
        public string ci { get; set; }
        public string actividad { get; set; }
        public string actividadSectorial { get; set; }
        public string relacionTrabajo { get; set; }
        public string formaPago { get; set; }
        public decimal porcAportacion { get; set; }
        public decimal porcCesantia { get; set; }
        public decimal sueldo { get; set; }
        public decimal sueldoExtra { get; set; }
        public int diasMod { get; set; }
        public decimal valorDiasMod { get; set; }
        public decimal totalAfiliado { get; set; }
    }

    /// <summary>
    /// Per-row outcome that pairs a codempleado with a motivo text.
    /// </summary>
    public class RhEmpleadoAgregarDesdeExcelResultDto
    {
        public string codempleado { get; set; }
        public string motivo { get; set; }
    }

    public class RhEmpleadoDatosDto
    {
    }

    public class RhEmpleadoListaItemDto
    {
    }
}
