// Stand-in for the AutoCAD .NET API: the application, its documents (document manager, locks, command execution) and system variables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The host application: the document manager, system variables and dialogs.</summary>
    public static class Application
    {
        private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "CMDECHO", (short)1 },
            { "FILEDIA", (short)1 },
            { "DBMOD", (short)0 },
            { "DWGTITLED", (short)0 },
            { "ANGBASE", 0.0 },
            { "ANGDIR", (short)0 },
            { "CLAYER", "0" },
            { "PICKFIRST", (short)1 },
            // The host product the stand-in is started as: ACAD_PRODUCT and ACAD_VERSION in the environment, else AutoCAD 2020.
            { "PRODUCT", Environment.GetEnvironmentVariable("ACAD_PRODUCT") ?? "AutoCAD" },
            { "ACADVER", Environment.GetEnvironmentVariable("ACAD_VERSION") ?? "23.1s (LMS Tech)" },
            { "MENUNAME", System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Application).Assembly.Location), "acad") },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static event EventHandler QuitWillStart;

        public static object GetSystemVariable(string name)
        {
            object value;
            if (name == null || !systemVariables.TryGetValue(name, out value))
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "Unknown system variable " + name);
            }
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "No system variable name");
            }
            // Any name is stored with any value here, so this call can add new variables, change
            // read-only ones such as DBMOD, DWGTITLED or ACADVER, and change a variable's type.
            // AutoCAD instead throws for an unknown or read-only variable, and for a value of the
            // wrong type.
            systemVariables[name] = value;
        }

        public static void ShowAlertDialog(string message)
        {
            MessageBox.Show(message, "AutoCAD");
        }

        public static DialogResult ShowModalDialog(Form formToShow)
        {
            // The form is shown with no owner window. AutoCAD's single-argument ShowModalDialog
            // instead parents it to the main application window.
            return formToShow.ShowDialog();
        }

        /// <summary>The object context menu extensions added; the stand-in has no right-click menu to show them in.</summary>
        internal static List<Windows.ContextMenuExtension> ObjectContextMenus { get; } = new List<Windows.ContextMenuExtension>();

        public static void AddObjectContextMenuExtension(RXClass runtimeClass, Windows.ContextMenuExtension extension)
        {
            // The runtimeClass argument is ignored, and the extension is only stored. AutoCAD
            // instead adds it to the right-click menu shown for objects of that class.
            ObjectContextMenus.Add(extension);
        }

        /// <summary>Quits the host: raises QuitWillStart, then closes every document.</summary>
        public static void Quit()
        {
            QuitWillStart?.Invoke(null, EventArgs.Empty);
            foreach (Document doc in DocumentManager.Cast<Document>().ToList())
            {
                doc.CloseAndDiscard();
            }
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public delegate void DocumentLockModeChangedEventHandler(object sender, DocumentLockModeChangedEventArgs e);

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    /// <summary>Names the document a document-collection event is about.</summary>
    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    /// <summary>Names the file of a document that was closed.</summary>
    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    /// <summary>A document was locked or unlocked, by a command or an explicit LockDocument.</summary>
    public class DocumentLockModeChangedEventArgs : EventArgs
    {
        internal DocumentLockModeChangedEventArgs(Document document, string globalCommandName)
        {
            Document = document;
            GlobalCommandName = globalCommandName;
        }

        public Document Document { get; }

        public string GlobalCommandName { get; }
    }

    /// <summary>Names the command a command event is about (upper case).</summary>
    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; }
    }

    /// <summary>The open documents, the active one and the document events.</summary>
    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;
        private int untitled;

        internal DocumentCollection()
        {
        }

        public event DocumentCollectionEventHandler DocumentCreateStarted;
        public event DocumentCollectionEventHandler DocumentCreated;
#pragma warning disable 67
        public event DocumentCollectionEventHandler DocumentCreationCanceled;
