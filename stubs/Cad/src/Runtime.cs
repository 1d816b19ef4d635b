// CAD host stand-in: runtime types (command attribute, CAD exception, class names).
#if AUTOCAD
namespace Autodesk.AutoCAD.Runtime
#else
namespace ZwSoft.ZwCAD.Runtime
#endif
{
    /// <summary>Marks a public method as a command; the host runs it when its name is typed.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    /// <summary>An error the CAD engine reports; the message is its status name (eWasErased, ...).</summary>
    public class Exception : System.Exception
    {
        public Exception(string status) : base(status) { }
    }

    public class RXObject : DisposableWrapper { }

    public class RXClass : RXObject
    {
        internal RXClass(string name) { Name = name; }
        public string Name { get; }
    }

    public class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            DeleteUnmanagedObject();
        }
        protected virtual void DeleteUnmanagedObject() { }
    }
}

// Namespaces that 001 imports and uses nothing of: one type each, so that the imports resolve.
#if AUTOCAD
namespace Autodesk.AutoCAD.GraphicsSystem
#else
namespace ZwSoft.ZwCAD.GraphicsSystem
#endif
{
    public class Manager { }
}
#if AUTOCAD
namespace Autodesk.AutoCAD.Internal
#else
namespace ZwSoft.ZwCAD.Internal
#endif
{
    public static class Utils { }
}
