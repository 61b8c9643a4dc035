/*
 * Asynchronous contract for hub calls that fetch encryption config, publish a device key, list
 * targets for and publish room keys, fetch or request one's room keys, and register or unregister
 * a device.
 */
using System.Threading.Tasks;

namespace SignalRBridge
{
    public interface IChatE2eeHub
    {
        Task<ChatE2eeConfig> GetE2eeConfigAsync();
        Task<ChatDeviceKeyPublishResult> PublishDeviceKeyAsync(ChatDeviceKeyPublishRequest request);
        Task<ChatRoomKeyTargets> ListRoomKeyTargetsAsync(string convId);
        Task<ChatRoomKeysPublishResult> PublishRoomKeysAsync(ChatRoomKeysPublishRequest request);
        Task<ChatMyRoomKeys> GetMyRoomKeysAsync(ChatMyRoomKeysRequest request);
        Task<ChatRoomKeyRequestResult> RequestRoomKeyAsync(ChatRoomKeyRequest request);
        Task RegisterDeviceAsync(string deviceId);
        Task UnregisterDeviceAsync(string deviceId);
    }
}
