/*
 * Runs the process as a Windows service that hosts one Server instance.
 */
using System.ServiceProcess;

namespace BrineTia.Licensing
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new Server() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
