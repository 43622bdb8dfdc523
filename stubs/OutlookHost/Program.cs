// The host example's start: stands in for Outlook loading the add-in (see Host.cs).
using System;
using System.Threading;
using System.Windows.Forms;

namespace OutlookHost
{
    /// <summary>
    /// OutlookHost MAILBOX: starts the add-in in the Outlook stand-in, then reads commands from
    /// standard input, one a line, and carries each out on the UI thread.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: OutlookHost MAILBOX");
                return 2;
            }
            Host host = new Host(args[0]);
            Console.WriteLine("Outlook stand-in started with the add-in; type a command (help lists them).");

            Control ui = new Control();
            ui.CreateControl();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string command = line;
                    if (command.StartsWith("wait "))
                    {
                        // A person waits: the windows go on handling their events meanwhile.
                        Thread.Sleep(int.Parse(command.Substring(5)));
                        continue;
                    }
                    // A command that opens a dialog goes on while the next commands act in it.
                    IAsyncResult done = ui.BeginInvoke(new Action(() => Console.WriteLine(Run(host, command))));
                    done.AsyncWaitHandle.WaitOne(2000);
                    if (command.Trim() == "quit")
                        return;
                }
                ui.BeginInvoke(new Action(() => Run(host, "quit")));
            });
            reader.IsBackground = true;
            reader.Start();
            Application.Run();
            return 0;
        }

        private static string Run(Host host, string command)
        {
            try
            {
                return host.Execute(command);
            }
            catch (Exception e)
            {
                return "failed: " + e.Message;
            }
        }
    }
}
