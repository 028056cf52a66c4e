/*
 * Drives the grain API service's storage endpoints as the REST host calls them: each request is a
 * JSON body in a stream plus the fixture's session id, and each reply is an ApiResponseDTO whose
 * Dados holds the result as JSON. Tests that need their own contract create a new company, client,
 * business unit and silo through Contrato, so their costs and balances stay apart from the
 * fixture's silo and armazém. Rows the service does not create are inserted directly through
 * Grava, which also clears the cached system parameters so the service reads new values. Results
 * are checked both through the service's own query endpoints and by reading tables directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Infra.Type;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.GraosAPI
{
    /// <summary>
    /// GraosAPIService's saves for storage: reception cost tables, the storage cost calculation,
    /// technical losses and retention transfers, the billing queue and storage contracts,
    /// called as the REST host calls them on a fresh TESTE_GRAOS_API database.
    /// </summary>
    public class GraosAPIArmazenagemTests : IClassFixture<BancoDeGraosFixture>
    {
        /// <summary>
        /// Shared fixture for the class; its ids and session are used in every request.
        /// </summary>
        private readonly BancoDeGraosFixture banco;
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly GraosAPIService servico = new GraosAPIService();

        public GraosAPIArmazenagemTests(BancoDeGraosFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Serializes the DTO to UTF-8 JSON in a stream, the same form the REST host passes to the
        /// service.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// Fails the test with the service's own message when the call was not successful, so
        /// unexpected errors show their text.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// Only accepts a failed reply, and returns its message for comparison.
        /// </summary>
        private static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }

        /// <summary>
        /// Same pattern as the other test class, but the query receives the unit's DataContext so
        /// it can read any table directly.
        /// </summary>
        private T NoBanco<T>(Func<System.Data.Linq.DataContext, T> consulta)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeGraosFixture.Banco);
                return consulta(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Rows are inserted in one batch and submitted, which fills in their ids before the caller
        /// uses them.
        /// </summary>
        private void Grava(params BasicEntity[] linhas)
        {
            NoBanco(db =>
            {
                foreach (var linha in linhas)
                    db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                db.SubmitChanges();
                return 0;
            });
            // Direct inserts skip the repository, so the cached system parameters are dropped to
            // make the service reload them.
            DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeGraosFixture.Banco).ParametrosDeSistema = null;
        }

        /// <summary>
        /// The bands are given with 18% first and 14% second, which shows the service's sorting
        /// when the table is read back.
        /// </summary>
        private TabelaDeCustosDeRecepcaoDTO Tabela(string nome) => new TabelaDeCustosDeRecepcaoDTO
        {
            Nome = nome, IdItemDeEstoque = banco.Soja, Ativa = true,
            Faixas = { new TabelaDeCustosDeRecepcaoDTO.Faixa { Umidade = 18m, CustoPorTonelada = 15m, PercDeRetencao = 2m },
                       new TabelaDeCustosDeRecepcaoDTO.Faixa { Umidade = 14m, CustoPorTonelada = 10m, PercDeRetencao = 1m } }
        };

        /// <summary>
        /// A company with its storage location, a client and a business unit, and a contract for
        /// soy on that location saved through the service (reception in money, storage at 2 per
        /// tonne, 0.5% technical loss).
        /// </summary>
        private (int local, int contrato, ContratoDeArmazenagemDTO dto) Contrato(string nome)
        {
            // Each call uses a new company, client and business unit, so contracts from different
            // tests never share a location.
            var empresa = new EmpresaEntity { Nome = nome, Ativa = true };
            var cliente = new ClienteFornecedorEntity { Nome = "DEPOSITANTE " + nome, Cnpj = "11222333000181", Ativo = true };
            var unidade = new UnidadeDeNegocioEntity { Nome = "GRÃOS " + nome, Ativa = true };
            // These must be submitted before the local is built, because it needs empresa.Id.
            Grava(empresa, cliente, unidade);
            var local = new LocalDeArmazenagemEntity { Nome = "SILO " + nome, Ativo = true, IdEmpresa = empresa.Id };
            Grava(local);
            // The reception cost table is saved through the service first, and its id goes into
            // the contract product.
            var tabela = dados<IdentificadorDTO>(servico.SalvaTabelaDeCustosDeRecepcao(banco.Sessao, corpo(Tabela("RECEPÇÃO " + nome)))).Id;
            var dto = new ContratoDeArmazenagemDTO
            {
                Data = new DateTime(2025, 4, 1), IdAnoAgricola = banco.Ano, Safra = "VERÃO", IdEmpresa = empresa.Id, IdCliente = cliente.Id,
                IdLocalDeArmazenagem = local.Id, IdUnidadeDeNegocio = unidade.Id, Ativo = true,
                Produtos = new List<ContratoDeArmazenagemDTO.Produto> { new ContratoDeArmazenagemDTO.Produto {
                    // 100 t contracted, charged in money, storage at 2 per tonne and a 0.5%
                    // technical loss.
                    IdItemDeEstoque = banco.Soja, IdTabelaDeCustosDeRecepcao = tabela, QuantidadeContratada = 100000m,
                    FormaDeCobrancaDosCustosDeRecepcao = "Monetária", FormaDeCobrancaDosCustosDeArmazenagem = "Monetária",
                    TaxaDeArmazenagem = 2m, PercentagemDeQuebraTecnica = 0.5m } }
            };
            // The returned id identifies the contract in later query, save and delete calls.
            var id = dados<IdentificadorDTO>(servico.SalvaContratoDeArmazenagem(banco.Sessao, corpo(dto))).Id;
            return (local.Id, id, dto);
        }

        /// <summary>
        /// A soy entry movement on the given location and date, inserted directly rather than
        /// through the service.
        /// </summary>
        private MovimentoDeEstoque Entrada(int local, decimal quantidade, decimal valor, DateTime data) => new MovimentoDeEstoque
        {
            IdItem = banco.Soja, IdLocal = local, IdUsuario = 1, DataReferencia = data, DataEHora = DateTime.Now, Natureza = "ENTRADA",
            Quantidade = quantidade, Valor = valor, Origem = "Ajuste", IdUnidadeDeMedida = 1, Multiplo = 1, NumeroDeVolumes = quantidade, IdUnidadeDeVolume = 1
        };

        [Fact]
        public void tabela_de_custos_de_recepcao_salva_alterada_e_excluida()
        {
            // A separate name keeps this table apart from the ones Contrato creates.
            var dto = Tabela("TABELA G5");
            var id = dados<IdentificadorDTO>(servico.SalvaTabelaDeCustosDeRecepcao(banco.Sessao, corpo(dto))).Id;
            var lida = dados<TabelaDeCustosDeRecepcaoDTO>(servico.ConsultaTabelaDeCustosDeRecepcao(banco.Sessao, id.ToString()));
            // Read back with the bands sorted by moisture, 14 before 18.
            Assert.Equal(new[] { 14m, 18m }, lida.Faixas.Select(f => f.Umidade).ToArray());

            // After sorting, index 1 is the 18% band, so only the 14% band remains, with its cost
            // changed to 12.
            lida.Faixas.RemoveAt(1); lida.Faixas[0].CustoPorTonelada = 12m;
            // Saving the DTO that carries the read id updates the table: the removed band is
            // dropped and the changed one is stored.
            Assert.True(servico.SalvaTabelaDeCustosDeRecepcao(banco.Sessao, corpo(lida)).IsSucesso);
            Assert.Equal((14m, 12m), dados<TabelaDeCustosDeRecepcaoDTO>(servico.ConsultaTabelaDeCustosDeRecepcao(banco.Sessao, id.ToString())).Faixas
                                       .Select(f => (f.Umidade, f.CustoPorTonelada)).Single());
            // A repeated moisture band fails validation with exactly one message line once the
            // reply is split on new lines.
            Assert.Equal(new[] { "Faixa de umidade 14,0 informada mais de uma vez!" },
                         erro(servico.SalvaTabelaDeCustosDeRecepcao(banco.Sessao, corpo(new TabelaDeCustosDeRecepcaoDTO { Nome = "X", IdItemDeEstoque = banco.Soja,
                             Faixas = { new TabelaDeCustosDeRecepcaoDTO.Faixa { Umidade = 14m }, new TabelaDeCustosDeRecepcaoDTO.Faixa { Umidade = 14m } } })))
                             .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

            Assert.True(servico.ExcluiTabelaDeCustosDeRecepcao(banco.Sessao, corpo(id)).IsSucesso);
            // After deletion the query still succeeds but its Dados deserializes to null.
            Assert.Null(dados<TabelaDeCustosDeRecepcaoDTO>(servico.ConsultaTabelaDeCustosDeRecepcao(banco.Sessao, id.ToString())));
            // A second delete of the same id reports the table as not found.
            Assert.Equal($"Tabela de custos de recepção {id} não encontrada!", erro(servico.ExcluiTabelaDeCustosDeRecepcao(banco.Sessao, corpo(id))));
        }

        [Fact]
        public void contrato_de_armazenagem_salvo_alterado_e_excluido()
        {
            // Creates contract G8 on its own location "SILO G8".
            var (local, id, dto) = Contrato("G8");
            var lido = dados<ContratoDeArmazenagemDTO>(servico.ConsultaContratoDeArmazenagem(banco.Sessao, id.ToString()));
            Assert.Equal(("SILO G8", 2m), (lido.NomeDoLocalDeArmazenagem, lido.Produtos.Single().TaxaDeArmazenagem));

            lido.Produtos.Single().TaxaDeArmazenagem = 3m;
            // Saving the DTO read back keeps its id, so the call updates the contract and returns
            // the same id.
            Assert.Equal(id, dados<IdentificadorDTO>(servico.SalvaContratoDeArmazenagem(banco.Sessao, corpo(lido))).Id);
            Assert.Equal(3m, dados<ContratoDeArmazenagemDTO>(servico.ConsultaContratoDeArmazenagem(banco.Sessao, id.ToString())).Produtos.Single().TaxaDeArmazenagem);
            Assert.Contains(dados<List<ContratoDeArmazenagemDTO>>(servico.ListaContratosDeArmazenagem(banco.Sessao)), c => c.Id == id);

            // A second contract on the same location is refused.
            dto.Id = 0;
            // The message is trimmed because the reply carries whitespace around the text.
            Assert.Equal($"O local de armazenagem SILO G8 já está vinculado ao contrato {id}!",
                         erro(servico.SalvaContratoDeArmazenagem(banco.Sessao, corpo(dto))).Trim());

            Assert.True(servico.ExcluiContratoDeArmazenagem(banco.Sessao, corpo(id)).IsSucesso);
            // Unlike the cost table query, a deleted contract is reported as an error.
            Assert.Equal("Contrato de armazenagem não encontrado!", erro(servico.ConsultaContratoDeArmazenagem(banco.Sessao, id.ToString())));
        }

        [Fact]
        public void custos_calculados_pelo_contrato_e_quebra_tecnica_lancada()
        {
            var (local, contrato, _) = Contrato("G6");
            // One entry of 30000 kg worth 45000 on 5 May, plus a receiving slip with the same
            // weight at 15% moisture, both on the contract's location.
            Grava(Entrada(local, 30000m, 45000m, new DateTime(2025, 5, 5)),
                  new RomaneioEntity { Data = new DateTime(2025, 5, 5), IdAnoAgricola = banco.Ano, Safra = "VERÃO", IdItemDeEstoque = banco.Soja, TipoDeOrigem = "PRODUTOR",
                                       InscricaoEstadual = "1", IdLocalDestino = local, PesoLiquidoDestino = 30000, PercentagemDeUmidade = 15m });
            // Fortnights 5/1 to 6/1 give three cost rows for this contract.
            var parametros = new ParametrosCustosDeArmazenagemDTO { IdsContratos = { contrato }, IdItemDeEstoque = banco.Soja,
                                                                    QuinzenaInicial = new Quinzena(2025, 5, 1), QuinzenaFinal = new Quinzena(2025, 6, 1) };
            Assert.True(servico.CalculaCustosDeArmazenagem(banco.Sessao, corpo(parametros)).IsSucesso, "cálculo");
            Func<List<CustoDeArmazenagemDTO>> custos = () => dados<List<CustoDeArmazenagemDTO>>(servico.ListaCustosDeArmazenagem(banco.Sessao,
                corpo(new FiltroDeCustosDeArmazenagemDTO { IdsLocaisDeArmazenagem = new List<int> { local } })));
            // The slip's 30 t at 15% moisture fall in the 18% band (15 per tonne); storage and the
            // technical loss start two fortnights after the entry.
            Assert.Equal(new[] { (5, 1, 30000, 450m, 0, 0m), (5, 2, 30000, 0m, 0, 0m), (6, 1, 30000, 0m, 150, 60m) },
                         custos().Select(c => (c.Mes, c.NumeroDaQuinzena, c.Estoque, c.CustoRecepcao, c.QuebraTecnica, c.CustoArmazenagem)).ToArray());

            var junho = custos().Last().Id;
            Assert.True(servico.SalvaQuebrasTecnicas(banco.Sessao, corpo(new[] { junho })).IsSucesso);
            // The loss movement is found by its origin text and the id of the June cost.
            var quebra = NoBanco(db => db.GetTable<MovimentoDeEstoque>().Where(m => m.Origem == "Quebra técnica" && m.IdOrigem == junho).ToList()).Single();
            // 30000 × 0.5% = 150 kg, at average cost 45000/30000 = 1.5 gives 225, dated 15 June,
            // the last day of that fortnight.
            Assert.Equal(("SAIDA", 150m, 225m, local, new DateTime(2025, 6, 15)), (quebra.Natureza, quebra.Quantidade, quebra.Valor, quebra.IdLocal, quebra.DataReferencia));
            // The 5/1 cost has no technical loss, so the save is refused with the fortnight named
            // in the message.
            Assert.Equal("Sem quebra técnica na 1ª quinzena de 05/2025!", erro(servico.SalvaQuebrasTecnicas(banco.Sessao, corpo(new[] { custos().First().Id }))));

            // A contract whose product lacks its rates is reported, and nothing is calculated.
            parametros.IdItemDeEstoque = banco.Soja + 1000;
            // No contract product exists for this item id, so the calculation is refused with a
            // message starting this way.
            Assert.StartsWith("Cálculo não realizado.", erro(servico.CalculaCustosDeArmazenagem(banco.Sessao, corpo(parametros))));
        }

        [Fact]
        public void transferencia_de_retencao_lancada_e_desfeita()
        {
            // The fixture's silo cost for 3/1; its retention of 20000/200 = 100 kg is what gets
            // transferred.
            var custo = dados<List<CustoDeArmazenagemDTO>>(servico.ListaCustosDeArmazenagem(banco.Sessao, corpo(new FiltroDeCustosDeArmazenagemDTO
                { IdsLocaisDeArmazenagem = new List<int> { banco.Silo }, QuinzenaInicial = new Quinzena(2025, 3, 1), QuinzenaFinal = new Quinzena(2025, 3, 1) }))).Single();
            var transferencia = new TransferenciaDeRetencaoDTO { IdsCustos = { custo.Id }, LocalDeOrigem = new AjusteDeEstoqueDTO.LocalDTO { Id = banco.Armazem } };
            Assert.True(servico.SalvaTransferenciaDeRetencoes(banco.Sessao, corpo(transferencia)).IsSucesso);
            // Both retention movements are matched by the cost id and their two origin texts.
            Func<List<MovimentoDeEstoque>> movimentos = () => NoBanco(db => db.GetTable<MovimentoDeEstoque>()
                .Where(m => m.IdOrigem == custo.Id && (m.Origem == "Retenção recepção entrada" || m.Origem == "Retenção recepção saída")).ToList());
            // 100 kg at the armazém's average cost of 1.20 leave it and enter the silo.
            Assert.Equal(new[] { ("ENTRADA", banco.Silo, 100m, 120m), ("SAIDA", banco.Armazem, 100m, 120m) },
                         movimentos().Select(m => (m.Natureza, m.IdLocal, m.Quantidade, m.Valor)).OrderBy(m => m.Natureza).ToArray());
            Func<List<LancamentoContabilEntity>> lancamentos = () => NoBanco(db => db.GetTable<LancamentoContabilEntity>()
                .Where(l => l.Origem == "Retenção recepção entrada" && l.IdOrigem == custo.Id).ToList());
            var lancamento = lancamentos().Single();
            // Ordered by partida id: first a stock debit of 120 with no credit, then a revenue
            // credit of 120 with no debit.
            Assert.Equal(new[] { (banco.Estoques, (decimal?)120m, (decimal?)null), (banco.Receitas, null, 120m) },
                         NoBanco(db => db.GetTable<PartidaContabil>().Where(p => p.IdLancamento == lancamento.Id).OrderBy(p => p.Id).ToList())
                             .Select(p => (p.IdContaContabil, p.ValorDebito, p.ValorCredito)).ToArray());

            // Undoing the transfer by cost id removes both movements and the posting, leaving the
            // fixture's balances as they were.
            Assert.True(servico.ExcluiTransferenciaDeRetencoes(banco.Sessao, corpo(new[] { custo.Id })).IsSucesso);
            Assert.Empty(movimentos());
            Assert.Empty(lancamentos());
            // The same DTO, now with the cost's own silo as origin, is refused.
            transferencia.LocalDeOrigem.Id = banco.Silo;
            Assert.Equal("O local de origem da transferência de retenção é o local do custo de armazenagem!", erro(servico.SalvaTransferenciaDeRetencoes(banco.Sessao, corpo(transferencia))));
        }

        [Fact]
        public void custos_enviados_para_a_fila_de_faturamento_e_removidos()
        {
            var (local, contrato, _) = Contrato("G7");
            // A clients account and the CONTA_CONTABIL_CLIENTES parameter pointing at its reduced
            // code 1201 are added for this test.
            var clientes = new ContaContabilEntity { Nome = "CLIENTES", CodigoReduzido = 1201, Grau = 5 };
            Func<int, int, CustoDeArmazenagemEntity> custo = (quinzena, valor) => new CustoDeArmazenagemEntity { IdLocalDeArmazenagem = local, IdItemDeEstoque = banco.Soja,
                Ano = 2025, Mes = 7, NumeroDaQuinzena = quinzena, Estoque = 1000, BaseDeCalculo = 1000, CustoArmazenagem = valor };
            // July costs are used so they stay apart from the fixture's February–April rows; the
            // second fortnight has no storage cost to bill.
            var julho1 = custo(1, 80); var julho2 = custo(2, 0);
            Grava(clientes, new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_CLIENTES", Valor = "1201" }, julho1, julho2);

            // A batch holding a fortnight with nothing to bill is refused with only that fortnight
            // listed, and julho1 is not sent either, as the next call shows.
            Assert.Equal("Quinzenas sem custos monetários de recepção ou armazenagem a faturar:\r\n\r\n2ª quinzena de 07/2025",
                         erro(servico.EnviaCustosDeArmazenagemParaFaturamento(banco.Sessao, corpo(new[] { julho1.Id, julho2.Id }))));
            // julho1 alone is accepted and queued.
            Assert.True(servico.EnviaCustosDeArmazenagemParaFaturamento(banco.Sessao, corpo(new[] { julho1.Id })).IsSucesso);
            var faturavel = NoBanco(db => db.GetTable<FaturavelEntity>().Where(f => f.Origem == "CustoDeArmazenagem" && f.IdOrigem == julho1.Id).ToList()).Single();
            // The billing row carries 80, debits clients, credits storage revenue and is dated 15
            // July, the end of the cost's fortnight.
            Assert.Equal((80m, clientes.Id, banco.Receitas, new DateTime(2025, 7, 15), "Faturamento autorizado"),
                         (faturavel.Valor, faturavel.IdContaDebito, faturavel.IdContaCredito, faturavel.Data, faturavel.Situacao));
            // Sending the same fortnight twice is refused.
            Assert.StartsWith("Quinzenas já enviadas para faturamento", erro(servico.EnviaCustosDeArmazenagemParaFaturamento(banco.Sessao, corpo(new[] { julho1.Id }))));

            Assert.True(servico.RemoveCustosDeArmazenagemDaFilaDeFaturamento(banco.Sessao, corpo(new[] { julho1.Id })).IsSucesso);
            // Removal deletes the billing row itself.
            Assert.Empty(NoBanco(db => db.GetTable<FaturavelEntity>().Cast<FaturavelEntity>().Where(f => f.Id == faturavel.Id).ToList()));
            // It also clears the cost's link to the billing row, so the fortnight can be sent
            // again.
            Assert.Null(NoBanco(db => db.GetTable<CustoDeArmazenagemEntity>().Where(c => c.IdLocalDeArmazenagem == local && c.NumeroDaQuinzena == 1).ToList()).Single().IdFaturavel);
            // Removing again is refused, because the fortnight is no longer in the queue.
            Assert.Equal("Quinzenas não enviadas para faturamento:\r\n\r\n1ª quinzena de 07/2025",
                         erro(servico.RemoveCustosDeArmazenagemDaFilaDeFaturamento(banco.Sessao, corpo(new[] { julho1.Id }))));
        }
    }
}
