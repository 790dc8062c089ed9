using Core.Model;
using Core.Messaging;
using System.Collections.Concurrent;
using SQLite;

namespace Core.Messaging
{
}
