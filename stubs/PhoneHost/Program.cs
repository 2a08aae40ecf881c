// The phone stand-in: runs the app on the Xamarin.Forms platform stand-in with a text touch screen on
// standard input and output. Unless LOYALTY_BASE_URL is set, it first starts the loyalty service stand-in
// on 127.0.0.1 (port from the command line, 5080 by default) and points the app at it.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (Environment.GetEnvironmentVariable("LOYALTY_BASE_URL") == null)
                UseLocalService(args.Length > 0 ? args[0] : "5080");
            var phone = Phone.Start();
            Console.WriteLine("commands: show, tap TEXT, type NAME TEXT, back, scan TEXT, wait SECONDS, quit");
            Console.Write(phone.Launch());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                Console.Write(phone.Do(line));
            }
        }

        public static void UseLocalService(string port)
        {
            LoyaltyService.LoyaltyServer.Start(port);
            var url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("LOYALTY_BASE_URL", url);
            Environment.SetEnvironmentVariable("LOYALTY_IMAGE_URL", url);
            Environment.SetEnvironmentVariable("LOYALTY_PROBE_URL", url + "/");
        }
    }
}
