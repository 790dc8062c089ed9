/*
 * Loads a cluster description from a JSON stream into read-only fields: endpoints and public keys
 * per cluster name, the IDP endpoints, key and required strength, a session template and handshake
 * bytes.
 */
using Core.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Gartevia
{
    /// <summary>
    /// Describes the cluster of a device, containing server information, discovery information
    /// and public keys.
    /// </summary>
    public class ClusterIdentities
    {

        public readonly Dictionary<String, List<Uri>> ClusterEndpoints;
        public readonly Dictionary<String, Byte[]> ClusterPublicKeys;
        public readonly List<Uri> IdpEndpoints;
        public readonly Byte[] IdpPublicKey;
        public readonly GarteviaStrength IdpAuthnRequirement;
        public readonly SessionTemplate SessionTemplate;
        public readonly Byte[] Handshake;

        public ClusterIdentities(Stream s)
        {
            // Disposing the StreamReader also closes s, so the caller's stream cannot be read
            // after construction.
            using(var sr = new StreamReader(s))
            {
                // The whole stream is read as JSON into LDPublicKeys; DefaultCluster,
                // ReadOnlyEndpoints and ReadOnlyKey are parsed but not kept.
                var publicKeys = (LDPublicKeys)JsonConvert.DeserializeObject(sr.ReadToEnd(), typeof(LDPublicKeys));
                ClusterEndpoints = publicKeys.ClusterEndpoints;
                IdpEndpoints = publicKeys.IdpEndpoints;
                IdpPublicKey = publicKeys.IdpKey;
                ClusterPublicKeys = publicKeys.ClusterKeys;
                IdpAuthnRequirement = publicKeys.IdpAuthnRequirement;
                // A missing template becomes an empty array, so SessionTemplate is always
                // constructed.
                SessionTemplate = new SessionTemplate(publicKeys.SessionTemplate ?? new Byte[0]);
                Handshake = publicKeys.Handshake;
            }
        }

    }
}
