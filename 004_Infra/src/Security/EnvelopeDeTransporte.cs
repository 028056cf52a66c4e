using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Infra.Security
{
    /// <summary>
    /// The envelope in which a client sends a certificate to the server: a fresh content key
    /// (CriptografiaAutenticada, 64 bytes) wrapped with the server's transport certificate
    /// (RSA-OAEP-SHA256), and the data encrypted with that key, authenticated together with the
    /// transport certificate's thumbprint. The same scheme as the vault (CofreDeCertificados).
    /// </summary>
    public static class EnvelopeDeTransporte
    {
        /// <summary>
        /// Opens the envelope with the transport certificate's private key. A wrong key, or data
        /// changed on the way, throws CryptographicException. The caller clears the returned bytes.
        /// </summary>
        public static byte[] Decifra(X509Certificate2 chaveDeTransporte, byte[] chaveCifrada, byte[] dadosCifrados)
        {
            if (chaveCifrada == null || dadosCifrados == null)
                throw new CryptographicException("O envelope de transporte está incompleto.");

            var rsa = chaveDeTransporte.GetRSAPrivateKey();
            if (rsa == null)
                throw new CryptographicException("A chave privada de transporte não está acessível para a conta do serviço.");

            byte[] chave = null;
            try
            {
                using (rsa)
                    chave = rsa.Decrypt(chaveCifrada, RSAEncryptionPadding.OaepSHA256);
                var aad = Encoding.ASCII.GetBytes(CofreDeCertificados.NormalizaThumbprint(chaveDeTransporte.Thumbprint));
                return CriptografiaAutenticada.Decifra(chave, dadosCifrados, aad);
            }
            finally
            {
                if (chave != null)
                    Array.Clear(chave, 0, chave.Length);
            }
        }
    }
}
