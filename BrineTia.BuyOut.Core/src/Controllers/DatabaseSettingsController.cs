/*
 * Validates the database settings record before it is saved and refuses its deletion. Validate
 * checks the estimating side, then the operations side, in the same sequence: the type ID must be
 * set, must exist in its plug-in collection, and, if an instance of that plug-in reports
 * RequiresDatabase, the matching database identifier must be set. The first failed check throws,
 * so each call reports at most one problem.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.Common.Diagnostics;
using System;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class DatabaseSettingsController : ControllerBase<DatabaseSettings>
    {

        // ========================================================================================
        public DatabaseSettingsController(Database db) : base(db){}
        // ----------------------------------------------------------------------------------------
        public override void Validate(DatabaseSettings model, bool isNew)
        {
            try
            {
                // The empty check runs before the lookup so a blank type gets the required-field
                // message rather than the invalid-type one.
                if (model.EstimatingPlugInTypeID == "")
                    throw new DataRequiredPropertyException("Please select the type of estimating system", "EstimatingPlugInTypeID");

                EstimatingPlugInCollection epics = new EstimatingPlugInCollection();
                if (!epics.Exists(model.EstimatingPlugInTypeID))
                    throw new DataValidationException("The selected type of estimating system is not valid.", "EstimatingPlugInTypeID");

                PlugIn<EstimatingPlugInBase> epi = epics[model.EstimatingPlugInTypeID];

                // An instance is created only to read RequiresDatabase; when no database is
                // needed, an empty identifier passes.
                EstimatingPlugInBase eb = epi.CreateInstance();
                if (eb.RequiresDatabase && model.EstimatingDatabaseIdentifier == "")
                    throw new DataRequiredPropertyException("Please select the estimating database.", "EstimatingDatabaseIdentifier");

                if (model.OperationsPlugInTypeID == "")
                    throw new DataRequiredPropertyException("Please select the type of operations system.", "OperationsPlugInTypeID");

                OperationsPlugInCollection opics = new OperationsPlugInCollection();
                if (!opics.Exists(model.OperationsPlugInTypeID))
                    throw new DataValidationException("The selected type of operations system is not valid.", "OperationsPlugInTypeID");

                PlugIn<OperationsPlugInBase> opi = opics[model.OperationsPlugInTypeID];

                OperationsPlugInBase ob = opi.CreateInstance();
                if (ob.RequiresDatabase && model.OperationsDatabaseIdentifier == "")
                    throw new DataRequiredPropertyException("Please select the operations database.", "OperationsDatabaseIdentifier");
            }
            catch (Exception exc)
            {
                // Every failure, the validation ones included, goes through Logging.LogException,
                // and whatever it returns is what gets thrown.
                throw Logging.LogException(exc);
            }

        }
        // ----------------------------------------------------------------------------------------
        public override void ValidateDeletion(DatabaseSettings model)
        {
            // Deletion is refused for any model.
            throw new DataDeletionException("Database Settings cannot be deleted.");
        }
    }
}
