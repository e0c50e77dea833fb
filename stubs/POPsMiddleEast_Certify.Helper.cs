// Stand-in for the activation library, which can't be had. The real key check is not here,
// so every stored key is refused: GetInfo never answers Offline or Online.
using System;
using System.Data;

namespace POPsMiddleEast_Certify.Helper
{
    public enum KeyStatus { Invalid, Offline, Online }

    public class RegInfo
    {
        public KeyStatus Type { get; set; }
        public string Product_Key { get; set; }
    }

    public static class ActiviationHelper
    {
        static Func<string, DataTable> select;

        public static void Init(string postype, Func<string, DataTable> select, Func<string, int> exec)
        {
            ActiviationHelper.select = select;
            exec("CREATE TABLE IF NOT EXISTS REGINFO (PRODUCT_KEY TEXT)");
        }

        public static RegInfo GetInfo()
        {
            var table = select("SELECT PRODUCT_KEY FROM REGINFO");
            return table.Rows.Count == 0 ? null : new RegInfo { Product_Key = table.Rows[0][0] as string, Type = KeyStatus.Invalid };
        }
    }
}
