using System;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataTransfer.DTO;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.AdministracaoAPI
{
    /// <summary>
    /// A fresh TESTE_ADMINISTRACAO_API database and a session of its administrator, opened by login
    /// as the clients do.
    /// </summary>
    public class BancoDeAdministracaoFixture
    {
        public const string Banco = "TESTE_ADMINISTRACAO_API";
        public readonly string Sessao;

        public BancoDeAdministracaoFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            Sessao = new AutenticacaoService().Autentica(new CredenciaisDeUsuario
            {
                NomeDoBancoDeDados = Banco, NomeDoUsuario = "ADMINISTRADOR", SenhaDoUsuario = "ADMIN", NomeDoComputadorCliente = "TESTE-ADM"
            }, false).SessionId;
        }

        /// <summary>
        /// Runs on a unit of its own, past the services (rows the tests write or check).
        /// </summary>
        public static T NoBanco<T>(Func<System.Data.Linq.DataContext, T> acao)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                return acao(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        public static T Grava<T>(T linha) where T : BasicEntity
        {
            return NoBanco(db => { db.GetTable<T>().InsertOnSubmit(linha); db.SubmitChanges(); return linha; });
        }

        public static Stream Corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        public static T Dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        public static string Erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }
    }

    /// <summary>
    /// The administration tests share one database and run one at a time: saving the permission
    /// tree replaces every profile's permissions.
    /// </summary>
    [CollectionDefinition("AdministracaoAPI", DisableParallelization = true)]
    public class AdministracaoAPICollection : ICollectionFixture<BancoDeAdministracaoFixture>
    {
    }
}
