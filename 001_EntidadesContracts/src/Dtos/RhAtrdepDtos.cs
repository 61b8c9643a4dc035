/*
 * Holds one employee's yearly dependent-income attributes as a flat record of identification,
 * disability, income, deduction, remuneration, contribution and status fields, plus a small type
 * for the generated XML result. All amounts are double and all flags are plain bool, so unset
 * numbers read 0 and unset strings read null. The record does no arithmetic, so totals such as
 * basImp, totRemunContr or totCredTribDonContr are carried as given rather than derived from their
 * parts.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    // ================================================================
    // RhAtrdepDto — atributos del dependiente para anexo RDEP / GALVEFEN.
    // Sirve a: nomina.sp_rh_atrdep_get_by_empleado.
    // ================================================================
    public class RhAtrdepDto
    {
        // Identificación.
        public int codempresa { get; set; }
        /// <summary>
        /// codempleado is a string, while codempresa and anio are ints; together they locate the
        /// record.
        /// </summary>
        public string codempleado { get; set; }
        public int anio { get; set; }
        public string rucEmpresa { get; set; }
        public string nombreEmpresa { get; set; }

        // Id del trabajador (cédula / pasaporte).
        public string tipoIdRet { get; set; }
        /// <summary>
        /// Both identifier fields are free strings with no format check here.
        /// </summary>
        public string idRet { get; set; }
        public string apellidoTrab { get; set; }
        public string nombreTrab { get; set; }
        public string residenciaTrab { get; set; }
        public string paisResidencia { get; set; }
        public string aplicaConvenio { get; set; }
        public string estab { get; set; }

        // Discapacidad.
        public string tipoTrabajDiscap { get; set; }
        /// <summary>
        /// Stored as a double with no range enforced, so values outside 0 to 100 are not rejected
        /// here.
        /// </summary>
        public double porcentajeDiscap { get; set; }
        public string tipoIdDiscap { get; set; }
        public string idDiscap { get; set; }

        // Ingresos / Retenciones (deltas para Formulario 107 / 102).
        public double suelSal { get; set; }
        public double sobSuelComRemu { get; set; }
        public double partUtil { get; set; }
        public double intGrabGen { get; set; }
        public double impRentEmpl { get; set; }
        public double decimTer { get; set; }
        public double decimCuar { get; set; }
        public double fondoReserva { get; set; }
        public double salarioDigno { get; set; }
        public double otrosIngRenGrav { get; set; }
        public double ingGravConEsteEmpl { get; set; }
        /// <summary>
        /// sisSalNet is the only string in the income block; every field around it is a double.
        /// </summary>
        public string sisSalNet { get; set; }
        public double apoPerIess { get; set; }
        public double apoPerIessConOtrosEmpls { get; set; }

        // Deducciones del dependiente.
        public double deducVivienda { get; set; }
        public double deducSalud { get; set; }
        public double deducEduca { get; set; }
        public double deducAlimen { get; set; }
        public double deducVestim { get; set; }
        public double deducTurismo { get; set; }
        public double exoDiscap { get; set; }
        public double exoTerEd { get; set; }
        public double basImp { get; set; }
        public double impRentCaus { get; set; }
        public double valRetAsuOtrosEmpls { get; set; }
        public double valImpAsuEsteEmpl { get; set; }
        public double valRet { get; set; }

        // Remuneraciones (bloque 581).
        public double remunContrEstEmpl { get; set; }
        public double remunContrOtrEmpl { get; set; }
        public double exonRemunContr { get; set; }
        public double totRemunContr { get; set; }
        /// <summary>
        /// The month counts in this block are int while the amounts are double, so the counts
        /// cannot hold fractions.
        /// </summary>
        public int numMesTrabContrEstEmpl { get; set; }
        public int numMesTrabContrOtrEmpl { get; set; }
        public int totNumMesTrabContr { get; set; }
        public double remunMenPromContr { get; set; }
        public int numMesContrGenEstEmpl { get; set; }
        public int numMesContrGenOtrEmpl { get; set; }
        public int totNumMesContrGen { get; set; }
        public double totContrGen { get; set; }
        public double credTribDonContrOtrEmpl { get; set; }
        public double credTribDonContrEstEmpl { get; set; }
        public double credTribDonContrNOEstEmpl { get; set; }
        public double totCredTribDonContr { get; set; }

        // Contribución pagada.
        public double contrPag { get; set; }
        public double contrAsuOtrEmpl { get; set; }
        public double contrRetOtrEmpl { get; set; }
        public double contrAsuEstEmpl { get; set; }
        public double contrRetEstEmpl { get; set; }

        // Estado de generación / envío.
        public bool generadoDesdeRol { get; set; }
        public bool editadoManual { get; set; }
        public bool enviadoSri { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset generation date reads DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime fechaGeneracion { get; set; }
        public string observacion { get; set; }

        // Auditoría.
        public string usr_agr { get; set; }
        public string usr_cor { get; set; }
        /// <summary>
        /// fec_agr and fec_cor are non-nullable as well, while usr_agr and usr_cor read null when
        /// unset.
        /// </summary>
        public DateTime fec_agr { get; set; }
        public DateTime fec_cor { get; set; }
    }

    // ================================================================
    // SP: nomina.sp_rh_atrdep_get_xml_por_empleado
    // Resultado de generación XML del GALVEFEN individual.
    // ================================================================
    public class RhAtrdepXmlResultDto
    {
        /// <summary>
        /// No initializers: Count reads 0 and Xml and MensajeValidacion read null until filled.
        /// </summary>
        public int Count { get; set; }
        public string Xml { get; set; }
        public string MensajeValidacion { get; set; }
    }
}
