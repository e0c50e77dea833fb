/*
 * Runs as a Windows service whose start sequence works on a background task. It sets culture and
 * an employee number, forwards error logs to a sender, initializes the API and languages from ini
 * settings, and sets up activation with database select and exec delegates. The communication
 * center starts only when registration info exists and its key status is Offline or Online.
 * Stopping, shutdown and the end of a user session all disconnect that center. Any startup
 * exception is written to the error log and stops the service.
 */
using System;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Diagnostics;
using Microsoft.Win32;
using POPsMiddleEast_Certify.Helper;
using POPsService.Models;
using System.Security.Cryptography;

namespace POPsService
{
    public partial class POPsService : ServiceBase
    {
        public POPsService()
        {
            InitializeComponent();
            // Disconnects the center when the session ends, not only on stop or shutdown.
            SystemEvents.SessionEnded += new SessionEndedEventHandler(this.SystemEvents_SessionEnded);
        }

        public void OnDebug()
        {
            // OnStart never reads args, so null is accepted here.
            this.OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            // OnStart returns at once; failures inside surface only through the catch below.
            Task.Run(() =>
            {
                try
                {
                    ZENMETOR.Util.clsUtil.SetDomainCulture();
                    ZENMETOR.Util.clsUtil.setempno("100000");

                    ZENMETOR.Util.CallBacks.OnErrorLog = log =>
                    {
                        // The send is started without being awaited, so logging does not wait on
                        // delivery.
                        POPsAPI.Helper.ConsoleCommands.LogsSenderAsync(log);
                    };

                    POPsAPI.Initializer.Init(new POPsAPI.Initializer.ApiConfig() { DpTimeout = 300 }, false, new POPsAPI.Common.OrdCommon(), new POPsAPI.Common.CommonucationCenter(), new POPsAPI.Common.clsSETTLECommon());
                    ZENMETOR.Util.clsConfig.initLang(ZENMETOR.Util.clsUtil.readini("LOCALE", "LANG").ToUpper(), ZENMETOR.Util.clsUtil.readini("LOCALE", "PRT_LANG").ToUpper());

                    // Activation must be initialized before GetInfo, which reads through these
                    // database delegates.
                    ActiviationHelper.Init(ZENMETOR.Util.clsConfig.GetPostype(),
                        s => ZENMETOR.Util.clsDBProcess.DBSelect(s, true),
                        n => ZENMETOR.Util.clsDBProcess.DBExec(n, true)
                    );
                    RegInfo regInfo = ActiviationHelper.GetInfo();
                    // With no registration info, nothing is logged and the service keeps running
                    // idle.
                    if (regInfo != null && ActiviationHelper.GetInfo() != null)
                    {
                        if (regInfo.Type == KeyStatus.Offline || regInfo.Type == KeyStatus.Online)
                        {
                            BeginServiceWork();
                        }
                        else
                        {
                            // Any other key status leaves the service running without the
                            // communication center.
                            POPsService.WriteWindowsLog("Cannot begin service work; key status: " + regInfo.Type.ToString());
                        }
                    }
                }
                catch (Exception eLog)
                {
                    WriteLog(eLog.Message);
                    this.Stop();
                }
            });
        }

        #region Add to Check Key
        private void BeginServiceWork()
        {
            RunCommoncuationCenter();
        }
        /// <summary>
        /// Starts the communication center
        /// </summary>
        private void RunCommoncuationCenter()
        {
            var regInfo = ActiviationHelper.GetInfo();
            var productKey = regInfo?.Product_Key;
            POPsAPI.Initializer.CommonucationCenter.SignalRUsername = productKey;

            // The username is assigned even when the key is blank; only the SignalR flag is
            // cleared then.
            if (string.IsNullOrWhiteSpace(productKey))
            {
                POPsAPI.Initializer.CommonucationCenter.InitSignalRFlag = false;
            }

            // Not awaited, so connection failures do not reach OnStart's catch.
            POPsAPI.Initializer.CommonucationCenter.InitAsync(true);
        }
        #endregion

        protected override void OnStop()
        {
            Disconnnect();
            base.OnStop();
        }

        protected override void OnShutdown()
        {
            Disconnnect();
            base.OnShutdown();
        }

        private void SystemEvents_SessionEnded(object sender, SessionEndedEventArgs e)
        {
            Disconnnect();
        }

        private void Disconnnect()
        {
            // The null-conditional call skips disconnecting when no center exists.
            POPsAPI.Initializer.CommonucationCenter?.Disconnect();
        }

        public static void WriteLog(string log)
        {
            ZENMETOR.Util.clsUtil.writeerrlog("[POPs Service]\t" + log);
        }

        public static void WriteWindowsLog(string message)
        {
            using (var ev = new EventLog("Application"))
            {
                ev.Source = "POPs Service";
                // Every entry is written as an Error, even for non-exception messages.
                ev.WriteEntry(message, EventLogEntryType.Error);
            }
        }
    }
}
