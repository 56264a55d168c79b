using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Map.IM.CommandRegistry.API;
using Autodesk.Map.IM.Data;
using Autodesk.Map.IM.Data.Util;
using Autodesk.Map.IM.Forms;
using Autodesk.Map.IM.Map;
using Autodesk.Map.IM.WaterAnalysis;
using Microsoft.Win32;
using Xunit;
using UnhandledExceptionEventArgs = Autodesk.Map.IM.CommandRegistry.API.UnhandledExceptionEventArgs;

namespace Tests
{
    /// <summary>
    /// Tests of the water analysis plug-in: MapStartSSA as the host example runs it, and the plug-in in process.
    /// </summary>
    public class WaterAnalysisTests
    {
        /// <summary>
        /// Mono registry folders by what they hold: nothing, the SSA stand-in registered, and that with a WOW6432Node key to a folder without it.
        /// </summary>
        private static readonly Dictionary<string, Lazy<string>> registries = new Dictionary<string, Lazy<string>>
        {
            ["none"] = new Lazy<string>(NewFolder),
            ["native"] = new Lazy<string>(Register),
            ["wow"] = new Lazy<string>(() =>
            {
                string folder = Register();
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\WOW6432Node\\Autodesk\\SSA\\R13.2"))
                {
                    key.SetValue("Location", NewFolder());
                }
                return folder;
            }),
        };

        /// <summary>
        /// The application gets the arguments of the document's connection, each escaped.
        /// </summary>
        [Theory]
        [InlineData("Oracle", "User Id=a\"b;Password=tiger;Data Source=orcl\\", "42", "-db|Oracle|-conn|User Id=a\"b;Data Source=orcl\\|-p|{0}|-d|7|-u|scott|-j|42")]
        [InlineData("Oracle", "User Id=scott;Password=tiger", "-1", "-db|Oracle|-conn|User Id=scott|-p|{0}|-d|7|-u|scott")]
        [InlineData("SQLite", "Data Source=a.sqlite;Password=tiger", "42", "-db|SQLite|-conn|Data Source=a.sqlite")]
        public void MapStartSSA_StartsTheApplication(string type, string connectionString, string job, string expected)
        {
            string[] output = Run("native", type, connectionString, "7", "scott", job, "1.0.0", "2.2.0");
            Assert.Equal(string.Format(expected, Cryptography.Encrypt("tiger")).Split('|'), output);
        }

        /// <summary>
        /// A refused document or a missing application writes its message and starts nothing; an unknown database reaches the dialog.
        /// </summary>
        [Theory]
        [InlineData("native", "Oracle", "1.0.0", "This document is not a wastewater document.")]
        [InlineData("none", "Oracle", "2.2.0", "The SSA application is not installed.")]
        [InlineData("wow", "SQLite", "2.2.0", "The SSA application is not installed.")]
        [InlineData("native", "SqlServer", "2.2.0", "Autodesk.Map.IM.WaterAnalysis.ConnectionIdentiferException: Unknow connection identifier [Ok]")]
        public void MapStartSSA_Refuses(string registry, string type, string code, string message)
        {
            Assert.Equal(new[] { message }, Run(registry, type, "User Id=scott;Password=tiger", "7", "scott", "42", code));
        }

        /// <summary>
        /// OnLoad registers MapStartSSA, on the connection's map logic or a new one; OnUnload removes it.
        /// </summary>
        [Fact]
        public void OnLoad_RegistersMapStartSSA_OnUnloadRemovesIt()
        {
            TBConnection connection = new TBConnection();
            MapLogic map = MapLogicService.GetInstance().CreateMapLogic(null, connection);
            foreach (TBConnection loaded in new[] { connection, new TBConnection() })
            {
                WaterAnalysis plugIn = new WaterAnalysis { Document = new Document { Connection = loaded } };
                plugIn.OnLoad(null, EventArgs.Empty);
                Assert.True(DocumentMapCommands.Execute("MapStartSSA"));
                plugIn.OnUnload(null, EventArgs.Empty);
                Assert.False(DocumentMapCommands.Execute("MapStartSSA"));
                Assert.NotNull(loaded.GetMapLogic());
            }
            Assert.Same(map, connection.GetMapLogic());
        }

        /// <summary>
        /// A cancelled operation is handled and shows no dialog; any other exception shows it.
        /// </summary>
        [Fact]
        public void UnhandledException_HandlesCancelledOperationsWithoutDialog()
        {
            WaterAnalysis plugIn = new WaterAnalysis { Document = new Document { Connection = new TBConnection() } };
            plugIn.OnLoad(null, EventArgs.Empty);
            object commands = typeof(WaterAnalysis).GetField("commands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);
            MethodInfo unhandledException = commands.GetType().GetMethod("UnhandledException", BindingFlags.NonPublic | BindingFlags.Instance);
            plugIn.OnUnload(null, EventArgs.Empty);
            TextWriter console = Console.Out;
            StringWriter dialog = new StringWriter();
            Console.SetOut(dialog);
            try
            {
                UnhandledExceptionEventArgs cancelled = new UnhandledExceptionEventArgs(new Autodesk.Map.IM.Exception.OperationCanceledException("cancelled"));
                unhandledException.Invoke(commands, new object[] { cancelled });
                Assert.True(cancelled.Handled);
                Assert.Equal(string.Empty, dialog.ToString());
                unhandledException.Invoke(commands, new object[] { new UnhandledExceptionEventArgs(new InvalidOperationException("failed")) });
                Assert.StartsWith("System.InvalidOperationException: failed", dialog.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        /// <summary>
        /// Runs the host example under mono with the given registry and returns the lines that it and the application print.
        /// </summary>
        private static string[] Run(string registry, params string[] args)
        {
            return Mono(registries[registry].Value, "WaterAnalysisHost.exe", args).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Runs the SSA stand-in's /register in a new registry folder.
        /// </summary>
        private static string Register()
        {
            string folder = NewFolder();
            Mono(folder, "StormSanitary.exe", "/register");
            return folder;
        }

        /// <summary>
        /// Runs a program of the test's folder under mono and returns all that it and its children print.
        /// </summary>
        private static string Mono(string registry, string program, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Join(" ", new[] { program }.Concat(args).Select(arg => "'" + arg + "'")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Makes a new empty folder.
        /// </summary>
        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }
    }
}
