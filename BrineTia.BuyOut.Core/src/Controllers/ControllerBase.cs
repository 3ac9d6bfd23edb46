using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.SQLServer.SchemaManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Security.Principal;

namespace BrineTia.BuyOut.Core.Controllers
{
    /// <summary>
    ///     This class provides the means for CRUD (Create, Read, Update, Delete) operations on
    ///     a database table for the T entity class. Derived classes can override some or all
    ///     of the virtual methods to provide application specific behavior such as domain rule
    ///     validation or entity deletion confirmation.
    /// </summary>
    /// <typeparam name="T">
    ///     the entity class to be used for CRUD operations
    /// </typeparam>
    /// <remarks>
    ///     <para>
    ///         This implementation takes advantage of the fact that (in a properly designed
    ///         database)the naming of the fields, parameters, and properties will match. It
    ///         also assumes that each table has one primary key field that is named the same
    ///         as the table with "ID" appended to the end and may or may not be an auto-
    ///         increment value. If there is no primary key field, it is assumed not to be
    ///         automatically incremented. The SafeRead method is likely to be overridden
    ///         with each entity class to avoid the need for passing in indexed values as an
    ///         array.
    ///     </para>
    /// </remarks>
    public class ControllerBase<T> where T : ModelBase, new()
    {
        #region Database/Caching Declarations

        /// <summary>
        ///     Reference to the database object used for reading and writing and caching information.
        /// </summary>
        protected Database mDatabase;

        /// <summary>
        ///     The SQL command object used by the Create method.
        /// </summary>
        private SqlCommand mCreateCmd;

        /// <summary>
        ///     The SQL command object used by the Read method to fetch a single row.
        /// </summary>
        protected SqlCommand mReadCmd;

        protected SqlCommand mFullReadCmd;

        /// <summary>
        ///     The SQL command object used by the Update method.
        /// </summary>
        private SqlCommand mUpdateCmd;

        /// <summary>
        ///     The SQL command object used by the Delete method.
        /// </summary>
        private SqlCommand mDeleteCmd;

        /// <summary>
        ///     The database table definition for this class instance.
        /// </summary>
        protected Table mTableSchema;

        #endregion Database/Caching Declarations

        #region Events

        /// <summary>
        ///     Event that is raised after a new database row has been posted. The sender contains
        ///     the instance of the controller posting the event.
        /// </summary>
        public event EventHandler<T> Created;

        internal virtual void OnCreated(object sender, T model)
        {
            // The delegate is copied once so a handler removed during the call cannot cause a null
            // invocation.
            var tmpEvent = Created;
            try
            {
                if (tmpEvent != null) tmpEvent(this, model);
            }
            catch (Exception ex)
            {
                // Exceptions from listeners are logged and swallowed, so a failing handler never
                // undoes a write that has already succeeded.
                Logging.LogEventException(ex, "Created", tmpEvent);
            }
        }

        internal virtual void OnCreated(object sender, params object[] keys)
        {
            try
            {
                // Re-reads the row so listeners receive the stored values, including database
                // defaults.
                var model = SafeRead(keys);
                OnCreated(this, model);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "keys", keys);
            }
        }

        /// <summary>
        ///     Event fired after the entity has been updated to the database. The sender contains
        ///     the controller instance posting the event.
        /// </summary>
        public event EventHandler<T> Updated;

