// Stand-in for the POPsAPI library, which can't be had: only the members POPsService calls.
// The communication center is a plain stand-in for the client of a hub server and touches no network.
using System;
using System.IO;
using System.Threading.Tasks;
using ZENMETOR.Util;

namespace POPsAPI
{
    public static class Initializer
    {
        public class ApiConfig
        {
            public int DpTimeout { get; set; }
        }

        public static Common.OrdCommon OrdCommon { get; private set; }
        public static Common.CommonucationCenter CommonucationCenter { get; private set; }
        public static Common.clsSETTLECommon SETTLECommon { get; private set; }

        public static void Init(ApiConfig config, bool flag, Common.OrdCommon ord, Common.CommonucationCenter center, Common.clsSETTLECommon settle)
        {
            OrdCommon = ord;
            CommonucationCenter = center;
            SETTLECommon = settle;
            clsDBProcess.File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, clsUtil.readini("DB", "FILE"));
            clsDBProcess.Timeout = config.DpTimeout;
        }
    }
}

namespace POPsAPI.Common
{
    public class OrdCommon { }

    public class clsSETTLECommon { }

    public class CommonucationCenter
    {
        public string SignalRUsername { get; set; }
        public bool InitSignalRFlag { get; set; } = true;
        public bool Running { get; private set; }

        public Task InitAsync(bool start)
        {
            Running = true;
            return Task.CompletedTask;
        }

        public void Disconnect()
        {
            Running = false;
        }
    }
}

namespace POPsAPI.Helper
{
    public static class ConsoleCommands
    {
        public static Task LogsSenderAsync(string log)
        {
            Console.WriteLine(log);
            return Task.CompletedTask;
        }
    }
}
