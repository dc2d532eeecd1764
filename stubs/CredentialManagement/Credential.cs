// Stand-in for CredentialManagement (the Windows credential store, not available here). Each
// credential is kept as one file, named after its target, in a folder of the user's local
// application data.
using System;
using System.IO;
using System.Text;

namespace CredentialManagement
{
    /// <summary>
    /// Each file is named by the Base64 of "Type:Target", with '/' changed to '_'. Load and Delete
    /// return false when there is no file, Save always returns true, and PersistanceType is
    /// ignored.
    /// </summary>
    public enum CredentialType
    {
        Generic = 1
    }

    public enum PersistanceType
    {
        Session = 1,
        LocalComputer = 2,
        Enterprise = 3
    }

    public class Credential
    {
        public string Target { get; set; }
        public string Password { get; set; }
        public CredentialType Type { get; set; } = CredentialType.Generic;
        public PersistanceType PersistanceType { get; set; } = PersistanceType.LocalComputer;

        private string FilePath
        {
            get
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CredentialStore");
                Directory.CreateDirectory(dir);
                var name = Convert.ToBase64String(Encoding.UTF8.GetBytes(Type + ":" + Target)).Replace('/', '_');
                return Path.Combine(dir, name);
            }
        }

        public bool Exists()
        {
            return File.Exists(FilePath);
        }

        public bool Load()
        {
            if (!Exists())
                return false;
            Password = File.ReadAllText(FilePath, Encoding.UTF8);
            return true;
        }

        public bool Save()
        {
            File.WriteAllText(FilePath, Password ?? "", Encoding.UTF8);
            return true;
        }

        public bool Delete()
        {
            if (!Exists())
                return false;
            File.Delete(FilePath);
            return true;
        }
    }
}
