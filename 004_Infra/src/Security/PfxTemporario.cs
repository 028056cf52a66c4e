using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Infra.Security
{
    /// <summary>
    /// Writes a PFX to a temporary file, readable only by its owner, for a component that takes a
    /// certificate by path; Dispose overwrites and deletes the file.
    /// </summary>
    public sealed class PfxTemporario : IDisposable
    {
        public string Caminho { get; private set; }

        public PfxTemporario(byte[] pfx)
        {
            if (pfx == null || pfx.Length == 0) throw new ArgumentException("PFX não informado!");
            Caminho = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
            using (var arquivo = new FileStream(Caminho, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                arquivo.Write(pfx, 0, pfx.Length);
        }

        public void Dispose()
        {
            if (Caminho == null) return;
            if (File.Exists(Caminho))
            {
                File.WriteAllBytes(Caminho, new byte[new FileInfo(Caminho).Length]);
                File.Delete(Caminho);
            }
            Caminho = null;
        }
    }

    /// <summary>
    /// Removes from the current user's and the machine's personal stores the certificate that a
    /// component imported while using it. Dispose retries each failed removal until the given time
    /// has passed; what still fails is left in <see cref="Falhas"/> for the caller to log.
    /// </summary>
    public sealed class LimpezaDeCertificadoImportado : IDisposable
    {
        readonly string thumbprint;
        readonly TimeSpan tempoMaximo;
        public List<string> Falhas { get; } = new List<string>();

        public LimpezaDeCertificadoImportado(string thumbprint, TimeSpan tempoMaximo)
        {
            this.thumbprint = thumbprint;
            this.tempoMaximo = tempoMaximo;
        }

        public void Dispose()
        {
            if (string.IsNullOrWhiteSpace(thumbprint)) return;
            var limite = DateTime.UtcNow + tempoMaximo;
            foreach (var local in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                if (!contem(local)) continue;
                while (true)
                {
                    try
                    {
                        using (var store = new X509Store(StoreName.My, local))
                        {
                            store.Open(OpenFlags.ReadWrite);
                            foreach (var certificado in store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false))
                                store.Remove(certificado);
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        if (DateTime.UtcNow >= limite)
                        {
                            Falhas.Add(local + ": " + e.Message);
                            break;
                        }
                        Thread.Sleep(500);
                    }
                }
            }
        }

        bool contem(StoreLocation local)
        {
            // A store that cannot be opened for reading holds nothing to remove.
            try
            {
                using (var store = new X509Store(StoreName.My, local))
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).Count > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
