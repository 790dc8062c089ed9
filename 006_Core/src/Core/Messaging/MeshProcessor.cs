using Core.Common;
using Core.Design;
using Core.Model;
using Core.Model.Json6;
using Core.Model.Json6.Local;
using Core.Services;
using Core.Messaging.App;

using SQLite;
using Gartevia;

namespace Core.Messaging
{
}
