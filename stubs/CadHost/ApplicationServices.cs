// Stand-in for the CAD host's application API (Bricscad.ApplicationServices): one document with
// its drawing, system variables, alerts and modal dialogs.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bricscad.EditorInput;
using CadHost;
using Teigha.DatabaseServices;

namespace Bricscad.ApplicationServices
{
    /// <summary>
    /// Holds the document locked until it is disposed.
    /// </summary>
    public class DocumentLock : IDisposable
    {
        private Document document;

        internal DocumentLock(Document document)
        {
            this.document = document;
            document.Locks++;
        }

        public void Dispose()
        {
            if (document != null) document.Locks--;
            document = null;
        }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }

        public string GlobalCommandName { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(database);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        /// <summary>
        /// The locks not yet disposed; LIST tells of them.
        /// </summary>
        internal int Locks { get; set; }

        public DocumentLock LockDocument() => new DocumentLock(this);

        public event CommandEventHandler CommandWillStart;

        internal void StartCommand(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));

        /// <summary>
        /// Queues the text as input; it runs once the current command has returned.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => Host.Send(command);
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }

        /// <summary>
        /// Nothing in this stub raises DocumentCreated; BricsCAD raises it when a drawing is
        /// created or opened.
        /// </summary>
        public event DocumentCollectionEventHandler DocumentCreated;
    }

    public static class Application
    {
        private static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["COLORTHEME"] = (short)1,
            ["PSOLHEIGHT"] = 80.0,
            ["PSOLWIDTH"] = 5.0,
            ["CMDNAMES"] = ""
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>
        /// INSUNITS is the drawing's; the others are kept by the host.
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "INSUNITS", StringComparison.OrdinalIgnoreCase)) return (short)DocumentManager.MdiActiveDocument.Database.Insunits;
            if (!variables.ContainsKey(name)) throw new ArgumentException("Unknown system variable " + name);
            return variables[name];
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (string.Equals(name, "INSUNITS", StringComparison.OrdinalIgnoreCase))
                DocumentManager.MdiActiveDocument.Database.Insunits = (UnitsValue)Convert.ToInt16(value);
            else
                variables[name] = value;
        }

        /// <summary>
        /// This stub writes the message to host output; BricsCAD shows a modal alert box.
        /// </summary>
        public static void ShowAlertDialog(string message) => Host.Print("\n[alert] " + message + "\n");

        public static DialogResult ShowModalDialog(Form form) => form.ShowDialog();
    }
}
