using Core.Model;
using Core.Messaging;
using Core.Services;
using Core.Design;
using System.Collections.Concurrent;
using SQLite;

namespace Core.Messaging
{
}
