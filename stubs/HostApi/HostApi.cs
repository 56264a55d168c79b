// Stand-in for the API of the host program that loads document plug-ins, which can't be had here:
// only the namespaces, types and members that the water analysis plug-in and its host example call,
// working in memory and on the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Autodesk.Map.IM.Data;
using Autodesk.Map.IM.Data.Provider.ConnectionIdentifier;
using Autodesk.Map.IM.Data.Util;
using Autodesk.Map.IM.Forms;
using Autodesk.Map.IM.Map;

namespace Autodesk.Map.IM.Forms
{
    /// <summary>
    /// A document open in the host.
    /// </summary>
    public class Document
    {
        /// <summary>
        /// Gets or sets the document's id.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the connection the document works on.
        /// </summary>
        public TBConnection Connection { get; set; }
    }

    /// <summary>
    /// A plug-in that the host loads for one document.
    /// </summary>
    public class DocumentPlugIn
    {
        /// <summary>
        /// Gets or sets the document the plug-in is loaded for.
        /// </summary>
        public Document Document { get; set; }

        /// <summary>
        /// Called by the host when the plug-in is loaded.
        /// </summary>
        public virtual void OnLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called by the host when the plug-in is unloaded.
        /// </summary>
        public virtual void OnUnload(object sender, EventArgs e)
        {
        }
    }
}

namespace Autodesk.Map.IM.Data
{
    /// <summary>
    /// A connection to a database, and to its system connection.
    /// </summary>
    public class TBConnection
    {
        /// <summary>
        /// The map logic created for this connection, if any.
        /// </summary>
        internal MapLogic MapLogic;

        /// <summary>
        /// Gets or sets what the connection connects to.
        /// </summary>
        public ConnectionIdentifier Identifier { get; set; }

        /// <summary>
        /// Gets or sets the system connection.
        /// </summary>
        public TBConnection TBSysConnection { get; set; }

        /// <summary>
        /// Gets or sets the user logged in on this connection.
        /// </summary>
        public User SelectedUser { get; set; }

        /// <summary>
        /// Gets the data model codes of the database, each with its name.
        /// </summary>
        public Dictionary<DMCodeNumber, string> DataModelCodes { get; } = new Dictionary<DMCodeNumber, string>();

        /// <summary>
        /// Gets or sets a value indicating whether jobs are enabled.
        /// </summary>
        public bool IsJobEnabled { get; set; }

        /// <summary>
        /// Gets or sets the jobs of the connection.
        /// </summary>
        public Jobs Jobs { get; set; }

        /// <summary>
        /// Gets the map logic created for this connection, or null.
        /// </summary>
        public MapLogic GetMapLogic()
        {
            return this.MapLogic;
        }
    }

    /// <summary>
    /// A user of a system connection.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Gets or sets the user's name.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// The jobs of a connection.
    /// </summary>
    public class Jobs
    {
        /// <summary>
        /// Gets or sets the selected job.
        /// </summary>
        public Job Selected { get; set; }
    }

    /// <summary>
    /// A job.
    /// </summary>
    public class Job
    {
        /// <summary>
        /// Gets or sets the job's ID.
        /// </summary>
        public long ID { get; set; }
    }
}

namespace Autodesk.Map.IM.Data.Util
{
    /// <summary>
    /// A data model code, equal to every other with the same code.
    /// </summary>
    public class DMCodeNumber
    {
        /// <summary>
        /// The code, such as 2.2.0.
        /// </summary>
        private readonly string code;

        /// <summary>
        /// Initializes a new instance of the <see cref="DMCodeNumber"/> class.
        /// </summary>
        public DMCodeNumber(string code)
        {
            this.code = code;
        }

        /// <summary>
        /// Compares by the code.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DMCodeNumber other && this.code == other.code;
        }

