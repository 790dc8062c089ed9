// Stands in for the chat service the client talks to (its identity provider and its cluster),
// which can't be had here: one program on this machine that does the real work of each request
// the client sends, keeping its data in the folder it is given. It writes the client's service
// configuration (pk.json's shape, pointing at its own listeners) into that folder and prints its
// path: set APP_SERVICE_CONFIG to it for each client. Sign-in PINs and e-mail confirmation links
// are printed here, in place of the SMS or e-mail that would carry them.
// Usage: ChatServer <data folder>
using System;
using System.Threading;

namespace ChatServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: ChatServer <data folder>");
                return 2;
            }
            using (var service = new ChatService(args[0]))
            {
                service.Start();
                Console.WriteLine("Chat service on " + service.Configuration.IdpEndpoints[0] + " (sign-in) and " + service.Configuration.ClusterEndpoints[ChatService.ClusterName][0] + " (cluster)");
                Console.WriteLine("APP_SERVICE_CONFIG=" + service.ConfigurationPath);
                Console.WriteLine("HTTP_PROXY=http://127.0.0.1:" + service.MapPort + " HTTPS_PROXY=http://127.0.0.1:" + service.ProxyPort
                    + " NO_PROXY=127.0.0.1,localhost SSL_CERT_FILE=" + service.AuthorityPath + " (the map and search services)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
