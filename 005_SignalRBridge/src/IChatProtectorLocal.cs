using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace SignalRBridge
{
    /// <summary>Protector local de datos ya cifrados en la sesion.</summary>
    public interface IChatProtectorLocal
    {
        byte[] Proteger(byte[] claro);
        byte[] Desproteger(byte[] protegido);
    }
}
