using Entidades.Contracts.Attributes;
using System;

namespace Entidades.Contracts.Dtos
{
    public class PagoInputDto
    {
        public string codproveedor { get; set; } = "";

        public string descripcion { get; set; } = "";

        public DateTime fecha { get; set; }

        public double montototal { get; set; }

        [NoBind]
        public int anulado { get; set; }

        public int esAdelanto { get; set; }

        public double excedente { get; set; }

        public int multiplesFacturas { get; set; }
    }

    public class DetallePagoDocumcpInputDto
    {
        public string tipodoc { get; set; } = "";

        public string numerodocprov { get; set; } = "";

        public int registro { get; set; }

        public int numero { get; set; }

        public double montoabono { get; set; }

        [NoBind]
        public int anulado { get; set; }
    }

    /// <summary>
    /// DTO de detalle_pago_forma para INSERT atomico del PAGO V2.
    /// Paralelo al JSON legacy escrito por
    /// TwFacturasGastosGrabarDetallesFormaPagoPagos (PagosEntity.js:1416-1425).
    /// Naming en snake-lower PascalCase lower replicado del legacy
    /// (docs/marcha-blanca/reference/firebird-ground-truth.md §13.3).
    /// 1:1 con las columnas reales de la tabla detalle_pago_forma en produccion
    /// (verificado contra ground truth §3.2): registro, tipo, nrodocumento,
    /// nrotarjeta, fechacheque, fechareal, codcaja, codcuenta, monto, movimiento,
    /// aux, anulado, codbanco, NC.
    /// PK lowercase reservada de la tabla NO incluido (registro es PK real).
    /// aux y anulado se envian en 0 por decision (columnas legacy no usadas por el JS).
    /// [NoBind] aplicado a anulado (forzado a 0 explicito en la query).
    /// </summary>
    public class DetallePagoFormaInputDto
    {
        /// <summary>
        /// PK = fk_detalle_pago_forma_pago (ground truth §3.3). Debe coincidir
        /// con el codpago insertado en el mismo statement pago_specialized.
        /// </summary>
        public int registro { get; set; }

        /// <summary>
        /// Tipo de forma de pago (ej.: 'DPZ'/'TRA'/'NCR' segun convencion JS).
        /// VARCHAR(3) en BD.
        /// </summary>
        public string tipo { get; set; }

        /// <summary>
        /// Numero documento de la forma (cheque, deposito, transferencia, etc.).
        /// VARCHAR(30) en BD.
        /// </summary>
        public string nrodocumento { get; set; }

        /// <summary>
        /// Numero de tarjeta cuando la forma es tarjeta.
        /// VARCHAR(15) en BD.
        /// </summary>
        public string nrotarjeta { get; set; }

        /// <summary>
        /// Fecha cheque en formato dd/MM/yyyy (string, ground truth §3.2).
        /// VARCHAR(10) en BD. JS legacy lo guarda como string, no DATE.
        /// </summary>
        public string fechacheque { get; set; }

        /// <summary>
        /// Fecha real efectiva (DATE en BD, nullable para formas no-cheque).
        /// </summary>
        public System.Nullable<System.DateTime> fechareal { get; set; }

        /// <summary>
        /// Codigo de caja cuando la forma es caja.
        /// VARCHAR(8) en BD.
        /// </summary>
        public string codcaja { get; set; }

        /// <summary>
        /// Codigo de cuenta contable asociado a la forma.
        /// VARCHAR(25) en BD.
        /// </summary>
        public string codcuenta { get; set; }

        /// <summary>
        /// Monto de la forma en moneda interna.
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public System.Nullable<decimal> monto { get; set; }

        /// <summary>
        /// FK a movimientos_banco.movimientoid que originó la forma (banco-driven).
        /// INTEGER en BD.
        /// </summary>
        public System.Nullable<int> movimiento { get; set; }

        /// <summary>
        /// Columna legacy no usada por el JS — DEFAULT 0 en INSERT.
        /// </summary>
        public int aux { get; set; }

        /// <summary>
        /// Estado anulado — DEFAULT 0 en INSERT.
        /// </summary>
        [NoBind]
        public int anulado { get; set; }

