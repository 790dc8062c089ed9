/*
 * Builds reflection lookup tables from a request container type and a response container type,
 * then uses the request tables to wrap one call argument in the nested container shape. A
 * container's public fields whose type name ends in "Protocol" name the protocol types. Each
 * public field of a protocol is one operation, keyed by that field's type. The constructor fills
 * every table before EncodeCall can run, and encoding only reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gartevia;

namespace Core.Messaging
{
  public class WsRpcEncoder<RequestContainer, ResponseContainer> 
    where RequestContainer : LDRequestContainerBase, new() 
    where ResponseContainer : LDResponseContainerBase, new() {

    /// <summary>
    /// Maps a protocol type to the container field that holds it; EncodeCall reaches it through the
    /// operation field's DeclaringType.
    /// </summary>
    internal readonly Dictionary<Type, FieldInfo> RequestProtocolMappings = new Dictionary<Type,FieldInfo>();
    /// <summary>
    /// Flat map from operation type to operation field across all request protocols; Add throws
    /// ArgumentException if two protocols share an operation type, so each request type may appear
    /// once.
    /// </summary>
    internal readonly Dictionary<Type, FieldInfo> AllRequestMappings = new Dictionary<Type,FieldInfo>();
    internal readonly Dictionary<Type, FieldInfo> ResponseProtocolMappings = new Dictionary<Type,FieldInfo>();

    internal readonly Dictionary<Type, Dictionary<Type, FieldInfo>> RequestMappings = new Dictionary<Type, Dictionary<Type, FieldInfo>>();
    internal readonly Dictionary<Type, Dictionary<Type, FieldInfo>> ResponseMappings = new Dictionary<Type, Dictionary<Type, FieldInfo>>();
    
    public WsRpcEncoder() {
      // Iterate through the fields of the request container
      var allProtocols = typeof(RequestContainer).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType.Name.EndsWith("Protocol"));

      foreach (var p in allProtocols) {
        this.RequestProtocolMappings.Add(p.FieldType, p);

        foreach (var mp in p.FieldType.GetFields(BindingFlags.Public | BindingFlags.Instance))
          this.AllRequestMappings.Add(mp.FieldType, mp);

        this.RequestMappings[p.FieldType] = new Dictionary<Type, FieldInfo>();
        foreach (var op in p.FieldType.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
          this.RequestMappings[p.FieldType].Add(op.FieldType, op);
        }
      }

      // Response tables mirror the request ones but have no flat map across protocols.
      foreach (var p in typeof(ResponseContainer).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType.Name.EndsWith("Protocol"))) {
        this.ResponseProtocolMappings.Add(p.FieldType, p);

        this.ResponseMappings[p.FieldType] = new Dictionary<Type, FieldInfo>();
        foreach (var op in p.FieldType.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
          this.ResponseMappings[p.FieldType].Add(op.FieldType, op);
        }
      }
    }

    public RequestContainer EncodeCall(object arg) {
      var container = new RequestContainer();

      // Find the protocol we need
      var protocolField           = this.AllRequestMappings[arg.GetType()];
      var protocolContainerField  = this.RequestProtocolMappings[protocolField.DeclaringType];

      // The protocol type needs a parameterless constructor; only the one field for this argument
      // is set, and the container's other protocol fields keep their defaults.
      var protocolContainer = Activator.CreateInstance(protocolField.DeclaringType);
      protocolField.SetValue(protocolContainer, arg);
      protocolContainerField.SetValue(container, protocolContainer);

      return container;
    }
  }
}
