/*
 * Maps invoice lines stored in the DetalleFactura table to an object, and runs reads and writes
 * for those lines as SQL text built by string concatenation and passed to DBAccess.DBDatos. A line
 * is keyed by registro, codfactura and codempresa. The keyed constructor loads one row into the
 * private fields, and Agregar, AgregarM, AgregarMConTransaccion, AgregarFM and Modificar write
 * those fields back, each with its own subset of columns. The Obtener methods return DataTables,
 * each with its own column set, either for the lines of one invoice or for lines tagged with a
 * plate in aux. The two batch methods bypass the fields and insert a list of DetalleFacturaLinea
 * values in one statement.
 */
namespace Entidades
{
    /// <summary>
    /// One instance holds a single invoice line. Its fields are the values later concatenated into
    /// INSERT and UPDATE text, so they must be filled before any Agregar or Modificar call.
    /// </summary>
    public class DetalleFactura
    {
        /// <summary>
        /// Backing fields for the public properties below. The keyed constructor fills only the
        /// columns its SELECT names; costo, descuento, totalsindesc, preciouni, ultimocosto and the
        /// fraccion, date, estado, usuario and codcliente2 fields keep their type defaults after
        /// loading.
        /// </summary>
        private string pcodarticulo;
        private double pcantidad;
        private double pprecio;
        private double ptotal;
        private int pregistro;
        private int pcodfactura;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodimp;
        private double pporcdescuento;
        private double pdescuento;
        private double ptotalsindesc;
        private int pcodempresa;
        private string ptipoorigen;
        private int pnroorigen;
        private int prenglonorigen;
        private double ppendiente;
        private double pcosto;
        private double pvalorsec;
        private double pcontenidosec;
        private string pcodmedidasec;
        private double pcantidadsec;
        private double ppreciosec;
        private double ptotalsec;
        private string pdescripciondetalle;
        private string pcodvendedordetalle;
        private double pporcrentabilidad;
        private double pprecioreal;
        private double ppreciouni;
        private string pcodlista;
        private double pice;
        private string paux;
        private string paux2;
        private string paux3;
        private double pultimocosto;
        private double pcantfraccion;
        private double pprecfraccion;
        private double pdescfraccion;
        /// <summary>
        /// DateTime fields default to DateTime.MinValue when never set, because the keyed
        /// constructor does not read these columns.
        /// </summary>
        private System.DateTime pfecemis2;
        private System.DateTime pfechainc2;
        private string pestado;
        private string pusuario;
        private string pcodcliente2;

        public double ultimocosto { get { return pultimocosto; } set { pultimocosto = value; } }
        public double cantfraccion { get { return pcantfraccion; } set { pcantfraccion = value; } }
        public double precfraccion { get { return pprecfraccion; } set { pprecfraccion = value; } }
        public double descfraccion { get { return pdescfraccion; } set { pdescfraccion = value; } }
        public System.DateTime fecemis2 { get { return pfecemis2; } set { pfecemis2 = value; } }
        public System.DateTime fechainc2 { get { return pfechainc2; } set { pfechainc2 = value; } }
        public string usuario { get { return pusuario; } set { pusuario = value; } }
        public string codcliente2 { get { return pcodcliente2; } set { pcodcliente2 = value; } }
        public string estado { get { return pestado; } set { pestado = value; } }

