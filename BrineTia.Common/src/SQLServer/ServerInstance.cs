using System;

namespace BrineTia.Common.SQLServer {
    /// <summary>
    /// Represents a SQL Server instance on the network.
    /// </summary>
    public class ServerInstance {

        #region DOCProperties

        /// <summary>
        /// Name of the internally hosted server.
        /// </summary>
        public String ServerName { get; set; } = "";

        /// <summary>
        /// Name of the instance that is being hosted.
        /// </summary>
        public String InstanceName {
            get { return mInstanceName; }
            // The default instance is stored as an empty name, so FullName becomes the bare server
            // name. The comparison follows the current culture. A null value throws
            // NullReferenceException.
            set {
                if (value.Equals("MSSQLSERVER", StringComparison.CurrentCultureIgnoreCase))
                    mInstanceName = "";
                else
                    mInstanceName = value;
            }
        }

        /// <summary>
        /// Full name of the server instance.
        /// </summary>
        public String FullName {
            get {
                // Example: server "DB01" with instance "SQLEXPRESS" gives "DB01\SQLEXPRESS". With
                // instance "MSSQLSERVER" it gives just "DB01".
                if (InstanceName == "")
                    return ServerName;
                else
                    return ServerName + @"\" + InstanceName;
            }
        }
        
        #endregion DOCProperties
        
        #region DOCMethods

        public ServerInstance(String serverName, String instanceName) {
            ServerName = serverName;
            InstanceName = instanceName;
        }

        /// <summary>
        /// Returns the full name of the server instance as a string.
        /// </summary>
        /// <returns>Full name of the server instance.</returns>
        public override string ToString() {
            return FullName;
        }
        #endregion DOCMethods

        #region DOCMembers

        /// <summary>
        /// Internal storage so the value can be overridden.
        /// </summary>
        private String mInstanceName = "";

        #endregion DOCMembers



    }

}
