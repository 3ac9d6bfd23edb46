using System;

namespace BrineTia.Licensing
{
    /// <summary>
    /// A session holding a seat of a licensed module, keyed by its SessionID.
    /// </summary>
    public class LicenseModuleUser
    {
        public string SessionID { get; set; } = "";
        public string MachineName { get; set; } = "";
        public string UserName { get; set; } = "";
        public DateTime CheckOutTime { get; set; }
        public DateTime LastRefresh { get; set; }
    }
}
