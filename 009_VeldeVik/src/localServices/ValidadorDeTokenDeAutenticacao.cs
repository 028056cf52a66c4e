using DataAccess.Context;
using Domain.Integracao;
using System;

namespace VeldeVik.localServices
{
  public class ValidadorDeTokenDeAutenticacao
  {
    public string ValidaToken(string token)
    {
      TokenDeAutenticacaoBO tokenExistente = new Repositorio().TokensDeAutenticacao.Consulta(token);

      // A null token is rejected only after the lookup has already run. An unknown token is
      // rejected with the same message.
      if (token == null || tokenExistente == null)
      {
        throw new Exception("Token inválido!");
      }
      return tokenExistente.NomeDoBancoDeDados;
    }
  }
}