        public string codarticulo { get { return pcodarticulo; } set { pcodarticulo = value; } }
        public double cantidad { get { return pcantidad; } set { pcantidad = value; } }
        public double precio { get { return pprecio; } set { pprecio = value; } }
        public double total { get { return ptotal; } set { ptotal = value; } }
        public int registro { get { return pregistro; } set { pregistro = value; } }
        public int codfactura { get { return pcodfactura; } set { pcodfactura = value; } }
        public string codmedida { get { return pcodmedida; } set { pcodmedida = value; } }
        public string codalmacen { get { return pcodalmacen; } set { pcodalmacen = value; } }
        public string codimp { get { return pcodimp; } set { pcodimp = value; } }
        public double porcdescuento { get { return pporcdescuento; } set { pporcdescuento = value; } }
        public double descuento { get { return pdescuento; } set { pdescuento = value; } }
        public double totalsindesc { get { return ptotalsindesc; } set { ptotalsindesc = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string tipoorigen { get { return ptipoorigen; } set { ptipoorigen = value; } }
        public int nroorigen { get { return pnroorigen; } set { pnroorigen = value; } }
        public int renglonorigen { get { return prenglonorigen; } set { prenglonorigen = value; } }
        public double pendiente { get { return ppendiente; } set { ppendiente = value; } }
        public double costo { get { return pcosto; } set { pcosto = value; } }
        public double valorsec { get { return pvalorsec; } set { pvalorsec = value; } }
        public double contenidosec { get { return pcontenidosec; } set { pcontenidosec = value; } }
        public string codmedidasec { get { return pcodmedidasec; } set { pcodmedidasec = value; } }
        public double cantidadsec { get { return pcantidadsec; } set { pcantidadsec = value; } }
        public double preciosec { get { return ppreciosec; } set { ppreciosec = value; } }
        public double totalsec { get { return ptotalsec; } set { ptotalsec = value; } }
        public string descripciondetalle { get { return pdescripciondetalle; } set { pdescripciondetalle = value; } }
        public string codvendedordetalle { get { return pcodvendedordetalle; } set { pcodvendedordetalle = value; } }
        public double porcrentabilidad { get { return pporcrentabilidad; } set { pporcrentabilidad = value; } }
        public double precioreal { get { return pprecioreal; } set { pprecioreal = value; } }
        public double preciouni { get { return ppreciouni; } set { ppreciouni = value; } }
        public string codlista { get { return pcodlista; } set { pcodlista = value; } }
        public double ice { get { return pice; } set { pice = value; } }

        /// <summary>
        /// aux is compared with TransportistaPlaca.codplaca in the plate queries below, so for
        /// those lines it carries a plate code. aux2 and aux3 are only copied to and from the table
        /// here.
        /// </summary>
        public string aux { get { return paux; } set { paux = value; } }
        public string aux2 { get { return paux2; } set { paux2 = value; } }
        public string aux3 { get { return paux3; } set { paux3 = value; } }

        /// <summary>
        /// Leaves every string field null. Agregar, AgregarM, AgregarMConTransaccion and AgregarFM
        /// call Replace directly on codlista, and Agregar does the same on aux, so those must be
        /// assigned before inserting from an object built this way.
        /// </summary>
        public DetalleFactura()
        {

        }

        /// <summary>
        /// Loads the line identified by the three keys. If the query returns no row, every loaded
        /// field is reset to "" or 0, including the three keys, so callers can detect a miss by
        /// checking registro or codfactura for 0.
        /// </summary>
        public DetalleFactura(int registro, int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            System.Data.DataRow row;
            // Integer keys are rendered with ToString, so this lookup has no quoting concerns. The
            // column list decides which fields get loaded; a new field also needs its column added
            // here and a matching assignment below.
            row = d.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,codfactura,codempresa,codalmacen,codmedida,codimp,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,porcdescuento,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,ice,aux,aux2,aux3     FROM DetalleFactura where registro=" + registro.ToString() + "  and codfactura=" + codfactura.ToString() + " and codempresa=" + codempresa.ToString());
            if (row != null)
            {
                // Each numeric column is read through its string form and double.Parse or
                // int.Parse, which use the current culture. The database value's text must
                // therefore parse under that same culture, otherwise construction throws.
                this.pcodarticulo = row["codarticulo"].ToString();
                this.pcantidad = double.Parse(row["cantidad"].ToString());
                this.pprecio = double.Parse(row["precio"].ToString());
                this.ptotal = double.Parse(row["total"].ToString());
                this.pporcdescuento = double.Parse(row["porcdescuento"].ToString());
                // The keys are taken from the arguments rather than the row. They hold the same
                // values, since the WHERE clause filters on them.
                this.pregistro = registro;
                this.pcodempresa = codempresa;
                this.pcodfactura = codfactura;
                this.pcodmedida = row["codmedida"].ToString();
                this.pcodalmacen = row["codalmacen"].ToString();
                this.pcodimp = row["codimp"].ToString();
                this.ptipoorigen = row["tipoorigen"].ToString();
                this.pnroorigen = int.Parse(row["nroorigen"].ToString());
                this.prenglonorigen = int.Parse(row["renglonorigen"].ToString());
                this.ppendiente = double.Parse(row["pendiente"].ToString());
                this.pvalorsec = double.Parse(row["valorsec"].ToString()); ;
                this.pcontenidosec = double.Parse(row["contenidosec"].ToString()); ;
                this.pcodmedidasec = row["codmedidasec"].ToString();
                this.pcantidadsec = double.Parse(row["cantidadsec"].ToString()); ;
                this.ppreciosec = double.Parse(row["preciosec"].ToString()); ;
                this.ptotalsec = double.Parse(row["totalsec"].ToString()); ;
                this.pdescripciondetalle = row["descripciondetalle"].ToString();
                this.pcodvendedordetalle = row["codvendedordetalle"].ToString();
                this.pporcrentabilidad = double.Parse(row["porcrentabilidad"].ToString()); ;
                this.pcodlista = row["codlista"].ToString();
                this.pprecioreal = double.Parse(row["precioreal"].ToString()); ;
                this.pice = double.Parse(row["ice"].ToString()); ;
                this.paux = row["aux"].ToString();
                this.paux2 = row["aux2"].ToString();
                this.paux3 = row["aux3"].ToString();
            }
            else
            {
                // No matching line: the fields are zeroed explicitly, and strings become "" rather
                // than null, so a later Agregar on this object does not hit a null Replace.
                this.pcodarticulo = "";
                this.pcantidad = 0;
                this.pprecio = 0;
                this.ptotal = 0;
                this.pporcdescuento = 0;
                this.pregistro = 0;
                this.pcodempresa = 0;
                this.pcodfactura = 0;
                this.pcodmedida = "";
                this.pcodalmacen = "";
                this.pcodimp = "";
                this.ptipoorigen = "";
                this.pnroorigen = 0;
                this.prenglonorigen = 0;
                this.ppendiente = 0;
                this.pvalorsec = 0;
                this.pcontenidosec = 0;
                this.pcodmedidasec = "";
                this.pcantidadsec = 0;
                this.ppreciosec = 0;
                this.ptotalsec = 0;
                this.pdescripciondetalle = "";
                this.pcodvendedordetalle = "";
                this.pporcrentabilidad = 0;
                this.pcodlista = "";
                this.pprecioreal = 0;
                this.pice = 0;
                this.paux = "";
                this.paux2 = "";
                this.paux3 = "";
            }

        }

        /// <summary>
        /// Counts the lines of one invoice. COUNT(*) returns 0 when no line matches, so the row is
        /// always present and this returns 0 for an unknown invoice.
        /// </summary>
        public int CantReg(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            System.Data.DataRow row = d.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallefactura where codfactura=" + codfactura.ToString() + " and codempresa=" + codempresa.ToString());
            return int.Parse(row["cantreg"].ToString());
        }

        /// <summary>
        /// Lists an invoice's lines in registro order. nombrearticulo is the name of the first
        /// matching article of the same company, or NULL when the code has no article, as happens
        /// for '_' free-text lines.
        /// </summary>
        public System.Data.DataTable ObtenerTodosN(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice     FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Same shape as ObtenerTodosN, plus the secondary-unit columns, aux fields, precio2 and
        /// total2. Callers that bind columns by name depend on this exact list.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codarticulo,(select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa) as 'nombrearticulo',codalmacen,codimp,preciosec,totalsec,contenidosec, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice,cantidadsec,codmedidasec,aux,aux2,aux3,precio2,total2     FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Returns plate-tagged lines whose aux is one of the plates registered to the given
        /// codproveedor. It adds the emission date as dd/mm/yyyy (style 103), the client name, the
        /// numeroplanillaexp of the invoice and the plate name.
        /// </summary>
        public System.Data.DataTable ObtenerDetalleConPlacas_sinUso(string codproveedor, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("select registro, (select convert(varchar,(CONVERT(date,fecemis,103)),103) from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as fecha  ,(select nombre from cliente where codempresa=detallefactura.codempresa and codcliente=(select codcliente from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura)) as Cliente,  (select numeroplanillaexp from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as Factura, (select nombre from TransportistaPlaca where codempresa=detallefactura.codempresa and codplaca=aux) as Placa,aux2,totalsec ,descripciondetalle,codfactura from detallefactura" +
           " where codempresa=" + codempresa.ToString() + " and aux in (select codplaca from TransportistaPlaca where codempresa=detallefactura.codempresa and codproveedor='" + Esc(codproveedor) + "') and codfactura not in (select codfactura from TransporteRelacion where codempresa=" + codempresa.ToString() +
           " and detallefactura.registro=TransporteRelacion.registro)");
        }

        /// <summary>
        /// Returns every line of the company with a non-empty aux that is not yet in
        /// TransporteRelacion for its registro. Rows are ordered by invoice emission date, then by
        /// plate code. The fecha column is text, so the sort uses a separate date expression to
        /// avoid ordering by the dd/mm/yyyy string.
        /// </summary>
        public System.Data.DataTable ObtenerDetalleConPlacas(string codproveedor, int codempresa)
        {

            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("select registro, (select convert(varchar,(CONVERT(date,fecemis,103)),103) from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as fecha" +
                " ,(select nombre from cliente where codempresa=detallefactura.codempresa and codcliente=(select codcliente from factura where codempresa=detallefactura.codempresa and " +
                " codfactura=detallefactura.codfactura)) as Cliente,  (select numeroplanillaexp from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as Factura" +
                " ,(select nombre from TransportistaPlaca where codempresa=detallefactura.codempresa and codplaca=aux) as Placa,aux2,totalsec ,descripciondetalle,codfactura" +
                " FROM DetalleFactura where codempresa=" + codempresa.ToString() + " " +
                " and codfactura not in (select codfactura from TransporteRelacion where codempresa=" + codempresa.ToString() + " and detallefactura.registro=TransporteRelacion.registro) " +
                " and aux <>'' order by (select CONVERT(date,fecemis,103) from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura),aux");
        }
        /// <summary>
        /// Collects distinct free-text descriptions used on '_' lines. Blank or NULL descriptions
        /// and any whose trimmed length is 2 or fewer characters are excluded, so "ab" is dropped
        /// and "abc" is kept.
        /// </summary>
        public System.Data.DataTable ObtenerDescripciones(int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT DISTINCT descripciondetalle FROM detallefactura WHERE codarticulo = '_' and codempresa=" + codempresa.ToString() + " AND ISNULL(descripciondetalle,'') <> '' AND LEN(Ltrim(Rtrim(descripciondetalle))) > 2");
        }

        /// <summary>
        /// Same output and ordering as ObtenerDetalleConPlacas, narrowed by plate, by the line's
        /// own fecemis2 range and by estado.
        /// </summary>
        public System.Data.DataTable ObtenerDetalleConPlacas_unico(string codproveedor, string fecha1, string fecha2, int codempresa)
        {

            DBAccess.DBDatos d = new DBAccess.DBDatos();
            // @codplaca is declared varchar(4), so SQL Server cuts a longer value to its first
            // four characters before comparing. An empty value makes the (aux = @codplaca or
            // @codplaca = '') test true for every plate.
            return d.DatosTabla(" declare @codplaca varchar(4)='" + Esc(codproveedor) + "' select registro, (select convert(varchar,(CONVERT(date,fecemis,103)),103) from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as fecha" +
                " ,(select nombre from cliente where codempresa=detallefactura.codempresa and codcliente=(select codcliente from factura where codempresa=detallefactura.codempresa and " +
                " codfactura=detallefactura.codfactura)) as Cliente,  (select numeroplanillaexp from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura) as Factura" +
                " ,(select nombre from TransportistaPlaca where codempresa=detallefactura.codempresa and codplaca=aux) as Placa,aux2,totalsec ,descripciondetalle,codfactura" +
                " FROM DetalleFactura where codempresa = " + codempresa.ToString() + " " +
                " and codfactura not in (select codfactura from TransporteRelacion where codempresa=" + codempresa.ToString() + " and detallefactura.registro=TransporteRelacion.registro) " +
                " and (aux =@codplaca or @codplaca='') " +
                " and fecemis2 between '" + Esc(fecha1) + "' and '" + Esc(fecha2) + "' " +
                " and estado<>'ANU' order by (select CONVERT(date,fecemis,103) from factura where codempresa=detallefactura.codempresa and codfactura=detallefactura.codfactura),aux");
        }

        /// <summary>
        /// For '_' free-text lines the displayed name is descripciondetalle; for other lines it is
        /// the article name, as in ObtenerTodosN. The secondary-unit columns and aux are included
        /// as well.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNC(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codarticulo ,CASE WHEN codarticulo ='_' then descripciondetalle else (select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa) end as 'nombrearticulo',codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice,cantidadsec,codmedidasec,aux      FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Identical to ObtenerTodosNC except that pendiente is replaced by cantidad. Each line
        /// therefore reports its full quantity as pending: a line with cantidad 5 and pendiente 2
        /// shows 5.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNC_sinLimite(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codarticulo ,CASE WHEN codarticulo ='_' then descripciondetalle else (select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa) end as 'nombrearticulo',codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,cantidad as pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice,cantidadsec,codmedidasec,aux      FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// The widest per-invoice listing. It adds the secondary-unit values, porcrentabilidad,
        /// precioreal and preciouni next to the base columns.
        /// </summary>
        public System.Data.DataTable ObtenerTodosM(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,precioreal,preciouni,totalsindesc,ice,codlista,aux      FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Adds a seleccion column, always 0 typed decimal(18,4), so the resulting DataTable has a
        /// numeric column of that scale ready beside each line. The real pendiente and totalsindesc
        /// are returned.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscar(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente,totalsindesc     FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// For '_' lines codarticulo is replaced by codvendedordetalle and the name by
        /// descripciondetalle. pendiente is computed per line by the database function
        /// dbo.FPendienteDevolverFactura rather than read from the stored column.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscar2(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, case when codarticulo='_' then codvendedordetalle else codarticulo end as codarticulo ,CASE WHEN codarticulo ='_' then descripciondetalle else (select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa) end as 'nombrearticulo',codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,'pendiente'=(select dbo.FPendienteDevolverFactura(registro,codfactura,codempresa)),totalsindesc,ice     FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }
        /// <summary>
        /// Presents the secondary unit as the main one: codmedidasec and cantidadsec are aliased to
        /// codmedida and cantidad. The base-unit columns are not returned.
        /// </summary>
        public System.Data.DataTable ObtenerTodosSeleccion(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("select registro,codfactura,codarticulo,(select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa) as Nombre,codalmacen,codmedidasec as codmedida,cantidadsec as cantidad,codimp,preciosec,descuento,totalsec,codvendedordetalle,descripciondetalle,porcdescuento,codlista from detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Same as ObtenerTodosParaBuscar but without totalsindesc, and with pendiente fixed at 0
        /// for every line.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscar3(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,0 as pendiente      FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Variant of ObtenerTodosParaBuscar that returns the secondary unit, quantity and price
        /// (codmedidasec, cantidadsec, preciosec) in place of codmedida, cantidad and precio.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscarFactM(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            return d.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallefactura.codarticulo and p.codempresa=detallefactura.codempresa),codalmacen,codimp, porcdescuento,codmedidasec,cantidadsec,preciosec,total,pendiente,totalsindesc     FROM detallefactura where  codfactura= " + codfactura.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Unlike the other lookups, codfactura arrives as a string and is compared as a quoted
        /// literal. The result is true when at least one row matches the three keys.
        /// </summary>
        public bool ExisteReg(int registro, string codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            if (int.Parse(d.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallefactura where registro=" + registro.ToString() + " and codfactura='" + Esc(codfactura) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            { return true; } else { return false; }
        }

        /// <summary>
        /// Inserts the current fields with a reduced column set. Costs, secondary-unit values, ice,
        /// aux2, aux3 and the date columns are not written and fall to the table's defaults.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            // Each double goes through ToString() and then ","→"." so a comma-decimal culture
            // still yields SQL decimals: 1234.5 becomes "1234,5" and then "1234.5". Every text
            // value is wrapped in quotes with inner quotes doubled.
            string q = "insert into detallefactura(codarticulo,cantidad,precio,total,registro,codfactura,codempresa,codalmacen,"
                + "codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,descripciondetalle,"
                + "codvendedordetalle,porcrentabilidad,codlista,aux) values('" + Esc(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + ","
                + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodfactura.ToString() + ","
                + pcodempresa.ToString() + ",'" + Esc(pcodalmacen) + "','" + Esc(pcodmedida) + "','" + Esc(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ","
                + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Esc(ptipoorigen) + "'," + pnroorigen.ToString() + ","
                + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ",'" + Esc(pdescripciondetalle) + "','" + Esc(pcodvendedordetalle)
                + "'," + pporcrentabilidad.ToString().Replace(",", ".") + " ,'" + pcodlista.Replace("'", "''") + "','" + paux.Replace("'", "''") + "')";
            d.ActualizarTabla(q);
        }

        /// <summary>
        /// Writes the widest column set. fecemis2, estado, usuario and codcliente2 come from the
        /// arguments, not from the object's properties of the same names. fechainc2 is set by the
        /// database with getdate().
        /// </summary>
        public void AgregarM(System.DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            // fecemis2 is rendered as yyyyMMdd, for example 20240131, a compact form that SQL
            // Server reads as a date regardless of its language settings.
            string q = "insert into detallefactura(codarticulo,cantidad,precio,total,registro,codfactura,codempresa,codalmacen,"
                + "codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,"
                + "costo,valorsec ,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni,ice,aux,aux2,aux3,fecemis2,fechainc2,estado,usuario,codcliente2) values('"
                + Esc(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + ","
                + pregistro.ToString() + "," + pcodfactura.ToString() + "," + pcodempresa.ToString() + ",'" + Esc(pcodalmacen) + "','" + Esc(pcodmedida) + "','" + Esc(pcodimp) + "',"
                + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Esc(ptipoorigen) + "',"
                + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + ",'" + Esc(pcodmedidasec)
                + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + ppreciosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + ",'" + Esc(pdescripciondetalle) + "','"
                + Esc(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + pcodlista.Replace("'", "''") + "'," + pprecioreal.ToString().Replace(",", ".") + "," + ppreciouni.ToString().Replace(",", ".") + " ,"
                + pice.ToString().Replace(",", ".") + ",'" + Esc(paux) + "','" + Esc(paux2) + "','" + Esc(paux3) + "','" + fecemis2.ToString("yyyyMMdd") + "',getdate(),'" + Esc(estado) + "','" + Esc(usuario) + "','" + Esc(codcliente2) + "')";
            // Passes the statement to ActualizarTabla. AgregarMConTransaccion builds the same text
            // but sends it through ActualizarTablaTransaccion.
            d.ActualizarTabla(q);
        }
        /// <summary>
        /// Character-for-character the same INSERT as AgregarM; only the DBDatos method that
        /// executes it differs. Changes to the column list must be made in both places.
        /// </summary>
        public void AgregarMConTransaccion(System.DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string q = "insert into detallefactura(codarticulo,cantidad,precio,total,registro,codfactura,codempresa,codalmacen,"
                + "codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,"
                + "costo,valorsec ,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni,ice,aux,aux2,aux3,fecemis2,fechainc2,estado,usuario,codcliente2) values('"
                + Esc(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + ","
                + pregistro.ToString() + "," + pcodfactura.ToString() + "," + pcodempresa.ToString() + ",'" + Esc(pcodalmacen) + "','" + Esc(pcodmedida) + "','" + Esc(pcodimp) + "',"
                + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Esc(ptipoorigen) + "',"
                + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + ",'" + Esc(pcodmedidasec)
                + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + ppreciosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + ",'" + Esc(pdescripciondetalle) + "','"
                + Esc(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + pcodlista.Replace("'", "''") + "'," + pprecioreal.ToString().Replace(",", ".") + "," + ppreciouni.ToString().Replace(",", ".") + " ,"
                + pice.ToString().Replace(",", ".") + ",'" + Esc(paux) + "','" + Esc(paux2) + "','" + Esc(paux3) + "','" + fecemis2.ToString("yyyyMMdd") + "',getdate(),'" + Esc(estado) + "','" + Esc(usuario) + "','" + Esc(codcliente2) + "')";
            d.ActualizarTablaTransaccion(q);
        }

        /// <summary>
        /// Inserts the base columns plus the secondary-unit values, precioreal and preciouni. It
        /// leaves out costo, ice, aux fields and dates.
        /// </summary>
        public void AgregarFM()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string q = "insert into detallefactura(codarticulo,cantidad,precio,total,registro,codfactura,codempresa,codalmacen,codmedida,codimp,porcdescuento,"
                + "descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,"
                + "contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni) values('"
                + Esc(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + ","
                + pregistro.ToString() + "," + pcodfactura.ToString() + "," + pcodempresa.ToString() + ",'" + Esc(pcodalmacen) + "','" + Esc(pcodmedida) + "','" + Esc(pcodimp) + "',"
                + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + Esc(ptipoorigen) + "',"
                + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + ","
                + pcontenidosec.ToString().Replace(",", ".") + ",'" + Esc(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + ppreciosec.ToString().Replace(",", ".") + ","
                + ptotalsec.ToString().Replace(",", ".") + ",'" + Esc(pdescripciondetalle) + "','" + Esc(pcodvendedordetalle)
                + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + pcodlista.Replace("'", "''") + "'," + pprecioreal.ToString().Replace(",", ".") + "," + ppreciouni.ToString().Replace(",", ".") + ")";
            d.ActualizarTabla(q);
        }

        /// <summary>
        /// Rewrites one line found by its three keys. The SET clause also assigns the keys from the
        /// same fields used in the WHERE, so it cannot move a line to another key. Only the listed
        /// columns change; pendiente, the secondary-unit values, codlista and porcrentabilidad keep
        /// their stored values.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string q = "update detallefactura set codarticulo='" + Esc(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",precio=" + pprecio.ToString().Replace(",", ".")
                + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codfactura=" + pcodfactura.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Esc(pcodalmacen) + "',codmedida='" + Esc(pcodmedida)
                + "' ,codimp='" + Esc(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + ptotalsindesc.ToString().Replace(",", ".") + " ,tipoorigen='" + Esc(ptipoorigen) + "' ,nroorigen=" + pnroorigen.ToString()
                + ",renglonorigen='" + prenglonorigen.ToString() + "' ,descripciondetalle='" + Esc(pdescripciondetalle) + "',codvendedordetalle='" + Esc(pcodvendedordetalle) + "',ice=" + pice.ToString().Replace(",", ".")
                + "     where registro=" + pregistro.ToString() + " and codfactura=" + pcodfactura.ToString() + " and codempresa=" + pcodempresa.ToString();
            d.ActualizarTabla(q);
        }
        /// <summary>
        /// Deletes every line of the invoice for that company, not a single registro, so re-saving
        /// an invoice means deleting its lines and inserting them all again.
        /// </summary>
        public void Eliminar(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string q = "Delete detallefactura where codfactura=" + codfactura.ToString() + " and codempresa=" + codempresa.ToString();
            d.ActualizarTabla(q);
        }

        /// <summary>
        /// Same DELETE as Eliminar, executed through ActualizarTablaTransaccion so it runs in the
        /// same way as the other ...ConTransaccion writes.
        /// </summary>
        public void EliminarConTransaccion(int codfactura, int codempresa)
        {
            DBAccess.DBDatos d = new DBAccess.DBDatos();
            string q = "Delete detallefactura where codfactura=" + codfactura.ToString() + " and codempresa=" + codempresa.ToString();
            d.ActualizarTablaTransaccion(q);
        }

        // Escapa comillas simples para usar el texto dentro de un literal SQL.
        private static string Esc(string s)
        {
            return (s ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Builds one multi-row INSERT for all given lines and executes it once. Either the whole
        /// statement is run or nothing is, so a single bad value keeps every line in the list from
        /// being inserted.
        /// </summary>
        public void AgregarBatchTrasaction(System.Collections.Generic.List<DetalleFacturaLinea> lineas)
        {
            // Defensa de seguridad: escapar comillas simples.
            string Q(string s) { return (s ?? "").Replace("'", "''"); }
            // Devuelve el literal SQL entre comillas, o NULL si el texto está vacío.
            string QorNull(string s) { return string.IsNullOrEmpty(s) ? "NULL" : "'" + Q(s) + "'"; }

            // A null or empty list returns before any SQL is built, so no statement reaches the
            // database.
            if (lineas == null || lineas.Count == 0) return;

            // InvariantCulture makes every decimal use a dot regardless of the thread culture,
            // which replaces the ToString().Replace(",", ".") pattern used by the single-row
            // inserts.
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            string DTorNull(System.DateTime? dt) =>
                dt.HasValue ? "'" + dt.Value.ToString("yyyy-MM-ddTHH:mm:ss", inv) + "'" : "NULL";
            // The capacity is only an estimate of about 900 characters per row, so the builder
            // grows less often; exceeding it is harmless.
            var sb = new System.Text.StringBuilder(lineas.Count * 900);
            sb.Append("INSERT INTO dbo.DetalleFactura (");
            // The column order here must match the value order appended in the loop, position by
            // position: 46 columns, ending with centro, precio2 and total2. SQL Server accepts at
            // most 1000 row lists in one INSERT ... VALUES, so a call must stay within that count.
            sb.Append("codarticulo,cantidad,precio,registro,codfactura,codempresa,codalmacen,codmedida,"
                     + "total,porcdescuento,codimp,tipoorigen,nroorigen,renglonorigen,pendiente,"
                     + "ultimocosto,costo,contenidosec,codmedidasec,cantidadsec,cantfraccion,precfraccion,"
                     + "preciosec,totalsec,valorsec,descripciondetalle,codvendedordetalle,descuento,descfraccion,"
                     + "totalsindesc,porcrentabilidad,codlista,precioreal,preciouni,ice,aux,aux2,aux3,"
                     + "fecemis2,fechainc2,estado,usuario,codcliente2,centro,precio2,total2");
            sb.Append(") VALUES ");

            for (int i = 0; i < lineas.Count; i++)
            {
                var l = lineas[i];
                // A comma separates row lists; the first row has no leading comma, so the text
                // reads VALUES (...),(...).
                if (i > 0) sb.Append(",");
                sb.Append("(");
                sb.Append("'").Append(Q(l.CodArticulo)).Append("',");
                sb.Append(l.Cantidad.ToString(inv)).Append(",");
                sb.Append(l.Precio.ToString(inv)).Append(",");
                // Integer keys are appended as plain numbers without quotes.
                sb.Append(l.Registro).Append(",");
                sb.Append(l.CodFactura).Append(",");
                sb.Append(l.CodEmpresa).Append(",");
                // Almacen and medida are written as NULL when empty, while the other text columns
                // below become '' when null or empty.
                sb.Append(QorNull(l.CodAlmacen)).Append(",");
                sb.Append(QorNull(l.CodMedida)).Append(",");
                sb.Append(l.Total.ToString(inv)).Append(",");
                // A missing discount percentage is stored as NULL rather than 0.
                sb.Append(l.PorcDescuento.HasValue ? l.PorcDescuento.Value.ToString(inv) : "NULL").Append(",");
                sb.Append("'").Append(Q(l.CodImp)).Append("',");
                sb.Append("'").Append(Q(l.TipoOrigen)).Append("',");
                sb.Append(l.NroOrigen).Append(",");
                sb.Append(l.RenglonOrigen).Append(",");
                sb.Append(l.Pendiente.ToString(inv)).Append(",");
                sb.Append(l.UltimoCosto.ToString(inv)).Append(",");
                sb.Append(l.Costo.ToString(inv)).Append(",");
                sb.Append(l.ContenidoSec.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.CodMedidaSec)).Append("',");
                sb.Append(l.CantidadSec.ToString(inv)).Append(",");
                sb.Append(l.CantFraccion).Append(",");
                sb.Append(l.PrecFraccion.ToString(inv)).Append(",");
                sb.Append(l.PrecioSec.ToString(inv)).Append(",");
                sb.Append(l.TotalSec.ToString(inv)).Append(",");
                sb.Append(l.ValorSec.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.DescripcionDetalle)).Append("',");
                sb.Append("'").Append(Q(l.CodVendedorDetalle)).Append("',");
                sb.Append(l.Descuento.ToString(inv)).Append(",");
                sb.Append(l.DescFraccion.ToString(inv)).Append(",");
                sb.Append(l.TotalSinDesc.ToString(inv)).Append(",");
                sb.Append(l.PorcRentabilidad.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.CodLista)).Append("',");
                sb.Append(l.PrecioReal.ToString(inv)).Append(",");
                sb.Append(l.PrecioUni.ToString(inv)).Append(",");
                sb.Append(l.Ice.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.Aux)).Append("',");
                sb.Append("'").Append(Q(l.Aux2)).Append("',");
                sb.Append("'").Append(Q(l.Aux3)).Append("',");
                // Both dates are written in ISO 8601 form or NULL. For instance 31 Jan 2024 at
                // 14:05:00 becomes '2024-01-31T14:05:00', which SQL Server reads the same under
                // any language setting.
                sb.Append(DTorNull(l.FecEmis2)).Append(",");
                sb.Append(DTorNull(l.FechaInc2)).Append(",");
                sb.Append("'").Append(Q(l.Estado)).Append("',");
                sb.Append("'").Append(Q(l.Usuario)).Append("',");
                sb.Append("'").Append(Q(l.CodCliente2)).Append("',");
                sb.Append("'").Append(Q(l.Centro)).Append("'");
                // precio2 and total2 close the value list, matching the last two names in the
                // column list.
                sb.Append(",").Append(l.Precio2.ToString(inv)).Append(",").Append(l.Total2.ToString(inv));
                sb.Append(")");
            }

            // The whole batch is handed to ActualizarTablaTransaccion as one statement.
            new DBAccess.DBDatos().ActualizarTablaTransaccion(sb.ToString());
        }

        /// <summary>
        /// Builds and executes exactly the same statement as AgregarBatchTrasaction. Both copies
        /// must be kept identical when columns are added or reordered.
        /// </summary>
        public void AgregarBatchConTransaccion(System.Collections.Generic.List<DetalleFacturaLinea> lineas)
        {
            // Defensa de seguridad: escapar comillas simples.
            string Q(string s) { return (s ?? "").Replace("'", "''"); }
            // Devuelve el literal SQL entre comillas, o NULL si el texto está vacío.
            string QorNull(string s) { return string.IsNullOrEmpty(s) ? "NULL" : "'" + Q(s) + "'"; }

            // A null or empty list returns without touching the database.
            if (lineas == null || lineas.Count == 0) return;

            // Invariant formatting keeps the decimal separator a dot for every numeric value
            // appended below.
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            string DTorNull(System.DateTime? dt) =>
                dt.HasValue ? "'" + dt.Value.ToString("yyyy-MM-ddTHH:mm:ss", inv) + "'" : "NULL";
            var sb = new System.Text.StringBuilder(lineas.Count * 900);
            sb.Append("INSERT INTO dbo.DetalleFactura (");
            // The order must stay aligned with the values appended in the loop, 46 columns in all.
            // The 1000-row limit of a single VALUES list applies here too.
            sb.Append("codarticulo,cantidad,precio,registro,codfactura,codempresa,codalmacen,codmedida,"
                     + "total,porcdescuento,codimp,tipoorigen,nroorigen,renglonorigen,pendiente,"
                     + "ultimocosto,costo,contenidosec,codmedidasec,cantidadsec,cantfraccion,precfraccion,"
                     + "preciosec,totalsec,valorsec,descripciondetalle,codvendedordetalle,descuento,descfraccion,"
                     + "totalsindesc,porcrentabilidad,codlista,precioreal,preciouni,ice,aux,aux2,aux3,"
                     + "fecemis2,fechainc2,estado,usuario,codcliente2,centro,precio2,total2");
            sb.Append(") VALUES ");

            for (int i = 0; i < lineas.Count; i++)
            {
                var l = lineas[i];
                // The comma is placed before every row list except the first.
                if (i > 0) sb.Append(",");
                sb.Append("(");
                sb.Append("'").Append(Q(l.CodArticulo)).Append("',");
                sb.Append(l.Cantidad.ToString(inv)).Append(",");
                sb.Append(l.Precio.ToString(inv)).Append(",");
                sb.Append(l.Registro).Append(",");
                sb.Append(l.CodFactura).Append(",");
                sb.Append(l.CodEmpresa).Append(",");
                // Empty almacen and medida codes are stored as NULL; other text columns fall back
                // to ''.
                sb.Append(QorNull(l.CodAlmacen)).Append(",");
                sb.Append(QorNull(l.CodMedida)).Append(",");
                sb.Append(l.Total.ToString(inv)).Append(",");
                // A PorcDescuento without a value is written as NULL.
                sb.Append(l.PorcDescuento.HasValue ? l.PorcDescuento.Value.ToString(inv) : "NULL").Append(",");
                sb.Append("'").Append(Q(l.CodImp)).Append("',");
                sb.Append("'").Append(Q(l.TipoOrigen)).Append("',");
                sb.Append(l.NroOrigen).Append(",");
                sb.Append(l.RenglonOrigen).Append(",");
                sb.Append(l.Pendiente.ToString(inv)).Append(",");
                sb.Append(l.UltimoCosto.ToString(inv)).Append(",");
                sb.Append(l.Costo.ToString(inv)).Append(",");
                sb.Append(l.ContenidoSec.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.CodMedidaSec)).Append("',");
                sb.Append(l.CantidadSec.ToString(inv)).Append(",");
                sb.Append(l.CantFraccion).Append(",");
                sb.Append(l.PrecFraccion.ToString(inv)).Append(",");
                sb.Append(l.PrecioSec.ToString(inv)).Append(",");
                sb.Append(l.TotalSec.ToString(inv)).Append(",");
                sb.Append(l.ValorSec.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.DescripcionDetalle)).Append("',");
                sb.Append("'").Append(Q(l.CodVendedorDetalle)).Append("',");
                sb.Append(l.Descuento.ToString(inv)).Append(",");
                sb.Append(l.DescFraccion.ToString(inv)).Append(",");
                sb.Append(l.TotalSinDesc.ToString(inv)).Append(",");
                sb.Append(l.PorcRentabilidad.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.CodLista)).Append("',");
                sb.Append(l.PrecioReal.ToString(inv)).Append(",");
                sb.Append(l.PrecioUni.ToString(inv)).Append(",");
                sb.Append(l.Ice.ToString(inv)).Append(",");
                sb.Append("'").Append(Q(l.Aux)).Append("',");
                sb.Append("'").Append(Q(l.Aux2)).Append("',");
                sb.Append("'").Append(Q(l.Aux3)).Append("',");
                // Dates use the ISO 8601 pattern or NULL when absent, for example
                // '2024-01-31T14:05:00'.
                sb.Append(DTorNull(l.FecEmis2)).Append(",");
                sb.Append(DTorNull(l.FechaInc2)).Append(",");
                sb.Append("'").Append(Q(l.Estado)).Append("',");
                sb.Append("'").Append(Q(l.Usuario)).Append("',");
                sb.Append("'").Append(Q(l.CodCliente2)).Append("',");
                sb.Append("'").Append(Q(l.Centro)).Append("'");
                sb.Append(",").Append(l.Precio2.ToString(inv)).Append(",").Append(l.Total2.ToString(inv));
                sb.Append(")");
            }

            // Executes the full multi-row INSERT in one call through ActualizarTablaTransaccion.
            new DBAccess.DBDatos().ActualizarTablaTransaccion(sb.ToString());
        }

    }
}
