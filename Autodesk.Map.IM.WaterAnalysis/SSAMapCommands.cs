/*
 * Adds a map command that starts an external analysis application and passes the current
 * document's database connection on its command line. The command first checks that the document
 * carries the required data model code. It then reads the install folder from the local-machine
 * registry and builds Oracle or SQLite arguments. Connection, password and user values are escaped
 * and wrapped in double quotes, and the Oracle password is encrypted first. Problems found before
 * launch are written to the map as messages, and uncaught exceptions other than cancellations open
 * the exception dialog.
 */
using Autodesk.Map.IM.CommandRegistry.API;
using Autodesk.Map.IM.CommandRegistry.API.Util;
using Autodesk.Map.IM.Data;
using Autodesk.Map.IM.Data.Provider.ConnectionIdentifier;
using Autodesk.Map.IM.Data.Util;
using Autodesk.Map.IM.ExceptionDialog;
using Autodesk.Map.IM.Forms;
using Autodesk.Map.IM.Map;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Autodesk.Map.IM.Exception;
using IMWaterAnalysisResources = Autodesk.Map.IM.WaterAnalysis.Properties.Resources;

namespace Autodesk.Map.IM.WaterAnalysis
{
    internal class SSAMapCommands : DocumentMapCommands
    {
        #region private fields
        public const string MapCommandLaunchSSA = "MapStartSSA";
        /// <summary>
        /// Data model code the document's connection must contain for the command to run.
        /// </summary>
        private const string WW_MAIN_DMCODE = "2.2.0";
        /// <summary>
        /// Map logic used only to write user-facing messages.
        /// </summary>
        private MapLogic map;
        /// <summary>
        /// Registry value name holding the install folder, which is joined with APP_NAME to form
        /// the executable path.
        /// </summary>
        private readonly string REG_KEY_LOCATION = "Location";
        private readonly string APP_NAME = "StormSanitary.exe";
        #endregion
        internal SSAMapCommands(Document document, MapLogic mapLogic) : base(document)
        {
            map = mapLogic;
        }

        #region Command Implements
        [TBCommand(MapCommandLaunchSSA, nameof(MapCommandLaunchSSA), TBCommandFlags.None, "{619A6EB6-E2E8-4DFF-BD2D-E11E3D3788C0}", MapCommandFlags.IgnoreBusy)]
        public void LaunchSSA(params object[] parameters)
        {
            #region Validated document
            // An unsuitable document ends the command with a message instead of an exception.
            if (!this.isValidDocument())
            {
                ShowMessageToUser(IMWaterAnalysisResources.WarnMessage_NotValidDocument);
                return;
            }
            #endregion

            #region Validate SSA installation and get the location
            string applicationLocation = getSSAApplicationPath();

            // The registry value can name a folder that no longer holds the executable, so the
            // file's existence is checked too.
            if (string.IsNullOrEmpty(applicationLocation) ||
                !File.Exists(applicationLocation))
            {
                ShowMessageToUser(IMWaterAnalysisResources.WarnMessage_SSANotInstall);
                return;
            }
            #endregion

            #region Generate command line parametes
            string connectionParameters = string.Empty;
            if (this.Document.Connection.Identifier is ConnectionIdentifier.Oracle)
            {
                connectionParameters = getOracleConnectionParameters(this.Document.Connection.TBSysConnection.Identifier as ConnectionIdentifier.Oracle);
            }
            else if (this.Document.Connection.Identifier is ConnectionIdentifier.SQLite)
            {
                connectionParameters = getSQLiteConnectionParameters(this.Document.Connection.Identifier as ConnectionIdentifier.SQLite);
            }
            else
            {
                // This is not a cancellation, so UnhandledException shows it in the exception
                // dialog.
                throw new ConnectionIdentiferException("Unknow connection identifier", this.Document.Connection.Identifier.DatabaseType);
            }
            #endregion

            //start command
            ProcessStartInfo startInfo = new ProcessStartInfo(applicationLocation) { Arguments = connectionParameters };
            // The process handle is released at once, and the launched application is neither
            // waited for nor tracked.
            Process.Start(startInfo)?.Dispose();
        }

        /// <summary>
        /// handling exception
        /// </summary>
        /// <param name="args"></param>
        protected override void UnhandledException(CommandRegistry.API.UnhandledExceptionEventArgs args)
        {
            // Cancellations are marked handled and nothing is shown to the user.
            if (args.Exception is Exception.OperationCanceledException)
            {
                args.Handled = true;
                return;
            }
            ExceptionDialog.Dialog.ShowExceptionDialog(args.Exception, true, false);
        }
        #endregion
     
