/*
 * Push contract: asynchronously produces a key registration request, or unregisters.
 */
using Core.Messaging;
using Gartevia;

namespace App.Droid
{
    public interface IPushInterface
    {
        System.Threading.Tasks.Task<LDRegisterPushNotificationKeyRequest> Register();
        void Unregister();
    }
}
