using BrineTia.Common;

namespace BrineTia.Licensing
{
    /// <summary>
    /// A licensed module: its seat limit and the sessions now holding a seat, keyed by session id.
    /// The users are kept in memory only.
    /// </summary>
    public class LicenseModule
    {
        public string ModuleId { get; set; } = "";
        public int SeatLimit { get; set; }
        public SimpleCollection<LicenseModuleUser> CurrentUsers { get; } = new SimpleCollection<LicenseModuleUser>();
    }
}
