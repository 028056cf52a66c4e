/*
 * Saves and lists product gradings through the same repository and reader calls the service uses.
 * Every test runs inside one transaction that the finally block rolls back, so no grading outlives
 * its test. Salva repeats the service's save steps: check the weighing, load or create the
 * grading, update it from the DTO, save and submit. The listings are read inside that same open
 * transaction.
 */
using System;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Graos;
using Infra.Type;
using Xunit;

namespace Tests.GraosAPI
{
    /// <summary>
    /// Product gradings saved in a transaction that is rolled back, through the pieces
    /// SalvaClassificacaoDeProduto and ListaClassificacoesDeProdutos call.
    /// </summary>
    public class ClassificacoesDeProdutosTests : IClassFixture<BancoDeGraosFixture>
    {
        private readonly BancoDeGraosFixture banco;

        public ClassificacoesDeProdutosTests(BancoDeGraosFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// The save as the service does it: a weighing graded once, then insert or update.
        /// </summary>
        private ClassificacaoDeProdutoBO Salva(Repositorio repositorio, ClassificacaoDeProdutoDTO dto)
        {
            // A weighing may belong to one grading only. The grading being saved is left out of
            // the check by its own Id, so saving it again passes, while a new grading (Id 0) on a
            // used weighing fails.
            if (dto.IdPesagem != null && repositorio.ClassificacoesDeProdutos.ListaClassificacoesDaPesagem(dto.IdPesagem.Value).Any(c => c.Id != dto.Id))
                throw new Exception($"O ticket {repositorio.Pesagens.ConsultaPesagem(dto.IdPesagem.Value)?.NumeroDoTicket} já foi vinculado a outra classificação!");
            // Id 0 means a new grading; any other Id must already exist, or Consulta gives null
            // and the save is refused.
            var classificacao = dto.Id == 0 ? new ClassificacaoDeProdutoBO() : repositorio.ClassificacoesDeProdutos.Consulta(dto.Id);
            if (classificacao == null)
                throw new Exception("Classificação do produto não encontrada!");
            classificacao.Repositorio = repositorio;
            classificacao.Atualiza(dto);
            repositorio.ClassificacoesDeProdutos.Salva(classificacao);
            // The new grading's Id is only known after this submit.
            repositorio.SubmitChanges();
            return classificacao;
        }

        [Fact]
        public void classificacao_salva_alterada_listada_e_ticket_vinculado_uma_vez()
        {
            try
            {
                // Every write below stays in this transaction and is discarded by the rollback in
                // finally, even when an assertion fails.
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var db = WorkingUnit.GetDb();
                var produtor = new ClienteFornecedorEntity { Nome = "PRODUTOR JOÃO", Cnpj = "44555666000177", Ativo = true };
                var pesagem = new PesagemEntity { IdBalanca = 1, NumeroDoTicket = 321, DataEHoraDaEntrada = new DateTime(2025, 3, 10, 8, 0, 0), PesoNaEntrada = 45000m };
                db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(produtor);
                db.GetTable<PesagemEntity>().InsertOnSubmit(pesagem);
                db.SubmitChanges();
                var repositorio = new Repositorio();

                var dto = new ClassificacaoDeProdutoDTO { Data = new DateTime(2025, 3, 10, 9, 30, 0), IdItemDeEstoque = banco.Soja, IdClienteFornecedor = produtor.Id,
                                                          IdPesagem = pesagem.Id, PercentagemDeUmidade = 15.2m, PercentagemDeImpurezas = 1m };
                var salva = Salva(repositorio, dto);
                Assert.True(salva.Id > 0);
                Assert.Equal(salva.Id, salva.Identificador.Id);

                dto.Id = salva.Id; dto.PercentagemDeAvariados = 2.5m;
                Salva(repositorio, dto);
                // A new DTO on the weighing already graded is refused with that weighing's ticket
                // number in the message.
                var erro = Assert.Throws<Exception>(() => Salva(repositorio, new ClassificacaoDeProdutoDTO { Data = dto.Data, IdItemDeEstoque = banco.Soja, IdPesagem = pesagem.Id }));
                Assert.Equal("O ticket 321 já foi vinculado a outra classificação!", erro.Message);
                // A later grading with no weighing, so the listings can tell the two apart.
                Salva(repositorio, new ClassificacaoDeProdutoDTO { Data = new DateTime(2025, 4, 2), IdItemDeEstoque = banco.Soja, PercentagemDeUmidade = 13m });

                var lista = new ClassificacoesDeProdutosReader().ListaClassificacoes(new FiltroDeClassificacoesDeProdutosDTO { DataFinal = new DateTime(2025, 3, 10) });
                var lida = lista.Single();
                // The expected Data has no time of day, although 9:30 was saved.
                Assert.Equal((salva.Id, new DateTime(2025, 3, 10), "SOJA EM GRÃOS", "PRODUTOR JOÃO", (int?)321, 15.2m, 2.5m),
                             (lida.Id, lida.Data, lida.NomeDoItemDeEstoque, lida.NomeDoClienteFornecedor, lida.NumeroDoTicket, lida.PercentagemDeUmidade, lida.PercentagemDeAvariados));
                var semPesagem = new ClassificacoesDeProdutosReader().ListaClassificacoes(new FiltroDeClassificacoesDeProdutosDTO { DataInicial = new DateTime(2025, 4, 1), IdItemDeEstoque = banco.Soja }).Single();
                // Without a weighing, the ticket and the supplier's name come back null.
                Assert.Equal(((int?)null, (string)null), (semPesagem.NumeroDoTicket, semPesagem.NomeDoClienteFornecedor));
                // A null filter lists both gradings saved in this transaction.
                Assert.Equal(2, new ClassificacoesDeProdutosReader().ListaClassificacoes(null).Count);
            }
            finally
            {
                WorkingUnit.RollbackTransaction();
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void classificacao_desconhecida_ou_invalida_e_recusada()
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var repositorio = new Repositorio();
                Assert.Equal("Classificação do produto não encontrada!",
                             Assert.Throws<Exception>(() => Salva(repositorio, new ClassificacaoDeProdutoDTO { Id = 999, IdItemDeEstoque = banco.Soja, Data = DateTime.Today })).Message);
                // Product 999 is reported as not given, and a humidity of 101 breaks the 0 to 100
                // range; all the messages arrive together, one per line.
                var erro = Assert.Throws<Exception>(() => Salva(repositorio, new ClassificacaoDeProdutoDTO { IdItemDeEstoque = 999, PercentagemDeUmidade = 101m }));
                Assert.Equal(new[] { "Produto não informado!", "Data não informada!", "Percentagem de umidade deve estar entre 0 e 100!" },
                             erro.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                // An empty filter finds nothing, because neither save got through.
                Assert.Empty(new ClassificacoesDeProdutosReader().ListaClassificacoes(new FiltroDeClassificacoesDeProdutosDTO()));
            }
            finally
            {
                WorkingUnit.RollbackTransaction();
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
