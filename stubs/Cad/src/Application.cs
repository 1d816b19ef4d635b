// CAD host stand-in: the application, its documents and the host program itself.
//   mono ZwCad.exe PLUGIN.dll [PLUGIN2.dll ...] [--open FILE]   (AutoCad.exe for the AutoCAD flavour)
// loads the plug-ins, opens a new (or the given) drawing, then reads standard input: a line naming a
// command runs it and its prompts read the following lines; LIST prints the model space; SAVE FILE
// writes the drawing in the stand-in's own text format, which Database.ReadDwgFile reads back.
using System.IO;
using System.Reflection;
#if AUTOCAD
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => ApplicationServices.Application.DocumentManager;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
#else
namespace ZwSoft.ZwCAD.ApplicationServices
#endif
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static void UpdateScreen() { }
        /// <summary>The host signs no one in, so ONLINEUSERID is empty; other names are unknown.</summary>
        public static object GetSystemVariable(string name) =>
            name.Equals("ONLINEUSERID", StringComparison.OrdinalIgnoreCase) ? "" : throw new Runtime.Exception("eInvalidInput");
        /// <summary>The host has no screen: the alert is written to the command line.</summary>
        public static void ShowAlertDialog(string message) => Console.WriteLine(message);
    }

    public class DocumentCollection
    {
        /// <summary>The drawing the user works in; null while none is open.</summary>
        public Document MdiActiveDocument { get; private set; }

        /// <summary>Opens a new, empty drawing and makes it the active one.</summary>
        public Document Add(string templateFileName) => Activate(new Database(true, false), "Drawing1");

        /// <summary>Opens a drawing file and makes it the active one.</summary>
        public Document Open(string fileName)
        {
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, FileShare.Read, true, null);
            return Activate(db, fileName);
        }

        Document Activate(Database db, string name) => MdiActiveDocument = new Document(db, name);
    }

    public class Document : DisposableWrapper
    {
        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;
        public Windows.Window Window { get; } = new Windows.Window();
        public DocumentLock LockDocument() => new DocumentLock();
        public event CommandEventHandler CommandEnded;
        internal void EndCommand() => CommandEnded?.Invoke(this, new CommandEventArgs());
    }

    // The plug-ins' handlers read nothing of the events' arguments, so these carry nothing.
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
    public class CommandEventArgs : EventArgs { }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    static class Host
    {
        static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static readonly List<string> pluginFolders = new List<string>();

        [STAThread]
        static int Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => pluginFolders
                .Select(d => Path.Combine(d, new AssemblyName(e.Name).Name + ".dll")).Where(File.Exists)
                .Select(Assembly.LoadFrom).FirstOrDefault();
            string open = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--open") { open = args[++i]; continue; }
                pluginFolders.Add(Path.GetDirectoryName(Path.GetFullPath(args[i])));
                Load(Assembly.LoadFrom(args[i]));
            }
            Document doc = open == null ? Application.DocumentManager.Add(null) : Application.DocumentManager.Open(open);
            Console.WriteLine("Drawing " + doc.Name + " open; commands: " + string.Join(", ", commands.Keys.Concat(new[] { "LIST", "SAVE FILE" })));

            string line;
            while (true)
            {
                Console.Write("Command: ");
                if ((line = Console.In.ReadLine()) == null) break;
                line = line.Trim();
                if (Console.IsInputRedirected) Console.WriteLine(line);
                if (line == "") continue;
                string[] words = line.Split(new[] { ' ' }, 2);
                try
                {
                    if (words[0].Equals("LIST", StringComparison.OrdinalIgnoreCase)) DrawingFile.WriteModelSpace(doc.Database, Console.Out);
                    else if (words[0].Equals("SAVE", StringComparison.OrdinalIgnoreCase)) DrawingFile.Save(doc.Database, words[1].Trim());
                    else if (commands.TryGetValue(line, out MethodInfo m)) Run(m);
                    else Console.WriteLine("Unknown command \"" + line + "\".");
                }
                catch (Exception ex)
                {
                    while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    Console.WriteLine("\n; error: " + ex.GetType().Name + ": " + ex.Message);
                }
            }
            return 0;
        }

        static void Load(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            foreach (Type t in types)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                {
                    // Under Mono a method whose signature names a WPF type can't be read: it is left out.
                    try
                    {
                        foreach (CommandMethodAttribute a in m.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                            commands[a.GlobalName] = m;
                    }
                    catch (System.IO.FileNotFoundException) { }
                }
        }

        /// <summary>As the real host does, an instance command's class is created once per drawing.</summary>
        static void Run(MethodInfo m)
        {
            object target = null;
            if (!m.IsStatic && !instances.TryGetValue(m.DeclaringType, out target))
                instances[m.DeclaringType] = target = Activator.CreateInstance(m.DeclaringType);
            m.Invoke(target, null);
            Application.DocumentManager.MdiActiveDocument?.EndCommand();
        }
    }
}

#if AUTOCAD
namespace Autodesk.AutoCAD.Windows
#else
namespace ZwSoft.ZwCAD.Windows
#endif
{
    /// <summary>A document's window; the host has no screen, so focusing it does nothing.</summary>
    public class Window
    {
        public void Focus() { }
    }
}
