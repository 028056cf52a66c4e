using System;
using System.IO;
using DataAccess.Context;
using DataAccess.Entity;
using Xunit;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// Recreates TESTE_INTEGRACAO_API once per run and stores the integrator's token in it.
    /// </summary>
    public class BancoDeIntegracaoFixture
    {
        public const string Banco = "TESTE_INTEGRACAO_API";
        public const string Token = "TOKEN-DO-INTEGRADOR-DE-TESTE";

        public BancoDeIntegracaoFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                WorkingUnit.GetDb().GetTable<TokenDeAutenticacaoEntity>().InsertOnSubmit(new TokenDeAutenticacaoEntity { Token = Token });
                WorkingUnit.GetDb().SubmitChanges();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }

    [CollectionDefinition("IntegracaoAPI", DisableParallelization = true)]
    public class IntegracaoAPICollection : ICollectionFixture<BancoDeIntegracaoFixture>
    {
    }
}