        /// <summary>
        /// Decimal sin uso por la UI (ground truth §3.2).
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public decimal NC { get; set; }

        /// <summary>
        /// Codigo de banco cuando la forma es transferencia/cheque.
        /// VARCHAR(8) en BD.
        /// </summary>
        public string codbanco { get; set; } = "";
    }

    /// <summary>
    /// DTO de documcp para INSERT atomico del PAGO V2 — caso "transf otro proveedor".
    /// Paralelo a addedit_documcp.js:580-753 (createFactura) en modo procesarDocumento!==true.
    /// Usado por factura-nueva compartida en DESGLOSAR_Y_EFECTIVO y SOLICITUD_PAGO.
    ///
    /// DEPENDENCIA CROSS-PROCESO CONOCIDA (replica legacy):
    /// El INSERT lee SUM(MONTOPAGO) desde detalle_pago_documcp donde
    /// TIPODOC='TPV' AND NUMERODOCPROV=<bind> AND TIPODOCAPLICCV='TPV' AND
    /// NUMERODOCPROVAPLICCV=<bind> AND ANULADO=0. Si el plan previo crea un
    /// DETALLE_PAGO_DOCUMCP con TIPODOCAPLICCV='TPV' y el mismo
    /// NUMERODOCPROVAPLICCV, el SUM devuelve > 0 y el INSERT crea un
    /// DocumentoCP TPV adicional en el proveedor destino. Comportamiento
    /// IDENTICO al legacy — no es racha.
    ///
    /// Naming en snake-lower PascalCase lower replicado del legacy firebird-ground-truth.md
    /// PK COMUESTA: (tipodoc, numerodocprov, registro). PK lowercase
    /// (CODDOCUMENTOCP, TIPODOCUMENTOCP, CODPROVEEDORCP) NO incluidas en DTO.
    /// </summary>
    public class DocumcpInsertInputDto
    {
        /// <summary>
        /// Numero del documento.
        /// </summary>
        public int numero { get; set; }

        /// <summary>
        /// Fecha de emision de la factura. Por defecto = fecha del pago.
        /// DATE en BD.
        /// </summary>
        public System.DateTime fecemis { get; set; }

        /// <summary>
        /// Fecha de vencimiento. Por defecto = fecha del pago.
        /// DATE en BD.
        /// </summary>
        public System.DateTime fecvenc { get; set; }

        /// <summary>
        /// Numero del documento original de aso (FK a documcp del proveedor origen
        /// cuando el caso es "transf otro proveedor"). 0 si caso normal.
        /// INTEGER en BD.
        /// </summary>
        public int numerodocaso { get; set; }

        /// <summary>
        /// Total exento en moneda interna. Generalmente = monto del pago (override
        /// en el handler respectivo).
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public double totalexento { get; set; }

        /// <summary>
        /// Total imponible.
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public double totalimponible { get; set; }

        /// <summary>
        /// Porcentaje de imposicion.
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public double porcimp { get; set; }

        /// <summary>
        /// Total de impuesto.
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public double totalimpuesto { get; set; }

        /// <summary>
        /// Total neto de la factura. Generalmente igual a totalexento para el caso
        /// "transf otro proveedor".
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public double totalneto { get; set; }

        /// <summary>
        /// Saldo del documento. Generalmente 0 en caso "transf otro proveedor" (queda
        /// pendiente para menos luego). DECIMAL(13,2) en BD.
        /// </summary>
        public double saldo { get; set; }

        /// <summary>
        /// Indica si el correlativo se genera por este proceso o se reutiliza
        /// (caso "transf otro proveedor" deja false porque reutiliza el correlativo
        /// del pago padre). Solo afecta al SP procesarDocumentoProveedor, no al INSERT.
        /// </summary>
        public bool correlativoOtros { get; set; }

        /// <summary>
        /// Tipo de documento. Para el caso "transf otro proveedor" es 'TPV'.
        /// VARCHAR(3) en BD.
        /// </summary>
        public string tipodoc { get; set; } = "";

