using System.ServiceProcess;
using System.Threading;

namespace POPsService
{
    static class Program
    {
        static void Main()
        {
#if DEBUG
            new POPsService().OnDebug();
            Thread.Sleep(Timeout.Infinite);
#else
            ServiceBase.Run(new POPsService());
#endif
        }
    }
}
