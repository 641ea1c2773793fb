// Stand-in for the CAD host's runtime API (Teigha.Runtime): command registration, the plug-in
// entry point and class information.
using System;

namespace Teigha.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        Session = 0x200000
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }

        public string GlobalName { get; }

        public CommandFlags Flags { get; }
    }

    public class RXClass
    {
        private RXClass(Type type) { Type = type; }

        internal Type Type { get; }

        /// <summary>
        /// Each call gives a new wrapper here, whereas the host returns its one registered runtime
        /// class for the type.
        /// </summary>
        public static RXClass GetClass(Type type) => new RXClass(type);

        public bool IsDerivedFrom(RXClass other) => other.Type.IsAssignableFrom(Type);
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}
