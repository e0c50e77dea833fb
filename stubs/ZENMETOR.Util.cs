// Stand-in for the ZENMETOR.Util library, which can't be had: only the members POPsService calls.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace ZENMETOR.Util
{
    public static class CallBacks
    {
        public static Action<string> OnErrorLog { get; set; }
    }

    public static class clsUtil
    {
        static string empno;

        public static void SetDomainCulture()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
        }

        public static void setempno(string no)
        {
            empno = no;
        }

        public static string readini(string section, string key)
        {
            string current = null;
            foreach (var line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini")))
            {
                var text = line.Trim();
                if (text.StartsWith("["))
                    current = text.Trim('[', ']');
                else if (current == section && text.StartsWith(key + "="))
                    return text.Substring(key.Length + 1).Trim();
            }
            return "";
        }

        public static void writeerrlog(string log)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t{empno}\t{log}{Environment.NewLine}");
            CallBacks.OnErrorLog?.Invoke(log);
        }
    }

    public static class clsConfig
    {
        public static string Lang { get; private set; }
        public static string PrtLang { get; private set; }

        public static void initLang(string lang, string prtLang)
        {
            Lang = lang;
            PrtLang = prtLang;
        }

        public static string GetPostype() => clsUtil.readini("POS", "TYPE");
    }

    public static class clsDBProcess
    {
        internal static string File;
        internal static int Timeout;

        static T Run<T>(string sql, Func<SqliteCommand, T> run)
        {
            using (var connection = new SqliteConnection("Data Source=" + File))
            using (var command = new SqliteCommand(sql, connection) { CommandTimeout = Timeout })
            {
                connection.Open();
                return run(command);
            }
        }

        public static DataTable DBSelect(string sql, bool useTransaction) => Run(sql, command =>
        {
            var table = new DataTable();
            table.Load(command.ExecuteReader());
            return table;
        });

        public static int DBExec(string sql, bool useTransaction) => Run(sql, command => command.ExecuteNonQuery());
    }
}