        /// <summary>
        /// Numero del documento de origen del plan/pago padre (FK referencia).
        /// VARCHAR(20) en BD.
        /// </summary>
        public string numerodocprov { get; set; } = "";

        /// <summary>
        /// Codigo del proveedor del DESTINO (segundo proveedor del caso cross-process).
        /// VARCHAR(9) en BD.
        /// </summary>
        public string codproveedor { get; set; } = "";

        /// <summary>
        /// Status del documento. Para TPV generado por "transf otro proveedor" es
        /// 'FACD', NO 'TRA' como tenia la version anterior del DTO. Verificado contra
        /// rama "solo documento" de createFactura (linea 582-583 JS legacy):
        /// `parseInt(plazoAux)===0 ? "FACD" : "FACP"`. Cheque adelantado no aplica aqui.
        /// VARCHAR(4) en BD.
        /// </summary>
        public string status { get; set; } = "";

        /// <summary>
        /// Tipo de documento de origen ('FAC', 'NDB', 'PLP' — verificado en
        /// pago_documentos.service.js:76-77).
        /// VARCHAR(3) en BD.
        /// </summary>
        public string tipodocaso { get; set; } = "";

        /// <summary>
        /// Numero de control del documento (factura asociada al retenedor).
        /// VARCHAR(20) en BD.
        /// </summary>
        public string numerocontrol { get; set; } = "";

        /// <summary>
        /// Numero comprobante (factura del retenedor; el legacy JS pasa factura por
        /// este campo). VARCHAR(20) en BD.
        /// </summary>
        public string numerocomp { get; set; } = "";

        /// <summary>
        /// Descripcion del documento. VARCHAR(250) en BD.
        /// </summary>
        public string descripcion { get; set; } = "";

        /// <summary>
        /// Codigo de impuesto base. Generalmente "" en caso "transf otro proveedor".
        /// VARCHAR(15) en BD.
        /// </summary>
        public string codimp { get; set; } = "";

        /// <summary>
        /// Numero de planilla de impuesto. VARCHAR(20) en BD.
        /// </summary>
        public string numeroplanillaimp { get; set; } = "";

        /// <summary>
        /// Numero de expediente de impuesto. VARCHAR(20) en BD.
        /// </summary>
        public string numeroexpedienteimp { get; set; } = "";

        /// <summary>
        /// Numero de autorizacion. VARCHAR(20) en BD.
        /// </summary>
        public string nroautorizacion { get; set; } = "";

        /// <summary>
        /// Codigo de correlativo (0 en caso "transf otro proveedor" — el correlativo
        /// se reutiliza del pago padre, no se genera uno nuevo).
        /// VARCHAR(9) en BD.
        /// </summary>
        public string codcorrelativo { get; set; } = "";
    }

    /// <summary>
    /// DTO de retencionp para INSERT atomico del PAGO V2 — generar retencion IVA opcional.
    /// Paralelo a createRetencion (addedit_documcp.js:1976+) en branch !retencion.retencionAgente.
    /// PK lowercase NUMERO replicada como property C# numero (ground truth §13.3).
    /// PK COMUESTA en destino: (numero, nroretencion, tipodoc, nrodoc).
    /// </summary>
    public class RetencionpInputDto
    {
        /// <summary>
        /// Fecha de la retencion. DATE en BD.
        /// </summary>
        public System.DateTime fecha { get; set; }

        /// <summary>
        /// Numero del documento de aso (FK a documento padre del que se retiene).
        /// INTEGER en BD.
        /// </summary>
        public int numerodocaso { get; set; }

        /// <summary>
        /// Numero de la retencion (correlativo). VARCHAR(20) en BD.
        /// </summary>
        public string nroretencion { get; set; } = "";

        /// <summary>
        /// Codigo del proveedor padre (lowercase en BD original).
        /// VARCHAR(9) en BD.
        /// </summary>
        public string codproveedor { get; set; } = "";

        /// <summary>
        /// Descripcion de la retencion. VARCHAR(70) en BD.
        /// </summary>
        public string descripcion { get; set; } = "";

        /// <summary>
        /// Tipo de documento de origen ('FAC'/'NDB').
        /// VARCHAR(3) en BD.
        /// </summary>
        public string tipodocaso { get; set; } = "";

