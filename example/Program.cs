using System;
using System.Threading;
using RemoteLibrary;

namespace Example
{
    /// <summary>
    /// What a client program does before it starts its work: clears away the windows, processes
    /// and services that its App.config lists, and reports its own CPU usage.
    /// </summary>
    class Program
    {
        static void Main()
        {
            LogFile.Log("example started");
            Console.WriteLine("Logged to " + LogFile.DirPath + "\\Log");

            ManageWindows.CloseWindows();
            ManageProcesses.KillProcesses();
            ManageServices.StopServices();
            ManageServices.StartServices();

            var cpu = new CpuUsage();
            Console.WriteLine("CPU usage: " + cpu.GetUsage());
            Thread.Sleep(500);
            Console.WriteLine("CPU usage: " + cpu.GetUsage());
        }
    }
}