        /// <summary>
        /// Hashes the code.
        /// </summary>
        public override int GetHashCode()
        {
            return this.code.GetHashCode();
        }
    }

    /// <summary>
    /// Encrypts texts such as passwords.
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// Encrypts the text with AES under the host's key, as base64.
        /// </summary>
        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(typeof(Cryptography).FullName));
                aes.IV = new byte[16];
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }
    }
}

namespace Autodesk.Map.IM.Data.Provider.ConnectionIdentifier
{
    /// <summary>
    /// What a connection connects to: the database type and the connection string.
    /// </summary>
    public class ConnectionIdentifier
    {
        /// <summary>
        /// The connection string's parts, each KEY=VALUE.
        /// </summary>
        private readonly string[] parts;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionIdentifier"/> class.
        /// </summary>
        public ConnectionIdentifier(string databaseType, string connectionString)
        {
            this.DatabaseType = databaseType;
            this.parts = connectionString.Split(';');
        }

        /// <summary>
        /// Gets the database type.
        /// </summary>
        public string DatabaseType { get; }

        /// <summary>
        /// Gets the connection string without its password.
        /// </summary>
        public string SafeConnectionString => string.Join(";", this.parts.Where(part => !this.IsPassword(part)));

        /// <summary>
        /// Gets the password of the connection string.
        /// </summary>
        protected string PasswordPart => this.parts.Where(this.IsPassword).Select(part => part.Substring(part.IndexOf('=') + 1)).FirstOrDefault();

        /// <summary>
        /// Tells whether a part of the connection string is the password.
        /// </summary>
        private bool IsPassword(string part)
        {
            return part.Split('=')[0].Trim().Equals("Password", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An Oracle database.
        /// </summary>
        public class Oracle : ConnectionIdentifier
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Oracle"/> class.
            /// </summary>
            public Oracle(string connectionString) : base("Oracle", connectionString)
            {
            }

            /// <summary>
            /// Gets the password.
            /// </summary>
            public string Password => this.PasswordPart;
        }

        /// <summary>
        /// A SQLite database.
        /// </summary>
        public class SQLite : ConnectionIdentifier
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="SQLite"/> class.
            /// </summary>
            public SQLite(string connectionString) : base("SQLite", connectionString)
            {
            }
        }
    }
}

namespace Autodesk.Map.IM.Map
{
    /// <summary>
    /// The logic of a map.
    /// </summary>
    public class MapLogic
    {
        /// <summary>
        /// Writes a message on the map's message line, here the console.
        /// </summary>
        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Creates map logic.
    /// </summary>
    public class MapLogicService
    {
        /// <summary>
        /// The one instance.
        /// </summary>
        private static readonly MapLogicService instance = new MapLogicService();

        /// <summary>
        /// Gets the one instance.
        /// </summary>
        public static MapLogicService GetInstance()
        {
            return MapLogicService.instance;
        }