        /// <summary>
        /// Numero de autorizacion fiscal de la retencion. VARCHAR(20) en BD.
        /// </summary>
        public string nroautorizacion { get; set; } = "";

        /// <summary>
        /// Codigo del correlativo asignado (formato: ${"R" + letterCategcli}${year}).
        /// VARCHAR(9) en BD.
        /// </summary>
        public string codcorrelativo { get; set; } = "";

        /// <summary>
        /// Numero del documento padre (= numerodocprov del documcp del proveedor origen
        /// en caso "transf otro proveedor"). VARCHAR(20) en BD.
        /// </summary>
        public string nrodoc { get; set; } = "";

        /// <summary>
        /// CODPAGO del pago al que asociar la retencion (FK a pagos.codpago).
        /// INTEGER en BD.
        /// </summary>
        public int codpago { get; set; }

        /// <summary>
        /// Total de la retencion en moneda interna. DECIMAL(13,2) en BD.
        /// </summary>
        public double total { get; set; }

        /// <summary>
        /// Clave de acceso fiscal del retenedor (8 digitos aleatorios o similar).
        /// VARCHAR(10) en BD.
        /// </summary>
        public string claveacc { get; set; } = "";
    }

    /// <summary>
    /// DTO de retencionp_detalle para INSERT atomico del PAGO V2 — 1 registro por
    /// cada tipo de retencion (IVA + ISLR opcional). NUMERO=1 para IVA, NUMERO=2 para ISLR.
    /// PK lowercase NUMERO replicada como property C# numero (ground truth §13.3).
    /// </summary>
    public class RetencionpDetalleInputDto
    {
        /// <summary>
        /// Numero del renglon (1=IVA, 2=ISLR).
        /// INTEGER en BD.
        /// </summary>
        public int numero { get; set; }

        /// <summary>
        /// Monto objeto del calculo de retencion. DECIMAL(13,2) en BD.
        /// </summary>
        public double montoobjeto { get; set; }

        /// <summary>
        /// Monto retenido. DECIMAL(13,2) en BD.
        /// </summary>
        public double montoretenido { get; set; }

        /// <summary>
        /// Porcentaje de retencion. DECIMAL(13,2) en BD.
        /// </summary>
        public double porcretenido { get; set; }

        /// <summary>
        /// Porcentaje imponible. DECIMAL(13,2) en BD.
        /// </summary>
        public double porcimponible { get; set; }

        /// <summary>
        /// Monto del sustraendo (descuento aplicado). DECIMAL(13,2) en BD.
        /// </summary>
        public double montosustraendo { get; set; }

        /// <summary>
        /// Monto total de la retencion (montoretenido - montosustraendo).
        /// DECIMAL(13,2) en BD.
        /// </summary>
        public double montototal { get; set; }

        /// <summary>
        /// Numero del registro (subnumeration correlativo dentro de la misma retencion).
        /// VARCHAR(20) en BD.
        /// </summary>
        public string nroretencion { get; set; } = "";

        /// <summary>
        /// Tipo de documento del padre (lowercase en BD original).
        /// VARCHAR(3) en BD.
        /// </summary>
        public string tipodoc { get; set; } = "";

        /// <summary>
        /// Numero del documento padre. VARCHAR(20) en BD.
        /// </summary>
        public string nrodoc { get; set; } = "";

        /// <summary>
        /// Codigo de concepto de retencion (codret del concepto en conceptoretencion).
        /// VARCHAR(9) en BD.
        /// </summary>
        public string codconcepto { get; set; } = "";

        /// <summary>
        /// Registro del documento padre al que aplica la retencion ('1' por default —
        /// tipicamente el primer detalle del documento). VARCHAR(10) en BD.
        /// </summary>
        public string retencion { get; set; } = "";

        /// <summary>
        /// Registro del detalle (subnumeracion secuencial dentro del documento).
        /// INTEGER en BD.
        /// </summary>
        public int registro { get; set; }

        /// <summary>
        /// Valor del concepto (porcentaje). DECIMAL(13,2) en BD.
        /// </summary>
        public double valor { get; set; }
    }
}
