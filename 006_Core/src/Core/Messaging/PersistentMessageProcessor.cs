using Core.Common;
using Core.Model;
using Core.Model.Json6;
using Core.Model.Json6.Holder;
using Core.Model.Json6.Local;
using Core.Services;
using Core.Messaging.App;
using Core.Design;

using Gartevia;

namespace Core.Messaging
{
}
