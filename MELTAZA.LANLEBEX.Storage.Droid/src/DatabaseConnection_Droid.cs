/*
 * Supplies the Android file path for the database that the shared base connection class opens;
 * both constructors only pass their arguments on to that base class.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using System.IO;

namespace MELTAZA.LANLEBEX.Storage.Droid
{
    public class DatabaseConnection_Droid
        : Core.BaseDatabaseConnection
    {
        #region constructors

        public DatabaseConnection_Droid()
            : base()
        {
        }

        /// <summary>
        /// Tells the SimpleIoc container to build the connection with this constructor, so it gets
        /// the security service instead of using the parameterless one.
        /// </summary>
        [PreferredConstructor]
        public DatabaseConnection_Droid(Core.IDatabaseSecurityService databaseSecurityService)
            : base(databaseSecurityService)
        {
        }

        #endregion constructors
        #region method overrides

        protected override string ComposePathInternal(string databaseName)
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // For example, the name "notes" becomes "notes.db3" inside the app's personal folder.
            return Path.Combine(documentsPath, $"{databaseName}.db3");
        }

        #endregion method overrides
    }
}
