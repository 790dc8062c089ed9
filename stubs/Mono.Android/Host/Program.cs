// Stands in for the Android host: the runner that starts the app the way the system would.
// Usage: Host [data folder]   (else APP_DATA_ROOT, else <temp>/app-data); input on stdin, one
// command a line (see Input.cs).
namespace Android.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0)
                Android.App.AndroidHost.DataRoot = args[0];
            Runner.Run(System.Console.Out, System.Console.In);
            return 0;
        }
    }
}
