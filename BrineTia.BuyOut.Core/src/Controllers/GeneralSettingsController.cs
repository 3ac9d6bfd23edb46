/*
 * Reads the general-settings record, returning fresh defaults when none is stored, so Read and
 * SafeRead here never return null.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class GeneralSettingsController : ControllerBase<GeneralSettings>
    {
        // ========================================================================================
        public GeneralSettingsController(Database db): base(db) { }
        // ----------------------------------------------------------------------------------------
        public override GeneralSettings Read()
        {
            // Read goes through SafeRead, so a missing record yields defaults instead of whatever
            // the base Read does when nothing is found.
            return SafeRead();
        }
        // ----------------------------------------------------------------------------------------
        public override GeneralSettings SafeRead()
        {
            GeneralSettings settings = base.SafeRead();

            // The default object is returned without being saved.
            if (settings == null)
                settings = new GeneralSettings();

            return settings;

        }
    }
}
