using System;
using VeldeVik.localServices;
using Xunit;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// The rules of the integration endpoints' validators.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class ValidadoresTests
    {
        [Fact]
        public void Token_leva_ao_banco_que_o_guarda_e_token_desconhecido_ou_nulo_e_recusado()
        {
            var validador = new ValidadorDeTokenDeAutenticacao();
            Assert.Equal(BancoDeIntegracaoFixture.Banco, validador.ValidaToken(BancoDeIntegracaoFixture.Token));
            Assert.Equal("Token inválido!", Assert.Throws<Exception>(() => validador.ValidaToken("TOKEN-QUE-NINGUEM-GUARDA")).Message);
            Assert.Equal("Token inválido!", Assert.Throws<Exception>(() => validador.ValidaToken(null)).Message);
        }
    }
}
