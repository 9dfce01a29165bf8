// Stand-in for the ordering server (the real one can't be had here).
namespace OrderingServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: dotnet Server.dll DATAFILE [URL]");
                return 2;
            }
            ServerApp.Create(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:5080").Run();
            return 0;
        }
    }
}
