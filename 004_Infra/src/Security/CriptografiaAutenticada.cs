/*
 * Encrypts and decrypts byte arrays with a random 64-byte key into self-contained packets holding
 * a version byte, a fresh IV, the AES-CBC ciphertext and an HMAC-SHA256 tag. Cifra and Decifra
 * split the key the same way, 32 bytes for AES and 32 for the MAC, and both compute the tag
 * through CalculaMac. Optional associated data therefore binds a packet to a context without being
 * stored in it. Decifra rejects any packet whose tag does not match before it decrypts anything.
 */
using System;
using System.Security.Cryptography;

namespace Infra.Security
{
    /// <summary>
    /// Criptografia autenticada AES-256-CBC + HMAC-SHA256 (encrypt-then-MAC), com IV
    /// aleatório por cifragem.
    /// 
    /// Formato do pacote: [0x01][IV 16 bytes][CBC+PKCS7][MAC 32 bytes (HMAC-SHA256)]
    /// </summary>
    public static class CriptografiaAutenticada
    {
        /// <summary>
        /// The key is two 32-byte halves. ValidaChave rejects any other length, so only keys of the
        /// size GeraChave produces are accepted.
        /// </summary>
        public const int TamanhoDaChave = 64;
        /// <summary>
        /// This is written as the first byte of every packet, and Decifra refuses a packet whose
        /// first byte differs.
        /// </summary>
        const byte versao = 0x01;
        const int tamanhoDoIv = 16;
        const int tamanhoDoMac = 32;

        public static byte[] GeraChave()
        {
            var chave = new byte[TamanhoDaChave];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(chave);

            return chave;
        }

        /// <summary>
        /// Cifra em AES-256-CBC-PKCS7 e acrescenta um HMAC-SHA256 do pacote.
        /// Os 64 bytes da chave são divididos em 32 para AES e 32 para o HMAC.
        /// dadosAssociados entram no cálculo do HMAC, mas não vão no pacote.
        /// </summary>
        public static byte[] Cifra (byte[] chave, byte[] dados, byte[] dadosAssociados = null)
        {
            ValidaChave(chave);
            if (dados == null)
                throw new ArgumentNullException("dados");

            var chaveDoAes = new byte[32];
            var chaveDoMac = new byte[32];
            try
            {
                Buffer.BlockCopy(chave, 0, chaveDoAes, 0, 32);
                Buffer.BlockCopy(chave, 32, chaveDoMac, 0, 32);

                byte[] iv;
                byte[] cifrado;
                using (var aes = Aes.Create())
                {
                    aes.KeySize = 256;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Key = chaveDoAes;
                    // A new random IV on each call means the same data encrypted twice gives
                    // different packets.
                    aes.GenerateIV();

                    iv = aes.IV;
                    using (var encryptor = aes.CreateEncryptor())
                        cifrado = encryptor.TransformFinalBlock(dados, 0, dados.Length);
                }

                // Worked size: 10 bytes of data pad to one 16-byte block, so the packet is 1 + 16
                // + 16 + 32 = 65 bytes. Empty data still produces a full padding block and is also
                // 65 bytes.
                var pacote = new byte[1 + tamanhoDoIv + cifrado.Length + tamanhoDoMac];
                pacote[0] = versao;
                Buffer.BlockCopy(iv, 0, pacote, 1, tamanhoDoIv);
                Buffer.BlockCopy(cifrado, 0, pacote, 1 + tamanhoDoIv, cifrado.Length);

                // The tag covers the version, IV and ciphertext followed by the associated data,
                // and it is stored in the last 32 bytes.
                var mac = CalculaMac(chaveDoMac, pacote, pacote.Length - tamanhoDoMac, dadosAssociados);
                Buffer.BlockCopy(mac, 0, pacote, pacote.Length - tamanhoDoMac, tamanhoDoMac);

                return pacote;
            }
            finally
            {
                // Both key halves are cleared even when encryption throws, and the caller's key is
                // not modified.
                Array.Clear(chaveDoAes, 0, chaveDoAes.Length);
                Array.Clear(chaveDoMac, 0, chaveDoMac.Length);
            }
        }

        /// <summary>
        /// Verifica o HMAC antes de qualquer processamento do texto cifrado e só então
        /// decifra. Encrypt-then-MAC: qualquer alteração em versao, IV, cifrado ou MAC
        /// invalida o pacote.
        /// </summary>
        public static byte[] Decifra (byte[] chave, byte[] pacote, byte[] dadosAssociados = null)
        {
            ValidaChave(chave);
            // 65 bytes is the smallest packet Cifra can produce. Shorter input or a different
            // version byte fails before any key material is copied.
            if (pacote == null || pacote.Length < 1 + tamanhoDoIv + 16 + tamanhoDoMac || pacote[0] != versao)
                throw new CryptographicException("Pacote cifrado inválido.");

            var chaveDoAes = new byte[32];
            var chaveDoMac = new byte[32];
            try
            {
                Buffer.BlockCopy(chave, 0, chaveDoAes, 0, 32);
                Buffer.BlockCopy(chave, 32, chaveDoMac, 0, 32);

                // The associated data given at encryption must be passed again here. Because it is
                // not stored in the packet, a different value makes the tags differ.
                var macEsperado = CalculaMac(chaveDoMac, pacote, pacote.Length - tamanhoDoMac, dadosAssociados);
                if (!SaoIguais(macEsperado, pacote, pacote.Length - tamanhoDoMac))
                    throw new CryptographicException("O conteúdo cifrado foi alterado ou a chave não confere.");

                var iv = new byte[tamanhoDoIv];
                Buffer.BlockCopy(pacote, 1, iv, 0, tamanhoDoIv);

                using (var aes = Aes.Create())
                {
                    aes.KeySize = 256;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Key = chaveDoAes;
                    aes.IV = iv;

                    // Only the bytes between the IV and the tag are decrypted.
                    using (var decryptor = aes.CreateDecryptor())
                        return decryptor.TransformFinalBlock(pacote, 1 + tamanhoDoIv,
                            pacote.Length - 1 - tamanhoDoIv - tamanhoDoMac);
                }
            }
            finally
            {
                Array.Clear(chaveDoAes, 0, chaveDoAes.Length);
                Array.Clear(chaveDoMac, 0, chaveDoMac.Length);
            }
        }

        static void ValidaChave (byte[] chave)
        {
            if (chave == null || chave.Length != TamanhoDaChave)
                throw new CryptographicException(
                    string.Format("A chave deve ter {0} bytes.", TamanhoDaChave));
        }

        static byte[] CalculaMac (byte[] chave, byte[] dados, int tamanho, byte[] dadosAssociados)
        {
            using (var hmac = new HMACSHA256(chave))
            {
                hmac.TransformBlock(dados, 0, tamanho, null, 0);

                // Null associated data is hashed as an empty array, so null and empty give the
                // same tag.
                var associados = dadosAssociados ?? new byte[0];
                hmac.TransformFinalBlock(associados, 0, associados.Length);
                return hmac.Hash;
            }
        }

        /// <summary>
        /// Comparação em tempo constante: o tempo não depende de em qual byte há divergência.
        /// </summary>
        static bool SaoIguais (byte[] esperado, byte[] pacote, int inicio)
        {
            var diferenca = 0;
            // Every byte is XORed into diferenca with no early exit, so the loop always runs
            // esperado.Length (32) times.
            for (var i = 0; i < esperado.Length; i++)
                diferenca |= esperado[i] ^ pacote[inicio + i];

            return diferenca == 0;
        }
    }
}
