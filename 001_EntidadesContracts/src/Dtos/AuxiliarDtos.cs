/*
 * Defines the read and write shapes for auxiliar records. AuxiliarWriteDto has the same nine
 * fields as AuxiliarDto in a different order, so mapping is member by member. Here tipo1 and tipo2
 * are both strings and there are three double values, unlike ArticuloAuxiliarDto, whose tipo1 is
 * an int and which has only valor1 and valor2.
 */
namespace Entidades.Contracts.Dtos
{
    public class AuxiliarDto
    {
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string nombre { get; set; }
        public string tipo1 { get; set; }
        public string tipo2 { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public double valor3 { get; set; }
    }

    public class AuxiliarWriteDto
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public double valor3 { get; set; }
        public string tipo1 { get; set; }
        public string tipo2 { get; set; }
        public int codempresa { get; set; }
    }
}
