using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Infra.Security
{
    /// <summary>
    /// Cofre de certificados digitais de aplicações, guardados criptografados.
    ///
    /// Cada certificado é cifrado com uma chave nova gerada para aquele certificado, e essa
    /// chave é embrulhada (RSA-OAEP) com o certificado de KEK instalado no repositório de
    /// certificados do Windows desta máquina. Só quem tem a chave privada do KEK consegue
    /// desembrulhar a chave e abrir o certificado. O thumbprint do certificado guardado
    /// entra como dado associado na autenticação do conteúdo cifrado.
    /// </summary>
    public class CofreDeCertificados
    {
        /// <summary>
        /// Thumbprint (SHA-1) do certificado de KEK atual. Os conteúdos cifrados guardam o
        /// thumbprint do KEK com que foram cifrados; é por ele que sabemos qual certificado de
        /// KEK – atual ou anterior, durante uma rotação – usar ao ler.
        /// </summary>
        readonly string thumbprintKekAtual;

        /// <summary>
        /// Repositório do Windows (LocalMachine ou CurrentUser) onde está o certificado de KEK.
        /// </summary>
        readonly StoreLocation local;

        /// <summary>
        /// Thumbprint do certificado de KEK atual, normalizado (apenas dígitos hexadecimais
        /// em maiúsculas).
        /// </summary>
        public string ThumbprintKekAtual { get { return thumbprintKekAtual; } }

        /// <exception cref="Exception">
        /// O thumbprint da chave mestra (KEK) não foi informado.
        /// </exception>
        public CofreDeCertificados (string thumbprintKekAtual,
            StoreLocation local = StoreLocation.LocalMachine)
        {
            this.local = local;
            // Checked before normalizing, so null, empty or blank input is rejected here and never
            // reaches normalizaThumbprint.
            if (string.IsNullOrWhiteSpace(thumbprintKekAtual))
                throw new Exception("O cofre de certificados não está configurado no servidor (chave mestra/KEK não informada). Contate o suporte.");

            // Stored normalized so that IsKekAtual and the ThumbprintKek written into each
            // ConteudoCifrado compare in one format.
            this.thumbprintKekAtual = normalizaThumbprint(thumbprintKekAtual);
        }

        /// <summary>
        /// Conteúdo criptografado de um certificado, pronto para guardar.
        /// </summary>
        public class ConteudoCifrado
        {
            public byte[] PfxCifrado { get; set; }
            public byte[] SenhaCifrada { get; set; }
            public byte[] ChaveCifrada { get; set; }
            public string ThumbprintKek { get; set; }
        }

        /// <summary>
        /// Cifra o PFX e a senha do certificado de uma aplicação, e embrulha a chave de
        /// cifragem desse certificado com o KEK atual.
        /// </summary>
        public ConteudoCifrado Cifra (byte[] pfx, string senha,
            string thumbprintDoCertificado)
        {
            // A fresh 64-byte key per call, so no two stored certificates share a content key. Its
            // first half keys AES and its second half keys the HMAC.
            var chave = CriptografiaAutenticada.GeraChave();
            // A null password is encrypted as empty, so opening it later gives "" rather than
            // null.
            var senhaBytes = Encoding.UTF8.GetBytes(senha ?? "");
            try
            {
                // The certificate's thumbprint is authenticated but not stored. Opening with a
                // different thumbprint fails the MAC even with the right key. Normalizing means
                // "ab cd" and "ABCD" give the same bytes.
                var aad = Encoding.ASCII.GetBytes(normalizaThumbprint(thumbprintDoCertificado));
                return new ConteudoCifrado
                {
                    ChaveCifrada = embrulhaChave(chave),
                    PfxCifrado = CriptografiaAutenticada.Cifra(chave, pfx, aad),
                    SenhaCifrada = CriptografiaAutenticada.Cifra(chave, senhaBytes, aad),
                    ThumbprintKek = thumbprintKekAtual
                };
            }
            finally
            {
                // Runs even when wrapping or encryption throws, so the plaintext key and password
                // bytes never outlive the call.
                Array.Clear(chave, 0, chave.Length);
                Array.Clear(senhaBytes, 0, senhaBytes.Length);
            }
        }

        /// <summary>
        /// Abre um certificado armazenado: desembrulha a chave e descriptografa o PFX em
        /// memória. Não grava nada em disco – o X509Certificate2 é montado sobre os bytes.
        /// O chamador é responsável por chamar o Dispose do certificado retornado.
        /// </summary>
        public X509Certificate2 AbreCertificado (ConteudoCifrado conteudo,
            string thumbprintDoCertificado)
        {
            // EphemeralKeySet keeps the private key in memory only. Disposing PfxAberto after
            // construction zeroes the PFX bytes, which the built certificate no longer needs.
            using (var aberto = AbrePfx(conteudo, thumbprintDoCertificado))
                return new X509Certificate2(aberto.Pfx, aberto.Senha, X509KeyStorageFlags.EphemeralKeySet);
        }

        /// <summary>
        /// Abre um certificado armazenado e entrega o PFX e a senha em claro, apenas em
        /// memória, junto com o thumbprint normalizado. O chamador é responsável por chamar
        /// o Dispose do retorno.
        /// </summary>
        public PfxAberto AbrePfx (ConteudoCifrado conteudo, string thumbprintDoCertificado)
        {
            byte[] chave = null, pfx = null, senha = null;
            try
            {
                // Uses the KEK recorded with the content, which may be an earlier one during a
                // rotation, not necessarily the current one.
                chave = desembrulhaChave(conteudo.ChaveCifrada, conteudo.ThumbprintKek);
                var aad = Encoding.ASCII.GetBytes(normalizaThumbprint(thumbprintDoCertificado));
                pfx = CriptografiaAutenticada.Decifra(chave, conteudo.PfxCifrado, aad);
                senha = CriptografiaAutenticada.Decifra(chave, conteudo.SenhaCifrada, aad);
                var aberto = new PfxAberto(pfx, Encoding.UTF8.GetString(senha),
                    normalizaThumbprint(thumbprintDoCertificado));
                // Clearing the local reference stops the finally block from zeroing the array now
                // owned by the returned object. The password bytes are still cleared, because the
                // string has already been built from them.
                pfx = null; // a posse passa para quem chamou; o Dispose do retorno zera
                return aberto;
            }
            finally
            {
                if (chave != null) Array.Clear(chave, 0, chave.Length);
                if (pfx != null) Array.Clear(pfx, 0, pfx.Length);
                if (senha != null) Array.Clear(senha, 0, senha.Length);
            }
        }

        /// <summary>
        /// PFX de um certificado, em claro apenas na memória. O chamador deve liberar os
        /// bytes em <see cref="Pfx"/> e na própria instância com <see cref="Dispose"/>.
        /// </summary>
        public sealed class PfxAberto : IDisposable
        {
            public byte[] Pfx { get; private set; }
            public string Senha { get; private set; }
            /// <summary>
            /// Stays readable after Dispose; only the PFX and the password are dropped.
            /// </summary>
            public string Thumbprint { get; }

            public PfxAberto (byte[] pfx, string senha, string thumbprint)
            {
                Pfx = pfx;
                Senha = senha;
                Thumbprint = thumbprint;
            }

            /// <summary>Zera o PFX e a senha em memória.</summary>
            public void Dispose()
            {
                // A string cannot be zeroed, so for Senha only the reference is dropped. A second
                // Dispose does nothing, because Pfx is already null.
                if (Pfx != null) Array.Clear(Pfx, 0, Pfx.Length);
                Pfx = null;
                Senha = null;
            }
        }

        /// <summary>
        /// Troca o certificado de KEK de um conteúdo já gravado: pega a chave embrulhada com o KEK
        /// antigo e reembrulha com o atual. O cofre tem que estar aberto com o KEK atual para
        /// que <see cref="ThumbprintKekAtual"/> aponte para o certificado novo.
        /// </summary>
        public byte[] ReembrulhaChave (byte[] chaveCifrada, string thumbprintKekAntiga)
        {
            // The old KEK must still be installed in the same store location. The content key
            // itself is unchanged, so PfxCifrado and SenhaCifrada stay valid, and only
            // ChaveCifrada and the stored KEK thumbprint need replacing.
            var dek = desembrulhaChave(chaveCifrada, thumbprintKekAntiga);
            try { return embrulhaChave(dek); }
            finally { Array.Clear(dek, 0, dek.Length); }
        }

        public bool IsKekAtual (string thumbprintKek)
        {
            // Both sides are normalized, so separators and case do not matter. A null argument
            // compares as the empty string.
            return string.Equals(normalizaThumbprint(thumbprintKek), thumbprintKekAtual,
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Ida e volta de uma chave com o KEK atual, para confirmar que o certificado instalado no
        /// repositório tem a chave privada do KEK acessível.
        /// </summary>
        public void VerificaKek()
        {
            var chave = CriptografiaAutenticada.GeraChave();
            try
            {
                var embrulhada = embrulhaChave(chave);
                // The wrap uses the public key and the unwrap the private key, so this throws when
                // the service account cannot reach the private key.
                var desembrulhada = desembrulhaChave(embrulhada, thumbprintKekAtual);
                bool iguais = desembrulhada.Length == chave.Length;
                for (var i = 0; iguais && i < chave.Length; i++)
                    iguais = chave[i] == desembrulhada[i];
                Array.Clear(desembrulhada, 0, desembrulhada.Length);
                if (!iguais)
                    throw new CryptographicException("A verificação da chave mestra (KEK) falhou.");
            }
            finally
            {
                Array.Clear(chave, 0, chave.Length);
            }
        }

        /// <summary>
        /// Busca um certificado pelo thumbprint no repositório pessoal (My) de certificados do
        /// Windows da máquina.
        /// </summary>
        /// <exception cref="Exception">
        /// O certificado não está instalado no repositório informado.
        /// </exception>
        public static X509Certificate2 RecuperaCertificadoDoServidor (string thumbprint,
            string finalidade)
        {
            return RecuperaCertificadoDoServidor(thumbprint, finalidade, StoreLocation.LocalMachine);
        }

        public static X509Certificate2 RecuperaCertificadoDoServidor (string thumbprint,
            string finalidade, StoreLocation local)
        {
            var alvo = normalizaThumbprint(thumbprint);
            var store = new X509Store(StoreName.My, local);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                // validOnly is false so self-signed or expired certificates, which would not
                // chain, are still found. Find expects the clean hex form produced above.
                var achados = store.Certificates.Find(X509FindType.FindByThumbprint, alvo, false);
                if (achados.Count == 0)
                    throw new Exception(string.Format(
                        "O certificado de {0} ({1}) não está instalado em {2}\\My no servidor. Contate o suporte.",
                        finalidade, alvo, local));

                // When several certificates match, the first is returned.
                return achados[0];
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>Thumbprint SHA-1 em formato limpo (maiúsculas, só dígitos hexadecimais). Mesmo formato de <see cref="X509Certificate2.Thumbprint"/>.</summary>
        public static string NormalizaThumbprint (string thumbprint)
        {
            return normalizaThumbprint(thumbprint);
        }

        /// <summary>
        /// Embrulha a chave dos conteúdos com a chave pública do certificado de KEK atual.
        /// </summary>
        byte[] embrulhaChave (byte[] dek)
        {
            using (var kek = RecuperaCertificadoDoServidor(thumbprintKekAtual, "chave mestra (KEK)", local))
            {
                var rsa = kek.GetRSAPublicKey();
                if (rsa == null)
                    throw new CryptographicException("A chave mestra (KEK) deve ser um certificado RSA.");

                using (rsa)
                    return rsa.Encrypt(dek, RSAEncryptionPadding.OaepSHA256);
            }
        }

        /// <summary>
        /// Desembrulha a chave que cifrou um conteúdo, com o certificado de KEK cujo thumbprint está
        /// gravado ali. Isso permite que conteúdos com KEKs diferentes convivam durante uma rotação.
        /// </summary>
        byte[] desembrulhaChave (byte[] chaveCifrada, string thumbprintKek)
        {
            // A missing wrapped key or KEK thumbprint is reported as deleted or incomplete content
            // rather than a lookup failure.
            if (chaveCifrada == null || string.IsNullOrWhiteSpace(thumbprintKek))
                throw new CryptographicException("O conteúdo do certificado não está disponível (excluído ou incompleto).");

            using (var kek = RecuperaCertificadoDoServidor(thumbprintKek, "chave mestra (KEK)", local))
            {
                // Returns null when the certificate has no associated private key; a key that
                // exists but cannot be opened may instead throw.
                var rsa = kek.GetRSAPrivateKey();
                if (rsa == null)
                    throw new CryptographicException("A chave privada da chave mestra (KEK) não está acessível para a conta do serviço.");

                using (rsa)
                    return rsa.Decrypt(chaveCifrada, RSAEncryptionPadding.OaepSHA256);
            }
        }

        /// <summary>
        /// Tira tudo que não for dígito hexadecimal do thumbprint e deixa maiúsculo, para ficar
        /// no mesmo formato do <see cref="X509Certificate2.Thumbprint"/>.
        /// </summary>
        static string normalizaThumbprint (string thumbprint)
        {
            if (thumbprint == null)
                return "";

            var builder = new StringBuilder(thumbprint.Length);
            foreach (var c in thumbprint)
            {
                // Keeps only 0-9, a-f and A-F. For example, "ab:cd ef" becomes "ABCDEF", and null
                // becomes "".
                if (Uri.IsHexDigit(c))
                    builder.Append(char.ToUpperInvariant(c));
            }
            return builder.ToString();
        }
    }
}