#pragma warning restore 67
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentDestroyedEventHandler DocumentDestroyed;
        public event DocumentLockModeChangedEventHandler DocumentLockModeChanged;

        public Document MdiActiveDocument
        {
            get { return active; }
            set
            {
                if (value == active)
                {
                    return;
                }
                if (value != null && !documents.Contains(value))
                {
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "The document is not open");
                }
                MakeCurrent(value);
                if (value != null)
                {
                    DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
                }
            }
        }

        /// <summary>Creates a new drawing (the template is not read) and makes it the active document.</summary>
        public Document Add(string templateFileName)
        {
            untitled++;
            Document doc = new Document(this, new Database(true, false), "Drawing" + untitled + ".dwg");
            DocumentCreateStarted?.Invoke(this, new DocumentCollectionEventArgs(doc));
            documents.Add(doc);
            MakeCurrent(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }

        public Document GetDocument(Database database)
        {
            return documents.FirstOrDefault(d => d.Database == database);
        }

        public IEnumerator GetEnumerator()
        {
            return documents.ToList().GetEnumerator();
        }

        private void MakeCurrent(Document doc)
        {
            active = doc;
            HostApplicationServices.WorkingDatabase = doc?.Database;
        }

        internal void OnLockModeChanged(Document doc, string globalCommandName)
        {
            DocumentLockModeChanged?.Invoke(this, new DocumentLockModeChangedEventArgs(doc, globalCommandName));
        }

        internal void Close(Document doc)
        {
            if (!documents.Contains(doc))
            {
                return;
            }
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            documents.Remove(doc);
            DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(doc.Name));
            doc.Database.Dispose();
            if (active == doc)
            {
                active = null;
                MdiActiveDocument = documents.LastOrDefault();
                if (active == null)
                {
                    MakeCurrent(null);
                }
            }
        }
    }

    /// <summary>Locks a document until disposed.</summary>
    public sealed class DocumentLock : IDisposable
    {
        private Document document;

        internal DocumentLock(Document document)
        {
            this.document = document;
            document.OnLockModeChanged();
        }

        public void Dispose()
        {
            if (document != null)
            {
                Document doc = document;
                document = null;
                doc.OnLockModeChanged();
            }
        }
    }

    /// <summary>An open drawing: its database, editor, window, locks and command line.</summary>
    public sealed class Document
    {
        private readonly DocumentCollection manager;
        private readonly Queue<KeyValuePair<string, bool>> pending = new Queue<KeyValuePair<string, bool>>();
        private readonly Dictionary<Type, object> commandObjects = new Dictionary<Type, object>();
        private string runningCommand;
        private bool executing;

        internal Document(DocumentCollection manager, Database database, string name)
        {
            this.manager = manager;
            Database = database;
            Name = name;
            Editor = new Editor(this);
            Window = new Windows.Window();
        }

        public event EventHandler ImpliedSelectionChanged;
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;

        public Database Database { get; }

        public Editor Editor { get; }

        public string Name { get; }

        public Windows.Window Window { get; }

        public DocumentLock LockDocument()
        {
            return new DocumentLock(this);
        }

        public void CloseAndDiscard()
        {
            manager.Close(this);
        }

        /// <summary>
        /// Runs command text: the first word names the command. A command that a loaded assembly declares with
        /// [CommandMethod] runs, else one of the host's own (HostCommands); any other only raises the command events.
        /// Lisp text is not evaluated. Text sent while a command runs is queued and runs after it.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (command == null || command.TrimStart().StartsWith("("))
            {
                return;
            }
            if (activate && manager.MdiActiveDocument != this)
            {
                manager.MdiActiveDocument = this;
            }
            pending.Enqueue(new KeyValuePair<string, bool>(command, echoCommand));
            if (executing)
            {
                return;
            }
            // The queued text runs synchronously inside this call, so the command has finished
            // before SendStringToExecute returns. In AutoCAD the call is asynchronous: the text
            // runs later, once the application is idle and the current command has ended.
            executing = true;
            try
            {
                while (pending.Count > 0)
                {
                    KeyValuePair<string, bool> next = pending.Dequeue();
                    RunCommand(next.Key, next.Value);
                }
            }
            finally
            {
                executing = false;
            }
        }

        internal void OnImpliedSelectionChanged()
        {
            ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised on lock and unlock, naming the running command (empty outside commands).</summary>
        internal void OnLockModeChanged()
        {
            manager.OnLockModeChanged(this, runningCommand ?? string.Empty);
        }

        private void RunCommand(string text, bool echo)
        {
            // Only the first word is used, and the rest of the text is dropped. AutoCAD instead
            // feeds each further space- or newline-separated item to the command's prompts as
            // input.
            string word = text.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            string name = word?.TrimStart('_', '.', '-', '\'').ToUpperInvariant();
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (echo)
            {
                Editor.WriteMessage("\nCommand: " + text.Trim() + "\n");
            }
            MethodInfo method = CommandRegistry.Find(name);
            Action<Document> hostCommand = method == null ? HostCommands.Find(name) : null;
            CommandEventArgs args = new CommandEventArgs(name);
            runningCommand = name;
            System.Exception failure = null;
            // Every command runs with its document locked, whatever CommandFlags its
            // [CommandMethod] gives. AutoCAD locks the document only for document-context
            // commands; a command flagged Session runs in the application context without that
            // lock.
            DocumentLock commandLock = LockDocument();
            try
            {
                CommandWillStart?.Invoke(this, args);
                if (method != null)
                {
                    object target = null;
                    if (!method.IsStatic && !commandObjects.TryGetValue(method.DeclaringType, out target))
                    {
                        target = Activator.CreateInstance(method.DeclaringType, true);
                        commandObjects[method.DeclaringType] = target;
                    }
                    try
                    {
                        method.Invoke(target, null);
                    }
                    catch (TargetInvocationException ex)
                    {
                        failure = ex.InnerException ?? ex;
                    }
                }
                else if (hostCommand != null)
                {
                    try
                    {
                        hostCommand(this);
                    }
                    catch (System.Exception ex)
                    {
                        failure = ex;
                    }
                }
            }
            finally
            {
                commandLock.Dispose();
                runningCommand = null;
            }
            if (failure == null)
            {
                CommandEnded?.Invoke(this, args);
                return;
            }
            Editor.WriteMessage("\n; error: " + failure.Message + "\n");
            if (failure is OperationCanceledException)
            {
                CommandCancelled?.Invoke(this, args);
            }
            else
            {
                CommandFailed?.Invoke(this, args);
            }
        }
    }

    /// <summary>Finds [CommandMethod] methods in the loaded assemblies that reference the host.</summary>
    internal static class CommandRegistry
    {
        private static readonly Dictionary<Assembly, List<KeyValuePair<string, MethodInfo>>> scanned =
            new Dictionary<Assembly, List<KeyValuePair<string, MethodInfo>>>();

        internal static MethodInfo Find(string globalName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                List<KeyValuePair<string, MethodInfo>> commands;
                if (!scanned.TryGetValue(assembly, out commands))
                {
                    commands = Scan(assembly);
                    scanned[assembly] = commands;
                }
                foreach (KeyValuePair<string, MethodInfo> command in commands)
                {
                    if (string.Equals(command.Key, globalName, StringComparison.OrdinalIgnoreCase))
                    {
                        return command.Value;
                    }
                }
            }
            return null;
        }

        private static List<KeyValuePair<string, MethodInfo>> Scan(Assembly assembly)
        {
            List<KeyValuePair<string, MethodInfo>> commands = new List<KeyValuePair<string, MethodInfo>>();
            Assembly host = typeof(CommandMethodAttribute).Assembly;
            if (assembly == host || assembly.IsDynamic || !assembly.GetReferencedAssemblies().Any(a => a.Name == host.GetName().Name))
            {
                return commands;
            }
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static
                | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            // Every type of the assembly is searched, whether or not any type has [CommandClass].
            // AutoCAD searches only the classes marked [CommandClass] when the assembly has any.
            foreach (Type type in types)
            {
                try
                {
                    foreach (MethodInfo method in type.GetMethods(all))
                    {
                        try
                        {
                            foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                            {
                                commands.Add(new KeyValuePair<string, MethodInfo>(attribute.GlobalName, method));
                            }
                        }
                        catch (System.Exception)
                        {
                            // A method whose signature names a type that cannot load here (e.g. WPF under Mono) is skipped.
                        }
                    }
                }
                catch (System.Exception)
                {
                    // As above, for a whole type.
                }
            }
            return commands;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>The core view of the host application; delegates to ApplicationServices.Application.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return ApplicationServices.Application.DocumentManager; }
        }

        public static event EventHandler QuitWillStart
        {
            add { ApplicationServices.Application.QuitWillStart += value; }
            remove { ApplicationServices.Application.QuitWillStart -= value; }
        }

        public static object GetSystemVariable(string name)
        {
            return ApplicationServices.Application.GetSystemVariable(name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            ApplicationServices.Application.SetSystemVariable(name, value);
        }

        public static void ShowAlertDialog(string message)
        {
            ApplicationServices.Application.ShowAlertDialog(message);
        }
    }
}
