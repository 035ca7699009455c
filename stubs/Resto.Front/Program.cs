// Host example (stand-in for iikoFront itself): starts the plugin's EntryPoint on the in-memory host,
// prints what the plugin registered, disposes it and prints what is left.
using System;
using System.IO;
using Plugin;
using Resto.Front.Api.Host;

namespace Resto.Front
{
    public static class Program
    {
        /// <summary>Resto.Front.exe CONFIGS_FOLDER</summary>
        public static void Main(string[] args)
        {
            var host = new InMemoryHost(Directory.CreateDirectory(args[0]).FullName);
            host.Start();
            var plugin = new EntryPoint();
            Print("started", host);
            plugin.Dispose();
            Print("disposed", host);
        }

        private static void Print(string stage, InMemoryHost host)
        {
            Console.WriteLine($"{stage}: plugins menu [{string.Join(", ", host.PluginsMenuButtons.Keys)}]");
            Console.WriteLine($"{stage}: order edit screen [{string.Join(", ", host.OrderEditButtons.Keys)}]");
            Console.WriteLine($"{stage}: payment systems [{string.Join(", ", host.PaymentSystems.Keys)}]");
        }
    }
}
