/*
 * Drives approval requests end to end through AdministracaoAPIService. Each test writes source
 * rows with Grava, files a request with solicita, decides it with decide, and then reads the
 * database through NoBanco to check the side effect and the audit rows. solicita puts the
 * operation's payload into the request's Dados as JSON. decide reloads the saved approval before
 * changing its situation, so the service gets back the whole stored record. All tests share the
 * fixture's database and administrator session, so queries filter by the ids created here rather
 * than assuming they see only their own rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants.VO;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;
using static Tests.AdministracaoAPI.BancoDeAdministracaoFixture;

namespace Tests.AdministracaoAPI
{
    /// <summary>
    /// Approvals through AdministracaoAPIService: requested, listed, read and decided, with
    /// the side effect of each kind of operation when approved or rejected.
    /// </summary>
    [Collection("AdministracaoAPI")]
    public class AprovacoesTests
    {
        /// <summary>
        /// Session id of the fixture's administrator login. Requests filed and decided with it show
        /// ADMINISTRADOR as both requester and evaluator.
        /// </summary>
        private readonly string sessao;
        /// <summary>
        /// xUnit builds a new class instance for each test, so nothing is shared between tests
        /// through this field.
        /// </summary>
        private readonly AdministracaoAPIService servico = new AdministracaoAPIService();

        public AprovacoesTests(BancoDeAdministracaoFixture banco)
        {
            sessao = banco.Sessao;
        }

        /// <summary>
        /// Files a new request with the operation code, the source row id (IdOrigem) and the
        /// serialized payload, and returns the id the service assigns. Dados asserts success first,
        /// so a refused request fails the test here. A null payload serializes to the JSON literal
        /// null.
        /// </summary>
        private int solicita(OperacaoAAprovarVO operacao, int idOrigem, object dados) =>
            Dados<IdentificadorDTO>(servico.SalvaAprovacao(sessao, Corpo(new AprovacaoDTO { CodigoDaOperacao = operacao.Codigo, IdOrigem = idOrigem, Dados = JsonConvert.SerializeObject(dados) }))).Id;

        /// <summary>
        /// Reads the approval back with ConsultaAprovacao and saves it again with only
        /// CodigoDaSituacao changed. The raw response is returned so callers can either assert
        /// IsSucesso or pull the message with Erro.
        /// </summary>
        private ApiResponseDTO decide(int idAprovacao, int situacao)
        {
            var aprovacao = Dados<AprovacaoDTO>(servico.ConsultaAprovacao(sessao, idAprovacao.ToString()));
            aprovacao.CodigoDaSituacao = situacao;
            return servico.SalvaAprovacao(sessao, Corpo(aprovacao));
        }

        /// <summary>
        /// Loads the audit rows for one screen name and source id. Callers use Single or exact
        /// sequences, so any extra audit row also fails them.
        /// </summary>
        private static List<TransacaoRealizadaEntity> auditoria(string tela, int id) =>
            NoBanco(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == tela && t.IdOrigem == id).ToList());

        [Fact]
        public void alteracao_de_vencimento_de_conta_a_pagar_solicitada_listada_aprovada_uma_vez()
        {
            // The account starts with a known due date, so the test can show that filing the
            // request leaves it alone and only the approval moves it.
            int conta = Grava(new ContaAPagar { Origem = "Manual", ValorPrincipal = 100m, DataVencimento = new DateTime(2025, 3, 10) }).Id;
            int id = solicita(OperacaoAAprovarVO.AlteracaoDeVencimentoDeContaAPagar, conta,
                              new AlteracaoDeVencimentoDTO { DataVencimentOriginal = new DateTime(2025, 3, 10), DataVencimentoProposta = new DateTime(2025, 3, 20) });

            // Filters by operation, pending situation and a start date of today, then picks this
            // request by id, since the shared database may hold other pending requests.
            var pendentes = Dados<AprovacoesDTO>(servico.ListaAprovacoes(sessao, Corpo(new FiltroDeAprovacoesDTO
            {
                CodigoDaOperacao = OperacaoAAprovarVO.AlteracaoDeVencimentoDeContaAPagar.Codigo, CodigoDaSituacao = SituacaoDeAprovacaoVO.Pendente, DataInicial = DateTime.Today
            }))).Aprovacoes;
            var pendente = pendentes.Single(a => a.Id == id);
            // Each list entry carries the operation description, the requester's name and the
            // situation as text, not only their codes.
            Assert.Equal(("Alteração de vencimento de conta a pagar", "ADMINISTRADOR", "Pendente"), (pendente.DescricaoDaOperacao, pendente.UsuarioSolicitante.Nome, pendente.Situacao));
            // ConsultaUltimaAprovacao locates the request by operation code and source id, both
            // passed as strings.
            Assert.Equal(id, Dados<AprovacaoDTO>(servico.ConsultaUltimaAprovacao(sessao, OperacaoAAprovarVO.AlteracaoDeVencimentoDeContaAPagar.Codigo.ToString(), conta.ToString())).Id);
            Assert.Equal(new DateTime(2025, 3, 10), NoBanco(db => db.GetTable<ContaAPagar>().Cast<ContaAPagar>().Single(c => c.Id == conta).DataVencimento));

            // Approval applies the proposed due date, records the evaluator and writes one audit
            // row.
            Assert.True(decide(id, SituacaoDeAprovacaoVO.Aprovada).IsSucesso);
            Assert.Equal(new DateTime(2025, 3, 20), NoBanco(db => db.GetTable<ContaAPagar>().Cast<ContaAPagar>().Single(c => c.Id == conta).DataVencimento));
            var aprovada = Dados<AprovacaoDTO>(servico.ConsultaAprovacao(sessao, id.ToString()));
            Assert.Equal((true, "ADMINISTRADOR"), (aprovada.IsAprovada, aprovada.UsuarioAvaliador.Nome));
            // The audit text shows both dates as day/month/year and names the requester.
            Assert.Equal("Vencimento alterado de 10/03/2025 para 20/03/2025 conforme solicitação de ADMINISTRADOR", auditoria("CONTAS A PAGAR", conta).Single().Parametros);

            // A second decision on an approved request is refused, so its effect is applied only
            // once.
            Assert.Equal("Aprovação já aprovada!", Erro(decide(id, SituacaoDeAprovacaoVO.Indeferida)));
            // A body with no Id and an unknown operation code is refused.
            Assert.Equal("Operação a aprovar inválida!", Erro(servico.SalvaAprovacao(sessao, Corpo(new AprovacaoDTO { CodigoDaOperacao = 99 }))));
            // An Id that matches no stored approval is refused.
            Assert.Equal("Registro da aprovação não encontrado!", Erro(servico.SalvaAprovacao(sessao, Corpo(new AprovacaoDTO { Id = 9999 }))));
        }

        /// <summary>
        /// Fixes the company, client, crop year and currency ids at 1 and sets the cash-flow date
        /// equal to the due date.
        /// </summary>
        private int contaAReceber(int idOrigem, string origem, int parcela, DateTime vencimento, decimal valor) => Grava(new ContaAReceber
        {
            IdEmpresa = 1, IdCliente = 1, IdAnoAgricola = 1, IdMoeda = 1, Origem = origem, IdOrigem = idOrigem, NumeroParcela = parcela,
            DataVencimento = vencimento, DataFluxoDeCaixa = vencimento, ValorPrincipal = valor
        }).Id;

        [Fact]
        public void vencimento_de_conta_a_receber_indeferido_sem_efeito_e_recusado_se_a_conta_mudou()
        {
            int conta = contaAReceber(0, "Manual", 1, new DateTime(2025, 4, 1), 50m);
            var alteracao = new AlteracaoDeVencimentoDTO { DataVencimentOriginal = new DateTime(2025, 4, 1), DataVencimentoProposta = new DateTime(2025, 4, 15) };
            // Rejecting this request leaves the stored due date at its original value.
            int indeferida = solicita(OperacaoAAprovarVO.AlteracaoDeVencimentoDeContaAReceber, conta, alteracao);
            Assert.True(decide(indeferida, SituacaoDeAprovacaoVO.Indeferida).IsSucesso);
            Assert.Equal(new DateTime(2025, 4, 1), NoBanco(db => db.GetTable<ContaAReceber>().Cast<ContaAReceber>().Single(c => c.Id == conta).DataVencimento));

            // The same proposal is filed again. The account's date is then changed directly in the
            // database, so it no longer equals DataVencimentOriginal.
            int aprovada = solicita(OperacaoAAprovarVO.AlteracaoDeVencimentoDeContaAReceber, conta, alteracao);
            NoBanco(db => { db.GetTable<ContaAReceber>().Cast<ContaAReceber>().Single(c => c.Id == conta).DataVencimento = new DateTime(2025, 4, 5); db.SubmitChanges(); return 0; });
            // At approval the stored date is compared with the request's original date, and a
            // mismatch is refused.
            Assert.Equal("O vencimento da conta a receber foi alterado depois da solicitação!", Erro(decide(aprovada, SituacaoDeAprovacaoVO.Aprovada)));
            // The refused decision is not saved: the request stays pending and can still be
            // decided.
            Assert.True(Dados<AprovacaoDTO>(servico.ConsultaAprovacao(sessao, aprovada.ToString())).IsPendente);
        }

        [Fact]
        public void duplicatas_de_fatura_trocadas_na_aprovacao()
        {
            int fatura = Grava(new FaturaEntity { IdEmpresa = 1, IdCliente = 1, IdAnoAgricola = 1, DataDeEmissao = new DateTime(2025, 5, 1), ValorTotalBruto = 300m, ValorTotalLiquido = 300m }).Id;
            // Two parcels of 150 each add up to the invoice total of 300.
            int primeira = contaAReceber(fatura, "Fatura", 1, new DateTime(2025, 6, 1), 150m), segunda = contaAReceber(fatura, "Fatura", 2, new DateTime(2025, 7, 1), 150m);
            // The proposal keeps the first parcel by its Id, leaves the second out and adds two
            // parcels with no Id. Three parcels of 100 still total 300.
            int id = solicita(OperacaoAAprovarVO.AlteracaoDeDuplicatasDeFaturaDeVenda, fatura, new AlteracaoDeDuplicatasDTO
            {
                DuplicatasPropostas = new List<AlteracaoDeDuplicatasDTO.DuplicataDTO>
                {
                    new AlteracaoDeDuplicatasDTO.DuplicataDTO { Id = primeira, NumeroParcela = 1, DataVencimento = new DateTime(2025, 6, 10), Valor = 100m },
                    new AlteracaoDeDuplicatasDTO.DuplicataDTO { NumeroParcela = 2, DataVencimento = new DateTime(2025, 6, 20), Valor = 100m },
                    new AlteracaoDeDuplicatasDTO.DuplicataDTO { NumeroParcela = 3, DataVencimento = new DateTime(2025, 6, 30), Valor = 100m }
                }
            });
            Assert.True(decide(id, SituacaoDeAprovacaoVO.Aprovada).IsSucesso);
            var parcelas = NoBanco(db => db.GetTable<ContaAReceber>().Where(c => c.Origem == "Fatura" && c.IdOrigem == fatura).OrderBy(c => c.NumeroParcela).ToList());
            Assert.Equal(new[] { (1, new DateTime(2025, 6, 10), 100m), (2, new DateTime(2025, 6, 20), 100m), (3, new DateTime(2025, 6, 30), 100m) },
                         parcelas.Select(c => (c.NumeroParcela, c.DataVencimento, c.ValorPrincipal)));
            // The parcel proposed with an Id keeps that row; only its date and value change.
            Assert.Equal(primeira, parcelas[0].Id);
            // The old second parcel, absent from the proposal, no longer belongs to the invoice,
            // so parcel 2 is a new row.
            Assert.DoesNotContain(parcelas, c => c.Id == segunda);
            Assert.Equal("APROVAÇÃO", auditoria("FATURAS", fatura).Single().Acao);
        }

        [Fact]
        public void ajuste_de_estoque_aprovado_dentro_da_alcada_com_movimento_e_lancamento()
        {
            int ano = Grava(new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) }).Id;
            int grupo = Grava(new GrupoDeEstoqueEntity { Nome = "INSUMOS" }).Id;
            int item = Grava(new ItemDeEstoqueEntity { Nome = "ADUBO", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo }).Id;
            int local = Grava(new LocalDeArmazenagemEntity { Nome = "GALPÃO", Ativo = true, IdEmpresa = 1 }).Id;
            var solicitacao = new SolicitacaoDeAjusteDeEstoqueDTO
            {
                Ajuste = new AjusteDeEstoqueDTO
                {
                    Item = new AjusteDeEstoqueDTO.ItemDTO { Id = item, IdUnidade = 1 }, Local = new AjusteDeEstoqueDTO.LocalDTO { Id = local }, Natureza = "ENTRADA",
                    DataReferencia = new DateTime(2025, 2, 1), Quantidade = 10m, CustoMedio = 30m, Valor = 300m, Historico = "Inventário",
                    LancamentoContabil = new LancamentoContabilDTO
                    {
                        IdEmpresa = 1, IdAnoAgricola = ano, DataReferencia = new DateTime(2025, 2, 1), Historico = "Ajuste de estoque", Origem = "MovimentoDeEstoque", Valor = 300m,
                        Partidas = new List<LancamentoContabilDTO.Partida>
                        {
                            new LancamentoContabilDTO.Partida { IdContaContabil = 11, ValorDebito = 300m }, new LancamentoContabilDTO.Partida { IdContaContabil = 31, ValorCredito = 300m }
                        }
                    }
                }
            };
            // IdOrigem is 0 because the stock movement does not exist yet. The whole adjustment,
            // with its accounting entry, travels in the payload.
            int recusada = solicita(OperacaoAAprovarVO.AjusteDeEstoque, 0, solicitacao);
            // With the administrator's starting purchase limit the approval is refused, and the
            // request stays pending.
            Assert.Equal("Alçada insuficiente!", Erro(decide(recusada, SituacaoDeAprovacaoVO.Aprovada)));

            // Raising ValorAlcadaCompras to 1000, above the adjustment value of 300, lets the same
            // request be approved.
            NoBanco(db => { db.GetTable<UsuarioEntity>().Single(u => u.Nome == "ADMINISTRADOR").ValorAlcadaCompras = 1000m; db.SubmitChanges(); return 0; });
            Assert.True(decide(recusada, SituacaoDeAprovacaoVO.Aprovada).IsSucesso);
            var movimento = NoBanco(db => db.GetTable<MovimentoDeEstoque>().Single(m => m.IdItem == item));
            Assert.Equal(("Ajuste", 10m, 300m), (movimento.Origem, movimento.Quantidade, movimento.Valor));
            // The accounting entry is linked to the movement through Origem MovimentoDeEstoque and
            // the movement's id, which exists only after approval.
            var lancamento = NoBanco(db => db.GetTable<LancamentoContabilEntity>().Single(l => l.Origem == "MovimentoDeEstoque" && l.IdOrigem == movimento.Id));
            Assert.Equal(300m, lancamento.Valor);
            // The audit row is keyed by the new movement's id, not by the request's IdOrigem of 0.
            Assert.Single(auditoria("AJUSTE DE ESTOQUE", movimento.Id));
        }

        [Fact]
        public void compra_sem_ordem_e_medicao_aprovadas_ou_indeferidas_guardam_a_situacao()
        {
            int fornecedor = Grava(new ClienteFornecedorEntity { Nome = "FORNECEDOR SEM ORDEM", Cnpj = "11222333000181", IsFornecedor = true, Ativo = true }).Id;
            int empresa = Grava(new EmpresaEntity { Nome = "AGRO COMPRAS", Ativa = true }).Id;
            // Each note starts with SituacaoDeCompraSemOrdem pending, and the decision writes its
            // outcome back to that column.
            Func<int, int> nota = numero => Grava(new NotaFiscalDeFornecedorEntity
            {
                NumeroNotaFiscal = numero, SerieNotaFiscal = "1", DataDeEmissao = new DateTime(2025, 5, 10), DataDeEntrada = new DateTime(2025, 5, 12),
                IdAnoAgricola = 1, IdEmpresa = empresa, IdFornecedor = fornecedor, IdTipoDeEntrada = 1, SituacaoDeCompraSemOrdem = SituacaoDeAprovacaoVO.Pendente, ValorLiquido = 80m
            }).Id;
            int aprovada = nota(7001), indeferida = nota(7002);
            Func<int, int?> situacao = id => NoBanco(db => db.GetTable<NotaFiscalDeFornecedorEntity>().Cast<NotaFiscalDeFornecedorEntity>().Single(n => n.Id == id).SituacaoDeCompraSemOrdem);

            // Dados is used here only to assert success; the returned identifier is discarded.
            Dados<IdentificadorDTO>(decide(solicita(OperacaoAAprovarVO.CompraSemOrdem, aprovada, null), SituacaoDeAprovacaoVO.Aprovada));
            Assert.True(decide(solicita(OperacaoAAprovarVO.CompraSemOrdem, indeferida, null), SituacaoDeAprovacaoVO.Indeferida).IsSucesso);
            Assert.Equal((SituacaoDeAprovacaoVO.Aprovada, SituacaoDeAprovacaoVO.Indeferida), (situacao(aprovada), situacao(indeferida)));
            // Each decision writes exactly one audit row, and its action matches the outcome.
            Assert.Equal(new[] { "APROVAÇÃO" }, auditoria("NOTAS FISCAIS DE FORNECEDORES", aprovada).Select(t => t.Acao));
            Assert.Equal(new[] { "INDEFERIMENTO" }, auditoria("NOTAS FISCAIS DE FORNECEDORES", indeferida).Select(t => t.Acao));

            int medicao = Grava(new MedicaoDeServicoEntity { Quantidade = 12m, Valor = 1200m }).Id;
            Assert.True(decide(solicita(OperacaoAAprovarVO.MedicaoAcimaDaContratada, medicao, null), SituacaoDeAprovacaoVO.Indeferida).IsSucesso);
            Assert.Equal(SituacaoDeAprovacaoVO.Indeferida, NoBanco(db => db.GetTable<MedicaoDeServicoEntity>().Cast<MedicaoDeServicoEntity>().Single(m => m.Id == medicao).Aprovacao));
            // Filing succeeds for a source id that has no row. The missing measurement is caught
            // only when the decision is applied.
            Assert.Equal("Medição não encontrada!", Erro(decide(solicita(OperacaoAAprovarVO.MedicaoAcimaDaContratada, 9999, null), SituacaoDeAprovacaoVO.Aprovada)));
        }

        [Fact]
        public void pagamento_com_acrescimo_aprovado_paga_o_titulo_e_nao_paga_alem_do_saldo()
        {
            int conta = Grava(new ContaAPagar { Origem = "Manual", ValorPrincipal = 100m, DataVencimento = new DateTime(2025, 3, 10) }).Id;
            // Builds a payment of the given principal plus 3 of interest and 2 of fine, so a
            // principal of 100 pays 105.
            Func<decimal, Domain.dto.PagamentoDeTitulosDTO> pagamento = principal => new Domain.dto.PagamentoDeTitulosDTO
            {
                DataDoPagamento = new DateTime(2025, 3, 15), Titulos = new List<Domain.dto.PagamentoDeTitulosDTO.Titulo>
                {
                    new Domain.dto.PagamentoDeTitulosDTO.Titulo { IdContaAPagar = conta, ValorPrincipal = principal, ValorDosJuros = 3m, ValorDaMulta = 2m }
                }
            };
            Assert.True(decide(solicita(OperacaoAAprovarVO.PagamentoDeTituloComAcrescimo, conta, pagamento(100m)), SituacaoDeAprovacaoVO.Aprovada).IsSucesso);
            // One payment row holds principal and charges together: 100 + 3 + 2 = 105.
            Assert.Equal(105m, NoBanco(db => db.GetTable<PagamentoDeTituloEntity>().Single(p => p.IdContaAPagar == conta).ValorPago));
            Assert.Equal("PAGAMENTO", auditoria("CONTAS A PAGAR", conta).Single().Acao);

            // After the first payment the open balance is zero, so even 1 of principal exceeds it.
            // Filing is accepted, and the balance check runs only at approval.
            int excedente = solicita(OperacaoAAprovarVO.PagamentoDeTituloComAcrescimo, conta, pagamento(1m));
            Assert.Equal($"Valor a pagar maior que o saldo em aberto da conta {conta}!", Erro(decide(excedente, SituacaoDeAprovacaoVO.Aprovada)));
            // The refused approval adds no second payment row.
            Assert.Single(NoBanco(db => db.GetTable<PagamentoDeTituloEntity>().Where(p => p.IdContaAPagar == conta).ToList()));
        }
    }
}
