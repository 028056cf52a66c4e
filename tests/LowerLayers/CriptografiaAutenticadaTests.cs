/*
 * Checks the authenticated encryption helper. A package made with a fresh key and associated data
 * decrypts back to the plaintext. A change to the package, the key or the associated data makes
 * decryption throw CryptographicException.
 */
using System.Security.Cryptography;
using System.Text;
using Infra.Security;
using Xunit;

namespace Tests.LowerLayers
{
    public class CriptografiaAutenticadaTests
    {
        static readonly byte[] dados = Encoding.UTF8.GetBytes("dados do PFX");
        static readonly byte[] thumbprint = Encoding.ASCII.GetBytes("ABCDEF0123");

        [Fact]
        public void CifraEDecifraComOsMesmosDadosAssociados()
        {
            var chave = CriptografiaAutenticada.GeraChave();
            var pacote = CriptografiaAutenticada.Cifra(chave, dados, thumbprint);

            // The 12-byte plaintext yields a 65-byte package, so a change to the package layout
            // breaks this assertion.
            Assert.Equal(1 + 16 + 16 + 32, pacote.Length);
            Assert.Equal(dados, CriptografiaAutenticada.Decifra(chave, pacote, thumbprint));
        }

        [Fact]
        public void RecusaPacoteAlteradoChaveOuDadosAssociadosDiferentes()
        {
            var chave = CriptografiaAutenticada.GeraChave();
            var pacote = CriptografiaAutenticada.Cifra(chave, dados, thumbprint);

            var alterado = (byte[])pacote.Clone();
            // Flipping a single bit inside the package is enough for Decifra to refuse it.
            alterado[20] ^= 1;
            Assert.Throws<CryptographicException>(() => CriptografiaAutenticada.Decifra(chave, alterado, thumbprint));
            Assert.Throws<CryptographicException>(() => CriptografiaAutenticada.Decifra(chave, pacote, Encoding.ASCII.GetBytes("OUTRO")));
            Assert.Throws<CryptographicException>(() => CriptografiaAutenticada.Decifra(CriptografiaAutenticada.GeraChave(), pacote, thumbprint));
            Assert.Throws<CryptographicException>(() => CriptografiaAutenticada.Decifra(chave, new byte[64], thumbprint));
            Assert.Throws<CryptographicException>(() => CriptografiaAutenticada.Cifra(new byte[32], dados));
        }
    }
}
