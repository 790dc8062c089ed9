/*
 * An SSL socket factory that wraps a default TLS context. It forces every socket it creates to use
 * a fixed, ordered subset of protocols and cipher suites, filtered against what the device
 * supports. Both lists are computed once in the constructor and shared by every CreateSocket
 * overload. Each overload takes a socket from the inner context factory and then narrows its
 * enabled protocols and suites.
 */
using System;
using Javax.Net.Ssl;
using Java.Net;
using Java.IO;
using Java.Interop;
using Java.Lang;
using Java.Util;
using System.Collections.Generic;
using Javax.Net;
using Java.Security;

namespace App.Droid
{
	public class RestrictedSSLFactory : SSLSocketFactory
	{
		/// <summary>
		/// m_ctx supplies the real sockets. m_ciphers and m_protocols are fixed after construction
		/// and returned as they are by the getters.
		/// </summary>
		private SSLContext m_ctx;
		private string[] m_ciphers, m_protocols;

		public RestrictedSSLFactory()
		{
			initSSLSocketFactoryEx();
		}

		/// <summary>
		/// Default and supported suites are the same filtered list, so callers see only what the
		/// sockets will actually enable.
		/// </summary>
		public override string[] GetDefaultCipherSuites()
		{
			return this.m_ciphers;
		}

		public override string[] GetSupportedCipherSuites()
		{
			return this.m_ciphers;
		}

		/// <summary>
		/// These protocol getters are not overrides; they expose the same filtered list that
		/// CreateSocket applies.
		/// </summary>
		public string[] GetDefaultProtocols()
		{
			return this.m_protocols;
		}

		public string[] GetSupportedProtocols()
		{
			return this.m_protocols;
		}

		public override Socket CreateSocket(Socket s, string host, int port, bool autoClose)
		{
			SSLSocketFactory factory = m_ctx.SocketFactory;
			// Layers TLS over an existing socket s; autoClose decides whether closing the TLS
			// socket also closes s.
			SSLSocket ss = (SSLSocket)factory.CreateSocket(s, host, port, autoClose);

			// Protocols and suites are narrowed after creation because the inner factory returns
			// sockets with its own defaults enabled.
			ss.SetEnabledProtocols(this.m_protocols);
			ss.SetEnabledCipherSuites(this.m_ciphers);

			return ss;
		}

		public override Socket CreateSocket(InetAddress address, int port, InetAddress localAddress, int localPort)
		{
			SSLSocketFactory factory = m_ctx.SocketFactory;
			SSLSocket ss = (SSLSocket)factory.CreateSocket(address, port, localAddress, localPort);

			ss.SetEnabledProtocols(this.m_protocols);
			ss.SetEnabledCipherSuites(this.m_ciphers);

			return ss;
		}

		public override Socket CreateSocket(string host, int port, InetAddress localHost, int localPort)
		{
			SSLSocketFactory factory = m_ctx.SocketFactory;
			SSLSocket ss = (SSLSocket)factory.CreateSocket(host, port, localHost, localPort);

			ss.SetEnabledProtocols(this.m_protocols);
			ss.SetEnabledCipherSuites(this.m_ciphers);

			return ss;
		}

		public override Socket CreateSocket(InetAddress host, int port)
		{
			SSLSocketFactory factory = m_ctx.SocketFactory;
			SSLSocket ss = (SSLSocket)factory.CreateSocket(host, port);

			ss.SetEnabledProtocols(this.m_protocols);
			ss.SetEnabledCipherSuites(this.m_ciphers);

			return ss;
		}

		public override Socket CreateSocket(string host, int port)
		{
			SSLSocketFactory factory = m_ctx.SocketFactory;
			SSLSocket ss = (SSLSocket)factory.CreateSocket(host, port);

			ss.SetEnabledProtocols(this.m_protocols);
			ss.SetEnabledCipherSuites(this.m_ciphers);

			return ss;
		}

		private void initSSLSocketFactoryEx()
		{
			this.m_ctx = SSLContext.GetInstance("TLS");
			// Null key managers, trust managers and random source make the context use the
			// platform defaults.
			this.m_ctx.Init(null, null, null);

			// Must come after the context setup, because both list builders query m_ctx.
			this.m_protocols = GetProtocolList();
			this.m_ciphers = GetCipherList();
		}

