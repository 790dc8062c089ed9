using Core.Model;

using SQLite;
using Gartevia;

namespace Core.Messaging
{
}
