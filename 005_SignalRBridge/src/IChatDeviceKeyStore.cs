/*
 * Contract for storing one device-key record per sender, plus a per-sender, per-device flag for
 * whether the custody notice was shown.
 */
namespace SignalRBridge
{
    /// <summary>Almacen de la clave de dispositivo por remitente.</summary>
    public interface IChatDeviceKeyStore
    {
        ChatDeviceKeyRecord Cargar(string remitenteId);
        bool Guardar(string remitenteId, ChatDeviceKeyRecord registro, bool soloSiNoExiste);
        bool AvisoCustodiaMostrado(string remitenteId, string deviceId);
        void MarcarAvisoCustodiaMostrado(string remitenteId, string deviceId);
    }
}