        internal virtual void OnUpdated(object sender, T model)
        {
            var tmpEvent = Updated;
            try
            {
                if (tmpEvent != null) tmpEvent(sender, model);
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "Updated", tmpEvent, "model", model
                                                                              .ToString());
            }
        }

        internal virtual void OnUpdated(object sender, params object[] keys)
        {
            try
            {
                var model = SafeRead(keys);
                OnUpdated(sender, model);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "keys", keys);
            }
        }

        /// <summary>
        ///     Event fired when the entity is about to be deleted. Event handlers can set
        ///     the Cancel property on the DeleteEntityEventArgs class to prevent the delete
        ///     operation from continuing.
        /// </summary>
        public event EventHandler<DeleteEntityEventArgs<T>> Deleting;

        internal virtual bool OnDeleting(object sender, T model)
        {
            var tmpEvent = Deleting;
            try
            {
                if (tmpEvent != null)
                {
                    var eventArgs = new DeleteEntityEventArgs<T>(model);
                    tmpEvent(this, eventArgs);
                    // Returns true when a handler asked to cancel; handler errors count as not
                    // cancelled.
                    return eventArgs.Cancel;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "Deleting", tmpEvent);
                return false;
            }
        }

        /// <summary>
        ///     Event fired after the entity is successfully deleted from the database.
        /// </summary>
        public event EventHandler<T> Deleted;

        internal virtual void OnDeleted(object sender, T model)
        {
            var tmpEvent = Deleted;
            try
            {
                if (tmpEvent != null) tmpEvent(sender, model);
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "Deleted", tmpEvent);
            }
        }

        public event EventHandler<ConfirmModelActionArgs<T>> ConfirmingAction;

        protected bool OnConfirmingAction(T model, string userPrompt)
        {
            var tmpEvent = ConfirmingAction;
            try
            {
                if (tmpEvent != null)
                {
                    var eventArgs = new ConfirmModelActionArgs<T>(model, userPrompt);
                    tmpEvent(this, eventArgs);
                    // Returns true only if a handler confirmed; no handler or a handler error
                    // counts as not confirmed.
                    return eventArgs.Confirmed;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "ConfirmingAction", tmpEvent);
                return false;
            }
        } //OnConfirmingAction

        #endregion Events

        #region Initialization and Destruction

        #region Find & Count Command Caching

        /// <summary>
        ///     Caches the SqlCommand objects used for finding data rows for specific column filter conditions.
        /// </summary>
        private Dictionary<string, SqlCommand> mFindCmds = new Dictionary<string, SqlCommand>();

        /// <summary>
        ///     Caches the SqlCommand objects used for getting the row count for specific collumn filter conditions.
        /// </summary>
        private Dictionary<string, SqlCommand> mCountCmds = new Dictionary<string, SqlCommand>();

        #endregion Find & Count Command Caching

        #region Constructor & Dispose

        /// <summary>
        ///     Initializes a new instance of the ControllerBase class using the specified
        ///     database object.
        /// </summary>
        /// <param name="db">
        ///     the database object.
        /// </param>
        public ControllerBase(Database db)
        {
            // Store the reference to the database object for future use.
            mDatabase = db;

            // Create the database table object and SQL command objects.
            zzInitCommands();
        } //(constructor)

        #endregion Constructor & Dispose

        #endregion Initialization and Destruction

        #region CreateUpdatePreOp

        /// <summary>
        ///     Inserts the model as a new row in the database.
        /// </summary>
        /// <param name="model">
        ///     the entity containing the data to be added.
        /// </param>
        /// <param name="fireEvent">
        ///     If specified and is true, fires the entity Created event.
        /// </param>
        /// <remarks>
        ///     Invokes the Validate method of the controller before inserting the row.
        /// </remarks>
        public virtual void Create(T model, bool fireEvent = true)
        {
            try
            {
                // Clone the pre-built command.
                var cmd = mCreateCmd.Clone();
                cmd.Transaction = mDatabase.CurrentTransaction;

                // Validates the model, copies its properties into the parameters and stamps
                // creator, modifier and a new row version before the insert runs.
                zzCreateUpdatePreOp(cmd.Parameters, model, true);
                // Execute the command.
                if (mTableSchema.PrimaryKey.Count == 0)
                    zzCreateWithNoKey(cmd, model);
                else
                    zzCreateWithKey(cmd, model);
                // IsNew is cleared before the stamps and events so that handlers, and a later
                // CreateOrUpdate, treat the model as an existing row.
                model.IsNew = false;
                // Copies the stamp values sent to the database back onto the model, so its
                // RowVersion matches the stored row for the next Update.
                zzUpdateModelStamp(true, cmd.Parameters, model);
                // If this method call is to fire the event, do so now.
                if (fireEvent)
                {
                    model.OnCreated(this);
                    OnCreated(this, model);
                } //if
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //Create
        public virtual void CreateOrUpdate(T model, bool fireEvent = true)
        {
            // Chooses by IsNew, which reads and creates clear, so a model from any Read goes to
            // Update.
            if (model.IsNew)
                Create(model, fireEvent);
            else
                Update(model, fireEvent);

        }

        private void zzCreateWithNoKey(SqlCommand cmd, T model)
        {
            try
            {
                // Without a key there is no OUTPUT value to read, so the affected row count is the
                // only sign that the insert worked.
                var count = cmd.ExecuteNonQuery();
                if (count == 0)
                    throw new DataEntityInsertFailed();
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }//zzCreateWithNoKey

        private void zzCreateWithKey(SqlCommand cmd, T model)
        {
            try
            {
                var keyProp = mTableSchema.PrimaryKey[0].ColumnName;
                // Only identity columns receive the generated value; for other keys the model
                // already holds the key it inserted, and the insert returns no value.
                if (!mTableSchema.Columns[keyProp].AutoIncrement)
                {
                    zzCreateWithNoKey(cmd, model);
                    return;
                }
                // Execute the command.
                long keyVal = Convert.ToInt32(cmd.ExecuteScalar());
                if (keyVal == 0)
                    throw new DataEntityInsertFailed();
                // Need to check each model to make sure it is in sync with the database,
                // since the data might have been modified before the db instance was
                // updated
                model.SetProperty(keyProp, keyVal);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }//zzCreateWithKey

        #endregion CreateUpdatePreOp

        #region READ Methods

        /// <summary>
        ///     Reads the record without key values. Returns a default
        ///     model instead if no record is found.
        /// </summary>
        /// <returns>
        ///     The read model, or a default model if no record was found.
        /// </returns>
        public virtual T SafeRead()
        {
            return SafeRead(new object[0]);
        } //SafeRead

        /// <summary>
        ///     Positions to a specific record if the
        ///     keys argument is supplied with a value, and
        ///     returns a default object instead if there
        ///     is no such primary key. Assumes a primary key value has been
        ///     defined for this class.
        /// </summary>
        /// <param name="keys">
        ///     The array of primary key fields this entity uses to
        ///     index the underlying table
        /// </param>
        /// <returns>
        ///     The read model with the given key values, or a default
        ///     model instance if the keys do not match.
        /// </returns>
        public virtual T SafeRead(params object[] keys)
        {
            try
            {
                return zzRead(keys, false);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //SafeRead

        /// <summary>
        ///     Reads the record without key values.  Throws an error if no record
        ///     can be located
        /// </summary>
        /// <returns>
        ///     The read model.
        /// </returns>
        public virtual T Read()
        {
            return Read(new object[0]);
        } //Read

        public virtual T Read(params object[] keys)
        {
            return zzRead(keys, true);
        } //Read

        /// <summary>
        ///     Reads the record with the given key values.
        /// </summary>
        /// <param name="keys">
        /// </param>
        /// <param name="throwNotFoundException"></param>
        /// <returns>
        ///     The read model, or a default model if no record was found and no exception is to be thrown.
        /// </returns>
        private T zzRead(object[] keys, bool throwNotFoundException)
        {
            try
            {
                var cmd = mReadCmd.Clone();
                cmd.Transaction = mDatabase.CurrentTransaction;

                // we know exactly how many primary key fields there are, but we need to make sure if more were added
                // we don't crash.
                for (var i = 0; i < keys.Length; i++)
                    cmd.Parameters[i].Value = keys[i] ?? DBNull.Value;
                // Execute the command and get the data.
                using (var reader = cmd.ExecuteReader())
                {
                    // A missing row is raised as an exception so the catch below can turn it into
                    // either a rethrow or a default model.
                    if (reader.Read() == false)
                        throw new DataEntityNotFoundException();
                    return Read(reader);
                } //using
            }
            catch (DataEntityNotFoundException ex)
            {
                if (throwNotFoundException)
                    throw Logging.LogException(ex);
                // default(T) is null for this class constraint, so SafeRead returns null rather
                // than an empty model.
                return default(T);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //zzRead

        public virtual T Read(SqlDataReader reader)
        {
            // Forward.
            try
            {
                return zzRead(reader);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //Read

        public virtual T Read(DataRow row)
        {
            try
            {
                var val = new T();
                // Columns are copied by name, as in the reader-based read, and the result is
                // marked as existing.
                for (var i = 0; i < row.Table.Columns.Count; i++)
                {
                    val.SetProperty(row.Table.Columns[i].ColumnName, row[i]);
                }
                val.IsNew = false;
                return val;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }

        }//Read

        public virtual T Read(T model)
        {
            try
            {
                // Clone the pre-built command.
                var cmd = mReadCmd.Clone();
                cmd.Transaction = mDatabase.CurrentTransaction;
                // Copy any parameters not defined in the command.
                for (var i = 0; i < mReadCmd.Parameters.Count; i++)
                    cmd.Parameters[i].Value = model.GetProperty(cmd.Parameters[i].ParameterName);
                // Execute the command and get the data.
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read() == false) throw new DataEntityNotFoundException();
                    // The existing instance is refilled instead of a new one being created, so
                    // references held elsewhere see the fresh data.
                    return zzRead(reader, model);
                } //using
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //Read

        public virtual T FullRead(params object[] keys)
        {
            try
            {
                // Clone the pre-built command.
                var cmd = mFullReadCmd.Clone();
                cmd.Transaction = mDatabase.CurrentTransaction;

                for (var I = 0; I < keys.Length; I++)
                    cmd.Parameters[I].Value = keys[I];
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read() == false) throw new DataEntityNotFoundException();
                    return Read(reader);
                } //using
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        }//FullRead

        public virtual T FullRead(T model)
        {
            try
            {
                // Clone the pre-built command.
                var cmd = mFullReadCmd.Clone();
                cmd.Transaction = mDatabase.CurrentTransaction;
                // Copy any parameters not defined in the command.
                for (var i = 0; i < mReadCmd.Parameters.Count; i++)
                    cmd.Parameters[i].Value = model.GetProperty(cmd.Parameters[i].ParameterName);
                // Execute the command and get the data.
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read() == false) throw new DataEntityNotFoundException();
                    return zzRead(reader, model);
                } //using
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //FullRead

        /// <summary>
        ///     Reads the model into the given instance.  Note that if keys are needed, do not call this method directly.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        private T zzRead(SqlDataReader reader, T instance = null)
        {
            try
            {
                var val = instance;


                // A null instance gets a new model; otherwise the caller's model is overwritten in
                // place.
                if (instance == null)
                    val = new T();
                // Fill the model from the data reader object.
                for (var i = 0; i < reader.FieldCount; i++)
                    val.SetProperty(reader.GetName(i), reader[i]);
                val.IsNew = false;
                return val;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //zzRead

        #endregion READ Methods

        #region UPDATE & DELETE Methods

        /// <summary>
        ///     Attempts to read a model from the database. Does not throw an exception if
        ///     there is no such key.
        /// </summary>
        /// <param name="model">
        ///     The resultant model.
        /// </param>
        /// <param name="keys">
        ///     A series of keys used to locate the given data row.
        /// </param>
        /// <returns>
        ///     True if the data entity was located, false if there was no such key.
        /// </returns>
        public bool Exists(out T model, params object[] keys)
        {
            try
            {
                // Read throws on a missing row; that case alone is turned into a false result.
                model = Read(keys);
                return true;
            }
            catch (DataEntityNotFoundException)
            {
                model = default(T);
                return false;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        }

        /// <summary>
        ///     Updates the currently selected row in the underlying object using the
        ///     values from the entity specified.
        /// </summary>
        /// <param name="model">
        ///     The entity containing the data to update.
        /// </param>
        /// <param name="fireEvent">
        ///     If specified and is true, fires the entity Updated event.
        /// </param>
        public virtual void Update(T model, bool fireEvent = true)
        {
            try
            {
                // Clone the pre-built command.
                var cmd = mUpdateCmd.Clone();
                cmd.Transaction = mDatabase.CurrentTransaction;

                // Validation and parameter copying happen before the row version is set; the stamp
                // step skips CurrentRowVersion, so it must be assigned separately here.
                zzCreateUpdatePreOp(cmd.Parameters, model, false);
                // A model that has never been stamped has no row version, so DBNull is sent; the
                // equality test in the WHERE clause then matches no row, because NULL never equals
                // anything in SQL.
                if (model.RowVersion == null)
                    cmd.Parameters["CurrentRowVersion"].Value = DBNull.Value;
                else
                    cmd.Parameters["CurrentRowVersion"].Value = model.RowVersion;

                // Execute the command.
                var count = cmd.ExecuteNonQuery();
                // Zero rows affected means either the row version changed or the row is gone; the
                // current row is re-read so the conflict exception can carry the newer data, and a
                // missing row surfaces as a not-found exception from Read instead.
                if (count == 0)
                {
                    // Keys are taken from the read command's parameters so they line up by
                    // position with the primary-key WHERE clause used by Read.
                    var keys = new object[mReadCmd.Parameters.Count];
                    for (var i = 0; i < mReadCmd.Parameters.Count; i++)
                        keys[i] = model.GetProperty(mReadCmd.Parameters[i].ParameterName);
                    var obsoleteModel = Read(keys);
                    throw new DataEntityUpdateConflictException<T>(obsoleteModel);
                } //if
                    // Stamps are copied back only after a successful write, so a failed or
                    // conflicting update leaves the model's old row version in place for a retry.
                    zzUpdateModelStamp(false, cmd.Parameters, model);
                // Check to see if we need to fire the event.
                if (fireEvent)
                {
                    model.OnUpdated(this);
                    OnUpdated(this, model);
                } //if
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //Update

        /// <summary>
        ///     Deletes the specified row from the database.
        /// </summary>
        /// <param name="keys">
        ///     An array of key field values to locate the row to be deleted.
        /// </param>
        public virtual void Delete(object[] keys, bool confirm = true)
        {
            try
            {
                // Read model from the database.
                var model = Read(keys);
                // Remove the model from the database.
                zzDelete(model, keys, confirm);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //Delete

        /// <summary>
        ///     Provides a default mechanism for confirming the intent to delete an entity.
        ///     Fires the ConfirmingAction event with a prompt naming the entity caption of
        ///     the model. If no handler confirms the action, this method returns false.
        /// </summary>
        /// <param name="model">
        ///     The model that will be deleted for this confirmation
        /// </param>
        /// <returns>
        ///     True if it is okay to delete the specified model, false otherwise.
        /// </returns>
        protected virtual bool ConfirmDeletion(T model)
        {
            // Confirmation is delegated to ConfirmingAction listeners; with none attached,
            // deletions that ask for confirmation do not happen.
            return OnConfirmingAction(model, "Are you sure you want to delete " + model.EntityCaption + "?");
        } //ConfirmDeletion

        /// <summary>
        ///     Deletes the specified row from the database.
        /// </summary>
        /// <param name="model">
        ///     The model to be deleted
        /// </param>
        public virtual void Delete(T model, bool confirm = true)
        {
            try
            {
                var keys = new object[mDeleteCmd.Parameters.Count];
                for (var i = 0; i < mDeleteCmd.Parameters.Count; i++)
                    keys[i] = model.GetProperty(mDeleteCmd.Parameters[i].ParameterName);
                //Delete the model
                zzDelete(model, keys, confirm);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //Delete

        /// <summary>
        ///     Deletes the specified model from the database.
        /// </summary>
        /// <param name="model">
        ///     the model to be deleted
        /// </param>
        /// <param name="keys">
        ///     An array of key field values to locate the row to be deleted.
        /// </param>
        /// <param name="confirm">
        ///     Whether or not the user should be asked to confirm the deletion (the user will not be asked to confirm
        ///     if the OnConfirmDeletion method returns False
        /// </param>
        private void zzDelete(T model, object[] keys, bool confirm)
        {
            try
            {
                // Validate the deletion
                ValidateDeletion(model);
                // Check to see if deletion is still on.
                if (OnDeleting(this, model))
                    return;
                // Check for confirmation
                if (confirm && (!ConfirmDeletion(model)))
                    return;
                // Children and the parent row are deleted in one transaction so a failure in
                // either rolls back both.
                mDatabase.BeginTransaction();
                //First delete dependant, or child rows.  This must be done before deleting the parent row due to referential integrity rules.
                DeleteChildren(model);
                // Clone the pre-built command.
                var cmd = mDeleteCmd.Clone();
                cmd.Transaction = mDatabase.CurrentTransaction;
                // we know exactly how many primary key fields there are, but we don't want to crash if more were 
                // added.
                for (var i = 0; i < keys.Length; i++) cmd.Parameters[i].Value = keys[i];
                // Execute the command.
                var count = cmd.ExecuteNonQuery();
                // Zero rows deleted is reported as not found, so the catch rolls back any child
                // deletions.
                if (count == 0) throw new DataEntityNotFoundException();
                mDatabase.CommitTransaction();
                // Deleted notifications are raised only after the commit, so listeners never see a
                // delete that is later rolled back.
                model.OnDeleted(this);
                OnDeleted(this, model);
            }
            catch (Exception ex)
            {
                // This rollback also runs for failures before BeginTransaction, such as a failing
                // validation.
                mDatabase.RollBackTransaction();
                throw Logging.LogException(ex);
            } //try/catch
        } //zzDelete
        /// <summary>
        /// Override to remove dependent rows; it runs inside the delete transaction, before the
        /// parent row, so foreign keys are not violated.
        /// </summary>
        protected virtual void DeleteChildren(T model)
        {
        }//DeleteChildren

        #endregion UPDATE & DELETE Methods

        #region CreateUpdatePreOp

        /// <summary>
        ///     Performs operations that are performed before the create or update is called.
        /// </summary>
        private void zzCreateUpdatePreOp(SqlParameterCollection sqlParams, T model, bool isNew)
        {
            //We're doing a lot more error handling here because we want to know which field
            //is failing when it does.
            var propName = "";
            try
            {
                // Make model is valid.
                Validate(model, isNew);
                // Copy over any values from the parameters, as they may have been altered via the
                // database itself, or by the caller (for example, by entering nulls instead of values
                // for a column with a default value set in place)
                foreach (SqlParameter p in sqlParams)
                {
                    // Stamp parameters are filled by zzSetStampParams instead of from the model,
                    // so user code cannot set audit values or the row version.
                    if (zzIsStampColumn(p.ParameterName) == false)
                    {
                        // propName is kept outside the loop so a failure can be logged with the
                        // property that caused it.
                        propName = p.ParameterName;
                        // Null properties become DBNull, because a parameter holding a CLR null is
                        // not sent as SQL NULL.
                        var pVal = model.GetProperty(propName) ?? DBNull.Value;
                        p.Value = pVal;
                    }//if
                }//foreach
                //Set the Stamp Parameters
                zzSetStampParams(isNew, sqlParams);
            }//try
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "propName", propName);
            }//try/catch
        }//zzCreateUpdatePreOp

        private bool zzIsStampColumn(string name)
        {
            switch (name)
            {
                case "CreatedBy":
                case "CreatedDateTime":
                case "LastModifiedBy":
                case "LastModifiedDateTime":
                case "RowVersion":
                case "CurrentRowVersion":
                    {
                        return true;
                    }//case
                default:
                    {
                        return false;
                    }//default
            }//switch
        }//zzIsStampColumn

        /// <summary>
        ///     Initializes the SQL commands.
        /// </summary>
        private void zzInitCommands()
        {
            try
            {
                //First we load the base table
                var tableName = typeof(T).Name;
                const string schemaPath = @"BrineTia.BuyOut.Core.Schema.Secured.";
                var typeName = schemaPath + tableName;
                var type = Type.GetType(typeName);
                var method = type.GetMethod("Definition");
                // The schema class is found by the entity type's name under a fixed namespace and
                // must expose a static parameterless Definition method returning a Table; if
                // either is missing, the type or method lookup comes back null and construction
                // fails.
                mTableSchema = (Table)method.Invoke(null, new object[] { });

                // Create each of the pre-built SQL commands.
                zzInitCreateCmd();
                zzInitReadCmd();
                zzInitFullReadCmd();
                zzInitUpdateCmd();
                zzInitDeleteCmd();
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }//try/catch
        }//zzInitCommands

        /// <summary>
        ///     Initializes this object's mCreateCmd instance variable.
        /// </summary>
        private void zzInitCreateCmd()
        {
            var sql = "";
            try
            {
                // First create the command object itself and assign the properties
                // we know at this time.
                var cmd = new SqlCommand();
                List<string> cols = new List<string>(),
                       vals = new List<string>();
                var idCol = "";
                // Now cycle through the colume definition and build up the insert statement text.
                foreach (var col in mTableSchema.Columns)
                {
                    //We need to know if this is an autoincrement column.  We do not reset the id on these columns.
                    if (col.AutoIncrement == false)
                    {
                        //Build the insert statement parts.
                        cols.Add("[" + col.Name + "]");
                        vals.Add("@" + col.Name);
                        // Add the sql parameter object.
                        cmd.Parameters.Add(col.Name, col.DataType, col.Length);
                    } //if
                    else
                        idCol = col.Name;
                } //For Each col
                // Finish off the SQL statement with the added WHERE clause.
                sql = "INSERT INTO [" + mTableSchema.Schema + "].[" + mTableSchema.Name + "] (" + string.Join(",", cols) + ")" +
                ((idCol != "") ? (" OUTPUT INSERTED." + idCol) : "") + " VALUES (" + string.Join(",", vals) + ")";

                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Connection = mDatabase.Connection;
                mCreateCmd = cmd;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            } //try/catch
        } //zzInitCreateCmd

        protected virtual void zzInitReadCmd()
        {
            var sql = "";
            try
            {
                // First create the command object itself and assign the properties
                // we know at this time.
                var cmd = new SqlCommand();
                List<string> keyCols = new List<string>();
                // Now cycle through the colume definition and build up the select statement text.
                foreach (var col in mTableSchema.Columns)
                {
                    if (col.PrimaryKey)
                    {
                        // Build the WHERE clause parts for the primary key columns.
                        keyCols.Add(mTableSchema.QualifiedName() + ".[" + col.Name + "]=@" + col.Name);
                        cmd.Parameters.Add(col.Name, col.DataType, col.Length);
                    }
                } //For Each col
                // Finish off the SQL statement with the added WHERE clause.
                sql = zzSelectSQL();
                // A table with no key column reads without WHERE, and the first row returned is
                // taken.
                if (keyCols.Count > 0) sql += " WHERE " + string.Join(" AND ", keyCols);
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Connection = mDatabase.Connection;
                mReadCmd = cmd;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            } //try/catch
        } //zzInitReadCmd

        protected virtual void zzInitFullReadCmd()
        {
            var sql = "";
            try
            {
                // First create the command object itself and assign the properties
                // we know at this time.
                var cmd = new SqlCommand();
                List<string> keyCols = new List<string>();
                // Now cycle through the colume definition and build up the select statement text.
                foreach (var col in mTableSchema.Columns)
                {
                    if (col.PrimaryKey)
                    {
                        // Build the WHERE clause parts for the primary key columns.
                        keyCols.Add(col.Name.Enclose("[]") + "=@" + col.Name);
                        cmd.Parameters.Add(col.Name, col.DataType, col.Length);
                    }
                } //For Each col
                // Finish off the SQL statement with the added WHERE clause.
                sql = "SELECT * FROM " + (mTableSchema.Schema + "View").Enclose("[]") + "." + mTableSchema.Name.Enclose("[]");
                if (keyCols.Count > 0) sql += " WHERE " + string.Join(" AND ", keyCols);
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Connection = mDatabase.Connection;
                mFullReadCmd = cmd;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            } //try/catch
        }//zzInitFullReadCmd

        /// <summary>
        ///     Initializes this object's mUpdateCmd instance variable.
        /// </summary>
        private void zzInitUpdateCmd()
        {
            var sql = "";
            try
            {
                // First create the command object itself and assign the properties
                // we know at this time.
                var cmd = new SqlCommand();
                List<string> vals = new List<string>(),
                       keyCols = new List<string>();
                // Now cycle through the colume definition and build up the update
                // statement text.
                foreach (var col in mTableSchema.Columns)
                {
                    // Don't let them update the autonumber field.
                    if (!col.PrimaryKey && col.Name != "CreatedBy" && col.Name != "CreatedDateTime")
                    {
                        // Build the values to be updated.
                        vals.Add("[" + col.Name + "]=@" + col.Name);
                        // Add the sql parameter object.
                        cmd.Parameters.Add(col.Name, col.DataType, col.Length);
                    }//if
                } //For Each col
                // Key parameters are added after the SET parameters; because zzCreateUpdatePreOp
                // fills parameters by name, the order only matters for code that indexes them by
                // position.
                foreach (var key in mTableSchema.PrimaryKey)
                {
                    var col = mTableSchema.Columns[key.ColumnName];
                    // Build the WHERE clause parts for the primary key columns.
                    keyCols.Add("[" + col.Name + "]=@" + col.Name);
                    cmd.Parameters.Add(col.Name, col.DataType, col.Length);
                }//ForEach key
                // Optimistic concurrency: the row is only updated if its stored RowVersion still
                // equals the version the model was read with, so a concurrent edit makes the
                // update touch zero rows.
                keyCols.Add("[RowVersion]=@CurrentRowVersion");
                // The row version is a GUID string (36 characters), matching the value written by
                // zzSetStampParams.
                cmd.Parameters.Add("CurrentRowVersion", SqlDbType.VarChar, 36);
                //Finish off the SQL statement with the added WHERE clause.
                sql = "UPDATE [" + mTableSchema.Schema + "].[" + mTableSchema.Name + "] SET " + string.Join(",", vals) + " WHERE " + string.Join(" AND ", keyCols);
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Connection = mDatabase.Connection;
                mUpdateCmd = cmd;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            } //try/catch
        } //zzInitUpdateCmd

        /// <summary>
        ///     Initializes this object's mDeleteCmd instance variable.
        /// </summary>
        private void zzInitDeleteCmd()
        {
            var sql = "";
            try
            {
                // First create the command object itself and assign the properties
                // we know at this time.
                var cmd = new SqlCommand();
                List<string> wheres = new List<string>();
                foreach (var ic in mTableSchema.PrimaryKey)
                {
                    // Get the indexed column.
                    var col = mTableSchema.Columns[ic.ColumnName];
                    //Add the delete where clause item
                    wheres.Add("[" + col.Name + "]=@" + col.Name);
                    // Add the sql parameter object.
                    cmd.Parameters.Add(col.Name, col.DataType, col.Length);
                } //For Each col
                // Finish off the SQL statement with the added WHERE clause.
                sql = "DELETE FROM " + mTableSchema.QualifiedName() + " WHERE " + string.Join(" AND ", wheres);
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Connection = mDatabase.Connection;
                mDeleteCmd = cmd;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            } //try/catch
        } //zzInitDeleteCmd

        /// <summary>
        ///     Updates the CreatedDateTime, CreatedBy LastModifiedDateTime, and LastModifiedBy
        ///     fields in the model being saved for display purposes.
        /// </summary>
        private void zzUpdateModelStamp(bool isNew, SqlParameterCollection sqlParams, T model)
        {
            if (isNew)
            {
                // Indexing these parameters by name throws if the table has no such column, so
                // every table handled here must contain all stamp columns.
                model.SetProperty("CreatedBy", sqlParams["CreatedBy"].Value);
                model.SetProperty("CreatedDateTime", sqlParams["CreatedDateTime"].Value);
            }//if
            model.SetProperty("LastModifiedBy", sqlParams["LastModifiedBy"].Value);
            model.SetProperty("LastModifiedDateTime", sqlParams["LastModifiedDateTime"].Value);
            model.SetProperty("RowVersion", sqlParams["RowVersion"].Value);
        }//zzUpdateModelStamp

        /// <summary>
        ///     Sets the values for the stamps (time and user registered) for the create/update SQL commands.
        /// </summary>
        private void zzSetStampParams(bool isNew, SqlParameterCollection sqlParams)
        {
            if (isNew)
            {
                // Stamps use the Windows account of the running process and the local clock, not a
                // value supplied by the caller.
                sqlParams["CreatedBy"].Value = WindowsIdentity.GetCurrent().Name;
                sqlParams["CreatedDateTime"].Value = DateTime.Now;
            } //if
            sqlParams["LastModifiedBy"].Value = WindowsIdentity.GetCurrent().Name;
            sqlParams["LastModifiedDateTime"].Value = DateTime.Now;
            // A new GUID on every write is what the update WHERE clause compares; any successful
            // write invalidates row versions other readers still hold.
            sqlParams["RowVersion"].Value = Guid.NewGuid().ToString();
        } //zzSetStampParams

        #endregion CreateUpdatePreOp

        #region Validation

        /// <summary>
        ///     Ensures that the model row to be inserted or updated in the database is valid,
        ///     throwing an exception if it is not valid.
        /// </summary>
        public virtual void Validate(T model, bool isNew)
        {
            //to be overridden in derived classes
        } //Validate

        public virtual void ValidateDeletion(T model)
        {
        } //ValidateDeletion

        #endregion Validation

        #region Lookup and Find and Count

        /// <summary>
        ///     Performs a simple lookup of one field from a table using the primary key.
        /// </summary>
        /// <param name="id">
        ///     The id (primary key) to search for
        /// </param>
        /// <param name="propertyName">
        ///     The property to find.
        /// </param>
        /// <param name="defaultValue">
        ///     The default value if the  id is not found
        /// </param>
        /// <returns>
        ///     The value within the specified property for the given id, or null if the id could not be found.
        /// </returns>
        public object Lookup(long? id, string propertyName, object defaultValue = null)
        {
            //Assume only 1 primary key column.
            var key = mTableSchema.PrimaryKey[0].ColumnName;
            // The id is pasted into the SQL text, so a null id yields "=" with nothing after it
            // and the query fails. The property name becomes a bracketed identifier.
            var sql = "SELECT " + propertyName.Enclose("[]") + " FROM " + mTableSchema.QualifiedName() + " WHERE " + key.Enclose("[]") + "=" + id;

            var queryCmd = new SqlCommand(sql, mDatabase.Connection);
            queryCmd.Transaction = mDatabase.CurrentTransaction;
            using (var reader = queryCmd.ExecuteReader())
            {
                if (reader.Read())
                {
                    var val = reader[propertyName];
                    // A database NULL is returned as null; only a missing row returns
                    // defaultValue.
                    if (val.GetType() == typeof(DBNull))
                        return null;
                    else
                        return val;
                }
                else
                    return defaultValue;
            }//using
        }//Lookup

        /// <summary>
        ///     Finds the id (primary key) for a given set of filters.  Returns null if no row matches.
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public long? GetId(params Filter[] filters)
        {
            try
            {
                // Only the first primary-key column is selected, so this suits single-column keys.
                var key = mTableSchema.PrimaryKey[0].ColumnName;
                var findCmd = zzGetFindCmd(filters, key.Enclose("[]"));
                findCmd.Transaction = mDatabase.CurrentTransaction;
                foreach (var filter in filters)
                    findCmd.Parameters[filter.Field].Value = filter.Value;

                //Execute command.
                using (var reader = findCmd.ExecuteReader())
                {
                    if (reader.Read())
                        return reader[key].ToInt64();
                    return null;
                }//using
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }//GetId

        /// <summary>
        ///     Finds the first model from the full view for a given set of filters.  Returns null if not found.
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public T FullFind(params Filter[] filters)
        {
            try
            {
                var findCmd = zzGetFindCmd(filters, "", "", true);
                findCmd.Transaction = mDatabase.CurrentTransaction;

                foreach (var filter in filters)
                    findCmd.Parameters[filter.Field].Value = filter.Value;

                //Execute command.
                using (var reader = findCmd.ExecuteReader())
                {
                    if (reader.Read())
                        return Read(reader);

                    return default(T);
                }//using
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }//Find

        public T Find(params Filter[] filters)
        {
            try
            {
                var findCmd = zzGetFindCmd(filters);
                findCmd.Transaction = mDatabase.CurrentTransaction;

                foreach (var filter in filters)
                    findCmd.Parameters[filter.Field].Value = filter.Value;

                //Execute command.
                using (var reader = findCmd.ExecuteReader())
                {
                    if (reader.Read())
                        return Read(reader);

                    return default(T);
                }//using
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }//Find

        private SqlCommand zzGetCountCmd(Filter[] filters)
        {
            string sql;

            var filterText = zzFilterText(filters);
            // Count commands are cached by filter text alone, since the SELECT is always the same.
            if (mCountCmds.ContainsKey(filterText))
                return mCountCmds[filterText];

            sql = "SELECT COUNT(*) AS Count FROM " + mTableSchema.QualifiedName() + ((filterText != "") ? " WHERE " + filterText : "");

            var command = new SqlCommand(sql, mDatabase.Connection);
            foreach (var filter in filters)
            {
                // Unlike find commands, count filters must name columns of the base table; any
                // other field throws here.
                var sqlParam = command.Parameters.Add(filter.Field, mTableSchema.Columns[filter.Field].DataType, mTableSchema.Columns[filter.Field].Length);
                sqlParam.IsNullable = true;
            }
            mCountCmds.Add(filterText, command);
            return command;
        }//zzGetCountCmd

        private SqlCommand zzGetFindCmd(Filter[] filters, string selectList = "", string orderBy = "", bool fullRead = false)
        {
            string sql = "";
            //Build the filter text.  Either fill this cached command from cache or build up a new one.
            var filterText = zzFilterText(filters);
            // The cache key combines filter text, view flag, select list and ordering so commands
            // differing in any of them are never shared. The filter values themselves are not part
            // of the key; they are set on each call.
            var cacheKey = filterText + "\t" + fullRead + "\t" + selectList + "\t" + orderBy;
            // Cached commands are shared and not cloned, so callers overwrite their parameter
            // values on every use; this cache is not safe to use from several threads at once.
            if (mFindCmds.ContainsKey(cacheKey))
                return mFindCmds[cacheKey];
            //Build the SQL
            sql = zzSelectSQL(selectList, fullRead) + ((filterText != "") ? " WHERE " + filterText : "") +
                ((orderBy != "") ? " ORDER BY " + orderBy : "");
            //Create the command and add to the cache
            var command = new SqlCommand(sql, mDatabase.Connection);
            //Add the paraneters to the command.
            foreach (var filter in filters)
            {
                SqlParameter sqlParam;
                // Fields not in the base table (for example view-only columns) take their type and
                // length from the filter itself.
                if (mTableSchema.Columns.Contains(filter.Field))
                    sqlParam = command.Parameters.Add(filter.Field, mTableSchema.Columns[filter.Field].DataType, mTableSchema.Columns[filter.Field].Length);
                else
                    sqlParam = command.Parameters.Add(filter.Field, filter.DataType, filter.Length);
                // Parameters are nullable so a null filter value can match NULL through the IS
                // NULL branch of the filter text.
                sqlParam.IsNullable = true;
            }//foreach

            //Add the command to the cache for future use
            mFindCmds.Add(cacheKey, command);
            return command;
        } //zzGetFindCmd

        private string zzFilterText(Filter[] filters)
        {
            List<string> text = new List<string>();
            //Build up our text string that will be added to the count and find commands.
            foreach (var filter in filters)
            {
                // Each filter becomes one parenthesised condition, all joined by AND; a field can
                // appear only once, since its parameter name is the field name.
                switch (filter.Operator)
                {
                    case Filter.FilterOperatorEnum.EqualTo:
                        // Equality also matches when both the column and the parameter are NULL,
                        // which plain = in SQL does not do.
                        text.Add("([" + filter.Field + "]=@" + filter.Field + " OR ([" + filter.Field + "] IS NULL AND @" + filter.Field +
                            " IS NULL))");
                        break;
                    case Filter.FilterOperatorEnum.NotEqualTo:
                        // Not-equal also treats a NULL column as different from a non-null value;
                        // a NULL value matches non-null columns only.
                        text.Add("([" + filter.Field + "]<>@" + filter.Field + " OR ([" + filter.Field + "] IS NULL AND @" + filter.Field +
                            " IS NOT NULL) OR ([" + filter.Field + "] IS NOT NULL AND @" + filter.Field + " IS NULL))");
                        break;
                    case Filter.FilterOperatorEnum.GreaterThan:
                        text.Add("([" + filter.Field + "]>@" + filter.Field + ")");
                        break;
                    case Filter.FilterOperatorEnum.LessThan:
                        text.Add("([" + filter.Field + "]<@" + filter.Field + ")");
                        break;
                    case Filter.FilterOperatorEnum.GreaterOrEqual:
                        text.Add("([" + filter.Field + "]>=@" + filter.Field + ")");
                        break;
                    case Filter.FilterOperatorEnum.LessOrEqual:
                        text.Add("([" + filter.Field + "]<=@" + filter.Field + ")");
                        break;
                } //switch
            } //foreach filter
            // No filters give an empty string, which makes callers omit the WHERE clause entirely.
            return string.Join(" AND ", text);
        }//zzFilterText

        /// <summary>
        ///     Gets the count of all records that match all the filter expressions.
        /// </summary>
        /// <returns>
        ///     The number of items that matched all the filter expressions (which is zero
        ///     if there are no records in the database).
        /// </returns>
        public virtual long Count()
        {
            return Count(new Filter[0]);
        } //Count

        public virtual long Count(params Filter[] filters)
        {
            try
            {
                var cmd = zzGetCountCmd(filters);
                cmd.Transaction = mDatabase.CurrentTransaction;

                // Add the parameter values from the array of values.
                foreach (var filter in filters)
                    cmd.Parameters[filter.Field].Value = filter.Value;
                // Get the row count.
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                        return reader[0].ToInt64();

                    return 0;
                }//using
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            } //try/catch
        } //Count

        public virtual List<T> FullQuery()
        {
            // An empty ordering adds no ORDER BY, so results come back in whatever order the
            // server chooses.
            return FullQuery(new Filter[0], "");
        }

        public virtual List<T> FullQuery(Filter filter, string orderBy)
        {
            return FullQuery(new Filter[] { filter }, orderBy);
        }

        public virtual List<T> FullQuery(Filter[] filters, string orderBy)
        {
            try
            {
                var retVal = new List<T>();

                var command = zzGetFindCmd(filters, "", orderBy ?? "", true);
                command.Transaction = mDatabase.CurrentTransaction;

                foreach (var filter in filters)
                    command.Parameters[filter.Field].Value = filter.Value;

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var val = Read(reader);
                        retVal.Add(val);
                    }
                }//using
                return retVal;

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }//try/catch
        }//FullQuery


        public virtual List<T> Query()
        {
            return Query(new Filter[0], "");
        }
        /// <summary>
        ///     Gets all the rows from the table with the given filter and returns them as a list.
        /// </summary>
        /// <returns></returns>
        public virtual List<T> Query(Filter filter, string orderBy)
        {
            return Query(new Filter[] { filter }, orderBy);
        }

        public virtual List<T> Query(Filter filter1, Filter filter2, Filter filter3, string orderBy)
        {
            return Query(new Filter[] { filter1, filter2, filter3 }, orderBy);
        }

        public virtual List<T> Query(Filter[] filters, string orderBy)
        {
            try
            {
                var retVal = new List<T>();

                var command = zzGetFindCmd(filters, "", orderBy ?? "", false);
                command.Transaction = mDatabase.CurrentTransaction;

                foreach (var filter in filters)
                    command.Parameters[filter.Field].Value = filter.Value;

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var val = Read(reader);
                        retVal.Add(val);
                    }
                }//using
                return retVal;

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }//try/catch
        }//Query

        #endregion Lookup and Find and Count

        #region Select SQL & Select Commands

        /// <summary>
        ///     Builds the select command for the base data set
        /// </summary>
        /// <returns>
        ///     An SQL Server command that selects all the rows from the underlying
        ///     view or table so that all columns are viewable
        /// </returns>
        protected virtual string zzSelectSQL(string selectList = "", bool fullRead = false)
        {
            // The view-based variant uses * unless a select list is given, so every view column is
            // mapped onto the model.
            if (fullRead)
            {
                if (selectList != "")
                    return "SELECT " + selectList + " FROM " + (mTableSchema.Schema + "View").Enclose("[]") + "." + mTableSchema.Name.Enclose("[]");

                return "SELECT * FROM " + (mTableSchema.Schema + "View").Enclose("[]") + "." + mTableSchema.Name.Enclose("[]");
            }
            else
            {
                // Without a select list, every schema column is listed explicitly instead of using
                // *, so the row shape matches the model.
                if (selectList == "")
                {
                    List<string> cols = new List<string>();
                    foreach (var c in mTableSchema.Columns)
                        cols.Add("[" + c.Name + "]");
                    selectList = string.Join(",", cols);
                }//if

                return "SELECT " + selectList + " FROM " + mTableSchema.QualifiedName();
            }//if
        } //zzSelectCmd

        #endregion Select SQL & Select Commands
    } //class ControllerBase
} //namespace BuyOut.Core.Controllers
