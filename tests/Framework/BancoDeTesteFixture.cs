using System;
using System.IO;
using DataAccess.Context;

namespace Tests.Framework
{
    /// <summary>
    /// Empties the test databases' folder and creates the databases of SelleZa.xml with
    /// CheckSchemas, once per run.
    /// </summary>
    public class BancoDeTesteFixture
    {
        public BancoDeTesteFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);
            Directory.CreateDirectory(pasta);
            AppDataContext.CheckSchemas();
        }
    }
}