        #region private methods

        private bool isValidDocument()
        {
            // Only the presence of the code as a key is checked.
            return this.Document.Connection.DataModelCodes.
                ContainsKey(new DMCodeNumber(WW_MAIN_DMCODE));
        }

        /// <summary>
        /// Gets software SSA application path from registry.
        /// </summary>
        /// <returns>SSA 13.2 installed location</returns>
        private string getSSAApplicationPath()
        {
            string installationLocation = string.Empty;

            // Tries the WOW6432Node path first, where 32-bit installs are recorded on 64-bit
            // Windows, then falls back to the plain Software path.
            RegistryKey installationRegistry = Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\Autodesk\\SSA\\R13.2");
            if (installationRegistry == null)
            {
                installationRegistry = Registry.LocalMachine.OpenSubKey("Software\\Autodesk\\SSA\\R13.2");
            }

            if (installationRegistry != null)
            {
                // A missing value gives null, which leaves the result empty, and the key is
                // disposed once the value has been read.
                string ssaLocation = installationRegistry.GetValue(REG_KEY_LOCATION)?.ToString();
                installationRegistry.Dispose();
                if (!string.IsNullOrEmpty(ssaLocation))
                {
                    // For example, a location of C:\Tools yields C:\Tools\ followed by APP_NAME,
                    // because Path.Combine adds the separator.
                    installationLocation = Path.Combine(ssaLocation, APP_NAME);
                }
            }
            // Returns an empty string when neither key or the Location value exists, and the
            // caller treats that as not installed.
            return installationLocation;
        }
        /// <summary>
        /// Shows the message to user.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ShowMessageToUser(string message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            // Messages does not accept any of the string combinations because it cuts the string in the specified char.
            // This code replaces some obvious characters in the messages.
            message = message.
                Replace("'", "\\'").
                Replace("\"", "\\\"").
                Replace("\r\n", string.Empty);
            map.WriteMessage(message);
        }
        /// <summary>
        /// Gets the oracle connection parameters.
        /// </summary>
        /// <param name="SysConnId">The connection identifier.</param>
        /// <returns></returns>
        private string getOracleConnectionParameters(ConnectionIdentifier.Oracle SysConnId)
        {
            // Only the encrypted password is placed on the command line.
            string encryptedPassword = Cryptography.Encrypt(SysConnId.Password);
            // Produces, for example, -db "Oracle" -conn "..." -p "..." -d "12" -u "name"; the
            // document id is inserted without escaping.
            string parameters = string.Format("-db \"{0}\" -conn \"{1}\" -p \"{2}\" -d \"{3}\" -u \"{4}\"",
                escapeArgument(SysConnId.DatabaseType), escapeArgument(SysConnId.SafeConnectionString), escapeArgument(encryptedPassword), this.Document.Id, escapeArgument(this.Document.Connection.TBSysConnection.SelectedUser.Name));

            // A job argument is appended only when jobs are enabled, a job is selected and its ID
            // is not -1.
            if (this.Document.Connection.IsJobEnabled
                && this.Document.Connection.Jobs != null
                && this.Document.Connection.Jobs.Selected != null)
            {
                long jId = this.Document.Connection.Jobs.Selected.ID;
                if (jId != -1)
                {
                    parameters += " -j \"";
                    parameters += jId;
                    parameters += "\"";
                }
            }
            return parameters;
        }

        /// <summary>
        /// Gets the sqlite connection parameters.
        /// </summary>
        /// <param name="connIdentifier">The connection identifier.</param>
        /// <returns></returns>
        private string getSQLiteConnectionParameters(ConnectionIdentifier.SQLite connIdentifier)
        {
            // SQLite gets only the database type and connection string, with no password, document
            // or user.
            return string.Format("-db \"{0}\" -conn \"{1}\"", escapeArgument(connIdentifier.DatabaseType), escapeArgument(connIdentifier.SafeConnectionString));
        }

        /// <summary>
        /// Escapes a value for use inside a double-quoted command line argument.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string escapeArgument(string value)
        {
            // Null becomes an empty string, and an empty string is returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value ?? string.Empty;
            StringBuilder builder = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                // Backslashes are only counted here, because how they are written depends on the
                // next character.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Follows Windows command-line parsing: a run of n backslashes before a quote
                // becomes 2n+1 so the quote stays literal, and elsewhere it is kept as is; for
                // example a\"b becomes a\\\"b.
                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                builder.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they do not escape the closing quote the caller
            // adds, turning C:\dir\ into C:\dir\\.
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }
        #endregion
    }
}
