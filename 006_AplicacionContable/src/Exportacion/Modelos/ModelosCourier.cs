using System.Collections.Generic;
using Newtonsoft.Json;

namespace AplicacionContable.Exportacion.Modelos
{
    // Respuestas de la API del sistema de carga (ApiService / AutenticacionLogin): solo los
    // campos que lee el código; el resto del JSON se ignora.

    public class RespuestaLogin
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    public class MasterxAgente
    {
        public List<int> Masters { get; set; }
    }

    public class GuiaHouseDto
    {
        public string UrlDescarga { get; set; }
    }

    public class Agencia { }

    public class GuiaMasterAwb { }

    public class AwbFullByAgent { }

    public class GuiaMasterHousesInfo { }

    public class Houses { }

    public class Houses2 { }

    public class Pais { }
}

// Espacios de nombres que los usings de ApiService y GalbeZaClient nombran sin tipos propios.
namespace AplicacionContable.Exportacion.Modelos.Body { }
namespace AplicacionContable.Exportacion.modelos { }
namespace AplicacionContable.Exportacion.Servicios.contable { }
namespace AplicacionContable.Modelos { }
