using Core.Model;

using Gartevia;

namespace Core.Messaging
{
}