        /// <summary>
        /// Creates the map logic of a connection, which the connection gives from then on.
        /// </summary>
        public MapLogic CreateMapLogic(object owner, TBConnection connection)
        {
            connection.MapLogic = new MapLogic();
            return connection.MapLogic;
        }
    }
}

namespace Autodesk.Map.IM.CommandRegistry.API
{
    /// <summary>
    /// The map commands of a document: methods marked with <see cref="TBCommandAttribute"/>.
    /// </summary>
    public class DocumentMapCommands
    {
        /// <summary>
        /// The registered commands by name, each with its object and method.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<DocumentMapCommands, MethodInfo>> commands = new Dictionary<string, KeyValuePair<DocumentMapCommands, MethodInfo>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentMapCommands"/> class.
        /// </summary>
        public DocumentMapCommands(Document document)
        {
            this.Document = document;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        public Document Document { get; }

        /// <summary>
        /// Runs a registered command with its parameters; an exception goes to its object's <see cref="UnhandledException"/>.
        /// </summary>
        /// <returns>false when no command has that name.</returns>
        public static bool Execute(string name, params object[] parameters)
        {
            if (!DocumentMapCommands.commands.TryGetValue(name, out KeyValuePair<DocumentMapCommands, MethodInfo> command))
            {
                return false;
            }
            try
            {
                command.Value.Invoke(command.Key, new object[] { parameters });
            }
            catch (TargetInvocationException e)
            {
                command.Key.UnhandledException(new UnhandledExceptionEventArgs(e.InnerException));
            }
            return true;
        }

        /// <summary>
        /// Registers every command of this object under its name.
        /// </summary>
        public void RegisterMapCommands()
        {
            foreach (MethodInfo method in this.GetType().GetMethods())
            {
                TBCommandAttribute attribute = method.GetCustomAttribute<TBCommandAttribute>();
                if (attribute != null)
                {
                    DocumentMapCommands.commands[attribute.Name] = new KeyValuePair<DocumentMapCommands, MethodInfo>(this, method);
                }
            }
        }

        /// <summary>
        /// Removes the commands of this object.
        /// </summary>
        public void UnRegisterMapCommands()
        {
            foreach (string name in DocumentMapCommands.commands.Where(command => command.Value.Key == this).Select(command => command.Key).ToList())
            {
                DocumentMapCommands.commands.Remove(name);
            }
        }

        /// <summary>
        /// Handles an exception thrown by a command.
        /// </summary>
        protected virtual void UnhandledException(UnhandledExceptionEventArgs args)
        {
        }
    }

    /// <summary>
    /// An exception thrown by a command.
    /// </summary>
    public class UnhandledExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnhandledExceptionEventArgs"/> class.
        /// </summary>
        public UnhandledExceptionEventArgs(System.Exception exception)
        {
            this.Exception = exception;
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        public System.Exception Exception { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the exception was handled.
        /// </summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Marks a method as a command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class TBCommandAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TBCommandAttribute"/> class.
        /// </summary>
        public TBCommandAttribute(string name, string displayName, TBCommandFlags flags, string guid, Util.MapCommandFlags mapFlags)
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the name the command is registered under.
        /// </summary>
        public string Name { get; }
    }

    /// <summary>
    /// Flags of a command.
    /// </summary>
    public enum TBCommandFlags
    {
        None
    }
}

namespace Autodesk.Map.IM.CommandRegistry.API.Util
{
    /// <summary>
    /// Flags of a map command.
    /// </summary>
    public enum MapCommandFlags
    {
        IgnoreBusy
    }
}

namespace Autodesk.Map.IM.Exception
{
    /// <summary>
    /// The answers of the exception dialog.
    /// </summary>
    public enum Response
    {
        Ok
    }

    /// <summary>
    /// Base of the host's exceptions.
    /// </summary>
    [Serializable]
    public class IndustryModelException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IndustryModelException"/> class.
        /// </summary>
        public IndustryModelException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndustryModelException"/> class with a specified error message and inner exception.
        /// </summary>
        public IndustryModelException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndustryModelException"/> class with serialized data.
        /// </summary>
        protected IndustryModelException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Gets the answer that the exception dialog always gives for this exception, or null.
        /// </summary>
        protected internal virtual Response? FixedResponse => null;
    }

    /// <summary>
    /// Thrown when the user cancels an operation.
    /// </summary>
    [Serializable]
    public class OperationCanceledException : IndustryModelException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationCanceledException"/> class.
        /// </summary>
        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Map.IM.ExceptionDialog
{
    /// <summary>
    /// The host's exception dialog, here on the console.
    /// </summary>
    public static class Dialog
    {
        /// <summary>
        /// Shows the exception's type and message, with the answer: its fixed response where it has one.
        /// </summary>
        public static void ShowExceptionDialog(System.Exception exception, bool showDetails, bool allowContinue)
        {
            Exception.Response? response = (exception as Exception.IndustryModelException)?.FixedResponse;
            Console.WriteLine("{0}: {1} [{2}]", exception.GetType().FullName, exception.Message, response?.ToString() ?? "no fixed response");
        }
    }
}
