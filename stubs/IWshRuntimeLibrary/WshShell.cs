// Stand-in for the Windows Script Host object library (IWshRuntimeLibrary interop), written from this program's calls.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The Windows Script Host shell object also offers Run, RegRead, RegWrite,
    /// ExpandEnvironmentStrings, SpecialFolders and more; this stub declares only CreateShortcut.
    /// </summary>
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    /// <summary>
    /// The Windows Script Host shortcut also has Arguments, WorkingDirectory, Hotkey, WindowStyle,
    /// FullName, RelativePath and Load; this stub has only these four members.
    /// </summary>
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Description { get; set; }

        string IconLocation { get; set; }

        void Save();
    }

    /// <summary>
    /// The shell object "WScript.Shell" through late binding; where Windows Script Host is missing
    /// the constructor throws.
    /// </summary>
    public class WshShellClass : WshShell
    {
        private readonly object shell;

        public WshShellClass()
        {
            this.shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
        }

        public object CreateShortcut(string PathLink)
        {
            return new Shortcut(Invoke(this.shell, "CreateShortcut", BindingFlags.InvokeMethod, PathLink));
        }

        private static object Invoke(object target, string name, BindingFlags flags, params object[] args)
        {
            return target.GetType().InvokeMember(name, flags, null, target, args);
        }

        private class Shortcut : IWshShortcut
        {
            private readonly object link;

            public Shortcut(object link)
            {
                this.link = link;
            }

            public string TargetPath
            {
                get { return (string)Invoke(this.link, "TargetPath", BindingFlags.GetProperty); }
                set { Invoke(this.link, "TargetPath", BindingFlags.SetProperty, value); }
            }

            public string Description
            {
                get { return (string)Invoke(this.link, "Description", BindingFlags.GetProperty); }
                set { Invoke(this.link, "Description", BindingFlags.SetProperty, value); }
            }

            public string IconLocation
            {
                get { return (string)Invoke(this.link, "IconLocation", BindingFlags.GetProperty); }
                set { Invoke(this.link, "IconLocation", BindingFlags.SetProperty, value); }
            }

            public void Save()
            {
                Invoke(this.link, "Save", BindingFlags.InvokeMethod);
            }
        }
    }
}
