using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The tests share the registration globals, the registry and the machine-wide ClearImage key.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimpleRegister.Tests
{
    /// <summary>
    /// Gives each test a temporary folder and a log file, and removes afterwards the registry values,
    /// folders and files that the test and the library wrote for it. Test programs get names of
    /// their own (SRTest...), so their licence folders can be removed whole.
    /// </summary>
    public abstract class Sandbox : IDisposable
    {
        protected readonly string Temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "srtest-" + Guid.NewGuid().ToString("N"))).FullName;
        protected readonly string Log;
        private readonly List<string[]> values = new List<string[]>();
        private readonly List<string> keys = new List<string>();

        protected Sandbox()
        {
            Log = Path.Combine(Temp, "register.log");
            modRegister.LogFile = Log;
        }

        protected void SetSetting(string app, string name, string value)
        {
            string key = @"Software\" + app;
            if (Registry.CurrentUser.OpenSubKey(key) == null)
                keys.Add(key);
            values.Add(new[] { key + @"\Registration", name });
            using (RegistryKey registration = Registry.CurrentUser.CreateSubKey(key + @"\Registration"))
                registration.SetValue(name, value);
        }

        protected static string AppData(string app)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), app);
        }

        public virtual void Dispose()
        {
            foreach (string[] value in values)
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(value[0], true))
                    key?.DeleteValue(value[1], false);
            foreach (string key in keys)
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            foreach (string folder in Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SRTest*"))
                Directory.Delete(folder, true);
            Directory.Delete(Temp, true);
            modRegister.LogFile = "";
        }
    }
}
