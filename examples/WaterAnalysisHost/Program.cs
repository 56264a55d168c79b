using System;
using System.Linq;
using Autodesk.Map.IM.CommandRegistry.API;
using Autodesk.Map.IM.Data;
using Autodesk.Map.IM.Data.Provider.ConnectionIdentifier;
using Autodesk.Map.IM.Data.Util;
using Autodesk.Map.IM.Forms;
using Autodesk.Map.IM.WaterAnalysis;

namespace WaterAnalysisHost
{
    /// <summary>
    /// The host's part: opens a document, loads the water analysis plug-in for it, runs MapStartSSA and unloads it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs MapStartSSA on the document that the arguments describe.
        /// </summary>
        /// <param name="args">TYPE CONNECTIONSTRING DOCUMENTID USER JOB [DMCODE...]; JOB is - for disabled jobs.</param>
        public static void Main(string[] args)
        {
            ConnectionIdentifier identifier = args[0] == "Oracle" ? new ConnectionIdentifier.Oracle(args[1])
                : args[0] == "SQLite" ? new ConnectionIdentifier.SQLite(args[1])
                : new ConnectionIdentifier(args[0], args[1]);
            TBConnection connection = new TBConnection
            {
                Identifier = identifier,
                TBSysConnection = new TBConnection { Identifier = identifier, SelectedUser = new User { Name = args[3] } },
                IsJobEnabled = args[4] != "-",
                Jobs = args[4] == "-" ? null : new Jobs { Selected = new Job { ID = long.Parse(args[4]) } }
            };
            foreach (string code in args.Skip(5))
            {
                connection.DataModelCodes.Add(new DMCodeNumber(code), code);
            }
            WaterAnalysis plugIn = new WaterAnalysis { Document = new Document { Id = long.Parse(args[2]), Connection = connection } };
            plugIn.OnLoad(plugIn, EventArgs.Empty);
            DocumentMapCommands.Execute("MapStartSSA");
            plugIn.OnUnload(plugIn, EventArgs.Empty);
        }
    }
}