		/// <summary>
		/// Same setup as the overload above, but with a context supplied by the caller instead of a
		/// fresh default TLS one.
		/// </summary>
		private void initSSLSocketFactoryEx(SSLContext ctx)
		{
			this.m_ctx = ctx;
			this.m_protocols = GetProtocolList();
			this.m_ciphers = GetCipherList();
		}

		protected string[] GetProtocolList() 
		{
			string[] preferredProtocols = { "TLSv1", "TLSv1.1", "TLSv1.2", "TLSv1.3" };
			string[] availableProtocols = null;
			SSLSocket ss = null;

			try {
				SSLSocketFactory factory = (SSLSocketFactory)m_ctx.SocketFactory;
				// An unconnected socket is created only to read which protocols the platform
				// supports, and finally always closes it.
				ss = (SSLSocket)factory.CreateSocket();
				availableProtocols = ss.GetSupportedProtocols();
			}
			catch(System.Exception) {
				// If probing fails, only TLSv1 is offered.
				return new [] { "TLSv1" };
			}
			finally {
				if (ss != null)
					ss.Close();
			}

			List<string> protocols = new List<string>();
			// The result keeps the preferred order. A device supporting TLSv1, TLSv1.1 and TLSv1.2
			// but not TLSv1.3 yields exactly those three, in that order.
			for (int i = 0; i < preferredProtocols.Length; i++)
				if (System.Linq.Enumerable.Any(availableProtocols, x => x == preferredProtocols[i]))
					protocols.Add(preferredProtocols[i]);

			return protocols.ToArray();
		}

		protected string[] GetCipherList() 
		{
			string[] preferredCiphers = {
				"TLS_DHE_RSA_WITH_AES_128_CBC_SHA",
				"TLS_DHE_DSS_WITH_AES_128_CBC_SHA",
				"TLS_DHE_RSA_WITH_AES_256_CBC_SHA",
                "TLS_DHE_DSS_WITH_AES_256_CBC_SHA",
                "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA",
                "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA",
                "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA",
                "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA",
                
                "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256",
                "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256",
                "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384",
                "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384",


                "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA",
                "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA",


                "TLS_RSA_WITH_AES_128_CBC_SHA",
                "TLS_RSA_WITH_AES_256_CBC_SHA",
			};
			string[] availableCiphers = null;

			try {
				SSLSocketFactory factory = (SSLSocketFactory)m_ctx.SocketFactory;
				// Supported suites are read from the factory directly, so no socket is needed
				// here.
				availableCiphers = factory.GetSupportedCipherSuites();
			}
			catch(System.Exception) {
				// In case of an exception return something that does not include ECDH because some platforms use a
				// fake SSL implementation that doesn't support creating acceptable ECDH keys.
				return new [] {
					"TLS_DHE_DSS_WITH_AES_128_CBC_SHA",
					"TLS_DHE_DSS_WITH_AES_256_CBC_SHA",
					"TLS_DHE_RSA_WITH_AES_128_CBC_SHA",
			        "TLS_DHE_RSA_WITH_AES_256_CBC_SHA",
			        "TLS_RSA_WITH_AES_256_CBC_SHA256",
			        "TLS_RSA_WITH_AES_256_CBC_SHA",
			        "TLS_RSA_WITH_AES_128_CBC_SHA256",
			        "TLS_RSA_WITH_AES_128_CBC_SHA",
			        "TLS_EMPTY_RENEGOTIATION_INFO_SCSV",
                };
			}

			List<string> ciphers = new List<string>();
			// Filtering keeps the preferred order and drops suites the device lacks. For example,
			// a device without the DHE_DSS suites keeps only the RSA and ECDHE entries.
			for (int i = 0; i < preferredCiphers.Length; i++)
				if (System.Linq.Enumerable.Any(availableCiphers, x => x == preferredCiphers[i]))
					ciphers.Add(preferredCiphers[i]);

			// Appended whether or not the device lists it. The fallback list above returns early
			// and already ends with this value.
			ciphers.Add("TLS_EMPTY_RENEGOTIATION_INFO_SCSV");

			return ciphers.ToArray();
		}
	}
}
