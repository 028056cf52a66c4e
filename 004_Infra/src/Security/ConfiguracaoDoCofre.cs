using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Infra.Security
{
    /// <summary>
    /// Cria, verifica e remove os certificados que o cofre usa: o certificado de KEK, que
    /// embrulha as chaves de cifragem dos certificados de aplicação, e o certificado de
    /// transporte. As chaves são RSA no provedor de software CNG.
    /// </summary>
    public class ConfiguracaoDoCofre
    {
        /// <summary>
        /// Key size in bits. With OAEP-SHA256 this allows 318-byte plaintexts, enough for the
        /// 64-byte content keys.
        /// </summary>
        const int tamanhoDaChave = 3072;

        /// <summary>
        /// StoreLocation do repositório de certificados em que o cofre lê e grava.
        /// </summary>
        readonly StoreLocation local;

        public ConfiguracaoDoCofre (StoreLocation local = StoreLocation.LocalMachine)
        {
            this.local = local;
        }

        /// <summary>
        /// Certificado de transporte, com chave não exportável, instalado no repositório.
        /// </summary>
        public string CriaChaveDeTransporte (int anosDeValidade = 5)
        {
            // The thumbprint, not this subject, identifies the certificate; the subject only helps
            // a person find it in the store.
            var assunto = string.Format("CN=SelleZa - Transporte de Certificados - {0} - {1:yyyy-MM-dd}",
                Environment.MachineName, DateTime.Now);

            // The private key cannot leave the provider and no backup is made, so losing this
            // store loses the key.
            using (var cert = criaCertificado(assunto, CngExportPolicies.None, anosDeValidade))
            {
                adicionaAoRepositorio(cert);
                return cert.Thumbprint;
            }
        }

        /// <summary>
        /// Certificado de KEK. Cria a chave, grava e confere o backup em PFX protegido por
        /// senha, apaga a chave criada e reinstala o certificado a partir do backup.
        /// </summary>
        public string CriaKek (string arquivoDoBackup, string senhaDoBackup)
        {
            if (string.IsNullOrWhiteSpace(arquivoDoBackup))
                throw new ArgumentException("Informe o arquivo do backup da chave mestra.");
            if (string.IsNullOrEmpty(senhaDoBackup))
                throw new ArgumentException("Informe a senha do backup da chave mestra.");
            // Refuses to overwrite an existing file, so an earlier KEK's backup is never lost.
            if (File.Exists(arquivoDoBackup))
                throw new IOException("O arquivo " + arquivoDoBackup + " já existe.");

            var assunto = string.Format("CN=SelleZa - Cofre de Certificados (KEK) - {0} - {1:yyyy-MM-dd}",
                Environment.MachineName, DateTime.Now);

            byte[] backup = null;
            string thumbprint;
            SituacaoDaChave situacao;
            try
            {
                // 1) cria a chave exportável, grava o PFX de recuperação, relê e confere o
                //    backup e testa a cifragem entre o certificado criado e o do backup.
                X509KeyStorageFlags flags;
                // Created exportable only so the PFX backup can be produced, with 30 years of
                // validity. This key is deleted further down.
                using (var cert = criaCertificado(assunto,
                    CngExportPolicies.AllowExport | CngExportPolicies.AllowPlaintextExport, 30))
                {
                    thumbprint = cert.Thumbprint;
                    backup = cert.Export(X509ContentType.Pfx, senhaDoBackup);
                    File.WriteAllBytes(arquivoDoBackup, backup);

                    var lidoDoArquivo = File.ReadAllBytes(arquivoDoBackup);
                    // Reread from disk to prove the file was written and opens with the password.
                    // EphemeralKeySet avoids persisting a second copy of the key while checking.
                    using (var doBackup = new X509Certificate2(lidoDoArquivo, senhaDoBackup,
                        X509KeyStorageFlags.EphemeralKeySet))
                    {
                        if (!doBackup.HasPrivateKey ||
                            !string.Equals(doBackup.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase))
                            throw new CryptographicException("O backup da chave mestra gravado não confere.");

                        // Encrypts with the new certificate's public key and decrypts with the
                        // backup's private key, proving the backup holds the matching key.
                        testaCifragem(cert, doBackup);
                    }
                    Array.Clear(lidoDoArquivo, 0, lidoDoArquivo.Length);

                    // 2) apaga a chave criada; o certificado é reinstalado a partir do backup
                    apagaChave(cert);
                }

                // MachineKeySet must match a LocalMachine store so the service account finds the
                // key. PersistKeySet keeps the key after the certificate object is disposed.
                flags = X509KeyStorageFlags.PersistKeySet | (local == StoreLocation.LocalMachine
                    ? X509KeyStorageFlags.MachineKeySet
                    : X509KeyStorageFlags.UserKeySet);

                using (var cert = new X509Certificate2(backup, senhaDoBackup, flags))
                    adicionaAoRepositorio(cert);
            }
            finally
            {
                // Clears only the bytes in memory; the backup file stays on disk.
                if (backup != null) Array.Clear(backup, 0, backup.Length);
            }

            // Runs after installation. On failure the certificate stays installed, and the message
            // points to the backup as still usable.
            situacao = VerificaChave(thumbprint, true);
            if (situacao != SituacaoDaChave.Ok)
                throw new CryptographicException("A chave mestra foi criada, mas a verificação falhou: " +
                    DescreveSituacao(situacao) + ". O backup em " + arquivoDoBackup + " continua válido.");

            return thumbprint;
        }

        /// <summary>
        /// Verifica se o certificado está instalado no repositório com a chave privada
        /// acessível num provedor CNG e, se pedido, sem permissão de exportação.
        /// </summary>
        public SituacaoDaChave VerificaChave (string thumbprint, bool exigeNaoExportavel = false)
        {
            var alvo = CofreDeCertificados.NormalizaThumbprint(thumbprint);
            if (string.IsNullOrEmpty(alvo))
                return SituacaoDaChave.NaoConfigurada;

            var store = new X509Store(StoreName.My, local);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);

                var encontrados = store.Certificates.Find(X509FindType.FindByThumbprint, alvo, false);
                if (encontrados.Count == 0)
                    return SituacaoDaChave.NaoInstalada;

                // When several certificates match, only the first is checked.
                using (var cert = encontrados[0])
                {
                    RSA rsa;
                    try
                    {
                        // Throws rather than returning null when the key container exists but
                        // cannot be opened; both outcomes map to the same situation.
                        rsa = cert.GetRSAPrivateKey();
                    }
                    catch (CryptographicException)
                    {
                        return SituacaoDaChave.SemAcessoAChavePrivada;
                    }

                    if (rsa == null)
                        return SituacaoDaChave.SemAcessoAChavePrivada;

                    using (rsa)
                    {
                        // Keys held by a provider that .NET does not surface as RSACng, such as an
                        // older CAPI one, are rejected here.
                        var rsaCng = rsa as RSACng;
                        if (rsaCng == null)
                            return SituacaoDaChave.ProvedorIncompativel;

                        // Only CngExportPolicies.None passes when non-exportability is required;
                        // any export flag fails.
                        if (exigeNaoExportavel && rsaCng.Key.ExportPolicy != CngExportPolicies.None)
                            return SituacaoDaChave.ProvedorIncompativel;

                        try
                        {
                            // Round trip with the same certificate's public and private keys,
                            // proving the private key actually works.
                            testaCifragem(cert, cert);
                        }
                        catch (CryptographicException)
                        {
                            return SituacaoDaChave.SemAcessoAChavePrivada;
                        }
                    }
                }

                return SituacaoDaChave.Ok;
            }
            catch (CryptographicException)
            {
                // Any other cryptographic failure, including opening the store, is reported as not
                // installed.
                return SituacaoDaChave.NaoInstalada;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Situação de uma chave no repositório.
        /// </summary>
        public enum SituacaoDaChave
        {
            /// <summary>Sem thumbprint informado.</summary>
            NaoConfigurada = 0,

            /// <summary>Thumbprint informado, mas sem certificado no repositório.</summary>
            NaoInstalada = 1,

            /// <summary>Instalada, mas sem a chave privada acessível.</summary>
            SemAcessoAChavePrivada = 2,

            /// <summary>
            /// Instalada, mas a chave privada não está num provedor CNG ou, quando exigido,
            /// é exportável.
            /// </summary>
            ProvedorIncompativel = 3,

            /// <summary>Presente, com a chave privada acessível.</summary>
            Ok = 4
        }

        /// <summary>
        /// Descreve a situação numa frase para a tela.
        /// </summary>
        public static string DescreveSituacao (SituacaoDaChave situacao)
        {
            switch (situacao)
            {
                case SituacaoDaChave.NaoConfigurada:
                    return "não configurada";
                case SituacaoDaChave.NaoInstalada:
                    return "configurada, mas não instalada neste servidor";
                case SituacaoDaChave.SemAcessoAChavePrivada:
                    return "instalada, mas a chave privada não está acessível";
                case SituacaoDaChave.ProvedorIncompativel:
                    return "instalada em provedor incompatível ou exportável (recrie ou reimporte pelo guia)";
                case SituacaoDaChave.Ok:
                    return "ok";
                default:
                    return situacao.ToString();
            }
        }

        /// <summary>
        /// Remove o certificado do repositório e exclui a chave do provedor de software.
        /// </summary>
        public void RemoveChave (string thumbprint)
        {
            var store = new X509Store(StoreName.My, local);
            try
            {
                // When no certificate matches, nothing is removed and no error is raised.
                store.Open(OpenFlags.ReadWrite);

                var encontrados = store.Certificates.Find(X509FindType.FindByThumbprint,
                    CofreDeCertificados.NormalizaThumbprint(thumbprint), false);

                var enumerator = encontrados.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    X509Certificate2 cert = enumerator.Current;
                    // apagaChave opens its own store handle to remove each certificate.
                    apagaChave(cert);
                }
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Cria um par RSA no provedor de software CNG, com a política de exportação informada,
        /// e um certificado assinado pelo próprio par (autoassinado).
        /// </summary>
        X509Certificate2 criaCertificado (string assunto, CngExportPolicies politicaDeExportacao, int anosDeValidade)
        {
            var parametros = new CngKeyCreationParameters
            {
                Provider = CngProvider.MicrosoftSoftwareKeyStorageProvider,
                ExportPolicy = politicaDeExportacao,
                KeyCreationOptions = local == StoreLocation.LocalMachine
                    ? CngKeyCreationOptions.MachineKey
                    : CngKeyCreationOptions.None,
                KeyUsage = CngKeyUsages.AllUsages
            };
            // The "Length" property is the key size in bits, as a 4-byte integer from
            // BitConverter.
            parametros.Parameters.Add(new CngProperty("Length", BitConverter.GetBytes(tamanhoDaChave),
                CngPropertyOptions.None));

            // A new GUID name per key, so a new container never collides with an existing one.
            var nomeDaChave = "SelleZa-" + Guid.NewGuid().ToString("N");

            using (var rsa = new RSACng(CngKey.Create(CngAlgorithm.Rsa, nomeDaChave, parametros)))
            {
                var requisicao = new CertificateRequest(assunto, rsa, HashAlgorithmName.SHA256,
                    RSASignaturePadding.Pkcs1);
                requisicao.CertificateExtensions.Add(new X509KeyUsageExtension(
                    X509KeyUsageFlags.DataEncipherment | X509KeyUsageFlags.KeyEncipherment, true));
                // Marks the certificate as not a certificate authority.
                requisicao.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));

                // NotBefore is set a day back, so the certificate is already valid on a machine
                // whose clock is slightly behind.
                return requisicao.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1),
                    DateTimeOffset.Now.AddYears(anosDeValidade));
            }
        }

        void adicionaAoRepositorio (X509Certificate2 certificado)
        {
            var store = new X509Store(StoreName.My, local);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificado);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Remove o certificado do repositório e, se a chave privada estiver no provedor de
        /// software CNG, exclui também a chave.
        /// </summary>
        void apagaChave (X509Certificate2 certificado)
        {
            string containerKeys = null;

            // The container name is read before removal, while the certificate still leads to its
            // key.
            using (var rsa = certificado.GetRSAPrivateKey() as RSACng)
            {
                if (rsa != null)
                    containerKeys = rsa.Key.KeyName;
            }

            var store = new X509Store(StoreName.My, local);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificado);
            }
            finally
            {
                store.Close();
            }

            if (string.IsNullOrEmpty(containerKeys))
                return;

            var opcoes = local == StoreLocation.LocalMachine
                ? CngKeyOpenOptions.MachineKey
                : CngKeyOpenOptions.None;

            // Returns quietly when the key is already gone, so repeated removals do not throw.
            if (!CngKey.Exists(containerKeys, CngProvider.MicrosoftSoftwareKeyStorageProvider, opcoes))
                return;

            using (var chave = CngKey.Open(containerKeys, CngProvider.MicrosoftSoftwareKeyStorageProvider,
                opcoes))
            {
                chave.Delete();
            }
        }

        /// <summary>
        /// Ida e volta assimétrica: cifra bytes aleatórios com a chave pública de um certificado
        /// e decifra com a chave privada do outro, conferindo o resultado.
        /// </summary>
        static void testaCifragem (X509Certificate2 publico, X509Certificate2 privado)
        {
            // 64 random bytes, the same size as a real content key.
            var bytes = CriptografiaAutenticada.GeraChave();
            try
            {
                byte[] embrulhada;
                using (var rsa = publico.GetRSAPublicKey())
                    embrulhada = rsa.Encrypt(bytes, RSAEncryptionPadding.OaepSHA256);

                using (var rsa = privado.GetRSAPrivateKey())
                {
                    var desembrulhada = rsa.Decrypt(embrulhada, RSAEncryptionPadding.OaepSHA256);
                    bool iguais = desembrulhada.Length == bytes.Length;
                    for (var i = 0; iguais && i < bytes.Length; i++)
                        iguais = bytes[i] == desembrulhada[i];
                    Array.Clear(desembrulhada, 0, desembrulhada.Length);

                    if (!iguais)
                        throw new CryptographicException("O teste de cifragem da chave falhou.");
                }
            }
            finally
            {
                Array.Clear(bytes, 0, bytes.Length);
            }
        }
    }
}
