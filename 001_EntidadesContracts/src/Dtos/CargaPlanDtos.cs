namespace Entidades.Contracts.Dtos
{
    public class CargaPlanUpsertConceptoRetencionCuentaInputDto
    {
        public string codconcepto { get; set; }
        public string c1 { get; set; }
        public string c2 { get; set; }
        public string c3 { get; set; }
        public string c4 { get; set; }
        public int codempresa { get; set; }
    }

    public class CargaPlanUpsertTipoArticuloCuentaInputDto
    {
        public string codigo { get; set; }
        public string tipoarticulo { get; set; }
        public string ingreso { get; set; }
        public string inventario { get; set; }
        public string costo { get; set; }
        public int codempresa { get; set; }
    }

    public class CargaPlanEnsureCuentasGeneralesInputDto
    {
        public string clientes { get; set; }
        public string proveedores { get; set; }
        public string tarjetas { get; set; }
        public string cheques { get; set; }
        public string caja { get; set; }
        public string retir { get; set; }
        public string retiva { get; set; }
        public string proveedorExt { get; set; }
        public string importacionTrans { get; set; }
        public string clientes9 { get; set; }
        public int codempresa { get; set; }
    }
}
