/*
 * Tests the sales registers' domain objects, repositories and readers directly against a test
 * database. The helper naUnidade wraps each piece of work in its own unit of work and transaction
 * and commits only if the work returns normally. Tests build their own parent rows, then carry the
 * committed ids into later units, so every read sees data from a finished transaction. The checks
 * cover how child lists are saved and removed, which accounting rule wins, how IBS/CBS records
 * follow their origin's key, what reports and lists return, and which inputs are refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using DataTransfer.DTO.IbsCbsIsDTO;
using Domain.Estoques;
using Domain.Vendas;
using Tests.Framework;
using Xunit;

namespace Tests.Vendas
{
    /// <summary>
    /// Rules of the sales registers: operation natures and their children, IBS/CBS groups.
    /// </summary>
    public class VendasTests : IClassFixture<BancoDeTesteFixture>
    {
        /// <summary>
        /// Name of the database every unit of work in these tests opens.
        /// </summary>
        private const string Banco = "TESTE_VENDAS";

        /// <summary>
        /// Runs the work in a fresh unit of work and transaction and commits when it returns. If
        /// the work throws, the commit is skipped, the finally still closes the unit, and the
        /// exception reaches the test, which is what the Assert.Throws checks rely on.
        /// </summary>
        private static T naUnidade<T>(Func<Repositorio, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                WorkingUnit.StartTransaction();
                var resultado = trabalho(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// One accounting rule and one IBS/CBS row, both for stock group 7, plus whatever
        /// retentions are passed in.
        /// </summary>
        private static NaturezaDeOperacaoDTO naturezaDTO(params NaturezaDeOperacaoDTO.RetencaoDTO[] retencoes) => new NaturezaDeOperacaoDTO
        {
            Nome = "VENDA",
            Descricao = "VENDA DE PRODUÇÃO",
            Cfop = "5101",
            Retencoes = retencoes.ToList(),
            RegrasDeContabilizacao = new List<NaturezaDeOperacaoDTO.RegraDeContabilizacaoDTO> { new NaturezaDeOperacaoDTO.RegraDeContabilizacaoDTO { IdGrupoDeEstoque = 7, IdContaDebitoMovEstoque = 41 } },
            ParametrosIbsCbs = new List<NaturezaDeOperacaoDTO.IbsCbsDTO> { new NaturezaDeOperacaoDTO.IbsCbsDTO { IdGrupoDeEstoque = 7, IdSituacaoTributaria = 1, IdClasseTributaria = 2 } }
        };

        /// <summary>
        /// An id of 0 builds a new nature, any other id loads the stored one, and the DTO's values
        /// are then applied to it. The id returned is read after SubmitChanges, so for a new nature
        /// it is the generated key.
        /// </summary>
        private static int salvaNatureza(NaturezaDeOperacaoDTO dto) => naUnidade(r =>
        {
            var natureza = dto.Id == 0 ? new NaturezaDeOperacaoBO() : r.NaturezasDeOperacoes.Consulta(dto.Id);
            natureza.Atualiza(dto);
            r.NaturezasDeOperacoes.Salva(natureza);
            r.SubmitChanges();
            return natureza.Id;
        });

        [Fact]
        public void NaturezaNovaGravaOsFilhosComASuaChaveEAlteracaoExcluiOsRetirados()
        {
            int id = salvaNatureza(naturezaDTO(
                new NaturezaDeOperacaoDTO.RetencaoDTO { Nome = "FUNRURAL", Percentagem = 1.5m, ContaDebito = new NaturezaDeOperacaoDTO.ContaContabilDTO { Id = 30 } },
                new NaturezaDeOperacaoDTO.RetencaoDTO { Nome = "SENAR", Percentagem = 0.2m, ContaDebito = new NaturezaDeOperacaoDTO.ContaContabilDTO { Id = 31 } }));

            var lida = naUnidade(r => r.NaturezasDeOperacoes.Consulta(id));
            Assert.Equal(new[] { "FUNRURAL", "SENAR" }, lida.Retencoes.Select(x => x.Nome).OrderBy(n => n));
            // Each child list is saved with the parent's new key, even though the DTO children
            // carried none.
            Assert.All(lida.Retencoes, x => Assert.Equal(id, x.IdNaturezaDeOperacao));
            Assert.Equal(id, lida.RegrasDeContabilizacao.Single().IdNaturezaDeOperacao);
            Assert.Equal(id, lida.QuadroDeIbsCbs.Single().IdNaturezaDeOperacao);

            var funrural = lida.Retencoes.Single(x => x.Nome == "FUNRURAL");
            // The update keeps FUNRURAL by id and timestamp and changes its rate from 1.5 to 1.2.
            // SENAR is simply left out.
            var alteracao = naturezaDTO(new NaturezaDeOperacaoDTO.RetencaoDTO { Id = funrural.Id, TimeStamp = funrural.TimeStamp, Nome = "FUNRURAL", Percentagem = 1.2m, ContaDebito = new NaturezaDeOperacaoDTO.ContaContabilDTO { Id = 30 } });
            alteracao.Id = id;
            alteracao.TimeStamp = lida.TimeStamp;
            // Empties the accounting rules, so the save should remove the stored rule as well.
            alteracao.RegrasDeContabilizacao.Clear();
            salvaNatureza(alteracao);

            var alterada = naUnidade(r => r.NaturezasDeOperacoes.Consulta(id));
            // Single proves SENAR was deleted, not kept.
            Assert.Equal(1.2m, alterada.Retencoes.Single().Percentagem);
            Assert.Empty(alterada.RegrasDeContabilizacao);
        }

        [Fact]
        public void FilhoDesconhecidoEExclusaoDeNaturezaInexistenteSaoRecusados()
        {
            int id = salvaNatureza(naturezaDTO());
            // Retention id 999 is not one of this nature's children.
            var dto = naturezaDTO(new NaturezaDeOperacaoDTO.RetencaoDTO { Id = 999, Nome = "X" });
            dto.Id = id;
            // Assert.Throws needs the exact Exception type, not a subclass.
            Assert.Throws<Exception>(() => salvaNatureza(dto));
            // Deleting a nature id that matches no row also throws.
            Assert.Throws<Exception>(() => naUnidade(r => { r.NaturezasDeOperacoes.Exclui(987654); return 0; }));
        }

        [Fact]
        public void RegraDoProdutoPrevaleceSobreADoGrupo()
        {
            var natureza = new NaturezaDeOperacaoBO();
            // Both rules cover group 7; only the second also names product 50.
            natureza.AdicionaRegrasDeContabilizacao(new[]
            {
                new NaturezaDeOperacaoBO.RegraDeContabilizacaoBO { IdGrupoDeEstoque = 7, IdContaDebitoMovEstoque = 1 },
                new NaturezaDeOperacaoBO.RegraDeContabilizacaoBO { IdProduto = 50, IdGrupoDeEstoque = 7, IdContaDebitoMovEstoque = 2 }
            });
            // Product 50 matches both rules and gets account 2: the product rule wins.
            Assert.Equal(2, natureza.ObtemRegraDeContabilizacao(new ItemDeEstoqueBO { Id = 50, IdGrupoDeEstoque = 7 }).IdContaDebitoMovEstoque);
            // Product 51 has no rule of its own, so it falls back to group 7's rule.
            Assert.Equal(1, natureza.ObtemRegraDeContabilizacao(new ItemDeEstoqueBO { Id = 51, IdGrupoDeEstoque = 7 }).IdContaDebitoMovEstoque);
            // Group 8 has no rule at all, and the lookup returns null.
            Assert.Null(natureza.ObtemRegraDeContabilizacao(new ItemDeEstoqueBO { Id = 52, IdGrupoDeEstoque = 8 }));
        }

        [Fact]
        public void IbsCbsDoMesmoItemEAtualizadoESegueAChaveDoItem()
        {
            // The tax situation is committed in its own unit, so its id can be used in the next
            // one.
            int idCst = naUnidade(r =>
            {
                var cst = new SituacaoTributariaEntity { Cst = "000", Descricao = "TRIBUTAÇÃO INTEGRAL", IsIBSCBS = true };
                r.Db.GetTable<SituacaoTributariaEntity>().InsertOnSubmit(cst);
                r.SubmitChanges();
                return cst.Id;
            });
            var item = new NaturezaDeOperacaoBO();
            naUnidade(r =>
            {
                // No origin id is set when the record is created.
                var ibsCbs = new IbsCbsBO { Repositorio = r, Origem = "Item de NFe" };
                ibsCbs.Atualiza(new IbsCbsDTO { SituacaoTributaria = new SituacaoTributariaDTO { Id = idCst }, VBC = 100m, PCBS = 0.9m });
                // With the handler attached, setting the nature's id to 501 before saving is what
                // gives the record its origin key: the read below finds it under 501.
                item.PropertyChanged += ibsCbs.OrigemChanged;
                item.Id = 501;
                r.IbsCbs.SalvaIbsCbs(ibsCbs);
                r.SubmitChanges();
                return 0;
            });
            Assert.Equal("000", naUnidade(r => new IbsCbsReader().Consulta("Item de NFe", 501).SituacaoTributaria.Cst));
            naUnidade(r =>
            {
                // Saves again for the same origin and id, this time with a new base value and no
                // tax situation.
                var ibsCbs = new IbsCbsBO { Repositorio = r, Origem = "Item de NFe", IdOrigem = 501 };
                ibsCbs.Atualiza(new IbsCbsDTO { VBC = 200m });
                r.IbsCbs.SalvaIbsCbs(ibsCbs);
                r.SubmitChanges();
                return 0;
            });

            var lidos = naUnidade(r => new IbsCbsReader().Lista("Item de NFe", new[] { 501 }));
            // Single shows the second save updated the record for 501 instead of adding another.
            Assert.Equal(200m, lidos.Single().VBC);
            // The situation the second save left out is now empty.
            Assert.Null(lidos.Single().SituacaoTributaria);
            // Setting the situation id on the loaded object and reading it through the repository
            // resolves it to the stored CST again.
            var bo = naUnidade(r => { var x = r.IbsCbs.ConsultaIbsCbs("Item de NFe", 501); x.Repositorio = r; x.IdCST = idCst; return x.SituacaoTributaria.Cst; });
            Assert.Equal("000", bo);
        }
            [Fact]
        public void RelatorioDeItensTrazSoNotasDoPeriodoEEmparelhaVolumesPorPosicao()
        {
            // Parents are submitted before the stock item and the invoices, since each later row
            // needs the ids of the earlier ones.
            int idNota = naUnidade(r =>
            {
                var db = r.Db;
                var empresa = new EmpresaEntity { Nome = "FAZENDA", RazaoSocial = "FAZENDA LTDA", Ativa = true };
                var cliente = new ClienteFornecedorEntity { Nome = "CEREALISTA", Ativo = true };
                var unidade = new UnidadeDeMedidaEntity { Abreviatura = "KG", Nome = "QUILO", Multiplo = 1, IsAtiva = true };
                var grupo = new GrupoDeEstoqueEntity { Nome = "GRÃOS", IdContaContabil = 1 };
                var natureza = new NaturezaDeOperacaoEntity { Nome = "VENDA" };
                db.GetTable<EmpresaEntity>().InsertOnSubmit(empresa);
                db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(cliente);
                db.GetTable<UnidadeDeMedidaEntity>().InsertOnSubmit(unidade);
                db.GetTable<GrupoDeEstoqueEntity>().InsertOnSubmit(grupo);
                db.GetTable<NaturezaDeOperacaoEntity>().InsertOnSubmit(natureza);
                r.SubmitChanges();
                var soja = new ItemDeEstoqueEntity { Nome = "SOJA", Ativo = true, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id, CodigoNcm = "12019000" };
                db.GetTable<ItemDeEstoqueEntity>().InsertOnSubmit(soja);
                r.SubmitChanges();
                // Both invoices share every field except the date, so only the date decides
                // whether one falls in the period.
                NotaFiscalDeSaidaEntity nota(DateTime emissao) => new NotaFiscalDeSaidaEntity { IdEmpresa = empresa.Id, IdCliente = cliente.Id, IdNaturezaDeOperacao = natureza.Id, DataDeEmissao = emissao, DataDeSaida = emissao, NumeroNotaFiscal = "1", SerieNotaFiscal = "1" };
                // 10 April falls inside the April report; 1 June falls outside it.
                var dentro = nota(new DateTime(2026, 4, 10));
                var fora = nota(new DateTime(2026, 6, 1));
                db.GetTable<NotaFiscalDeSaidaEntity>().InsertAllOnSubmit(new[] { dentro, fora });
                r.SubmitChanges();
                // The in-period invoice gets two items and the out-of-period invoice one.
                foreach (var n in new[] { dentro, dentro, fora })
                    db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().InsertOnSubmit(new ItemDeNotaFiscalDeSaidaEntity { IdNota = n.Id, IdItem = soja.Id, IdUnidadeDeMedida = unidade.Id, Quantidade = 1000, ValorUnitario = 2, ValorTotal = 2000, ValorLiquido = 2000 });
                // Only one volume row, on the in-period invoice.
                db.GetTable<VolumeDeNotaFiscalDeSaidaEntity>().InsertOnSubmit(new VolumeDeNotaFiscalDeSaidaEntity { IdNota = dentro.Id, Especie = "GRANEL", Quantidade = 3 });
                r.SubmitChanges();
                return dentro.Id;
            });

            var relatorio = naUnidade(r => new RelatorioDeItensDeNotasFiscaisDeSaidaReader().GeraRelatorio(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30)));
            var nota = Assert.Single(relatorio.Notas);
            Assert.Equal(idNota, nota.Id);
            Assert.Equal("FAZENDA LTDA", nota.RazaoSocialDaEmpresa);
            // The report pairs volumes with items by position: the first item gets the single
            // volume of 3 and the second gets null.
            Assert.Equal(new int?[] { 3, null }, nota.Itens.Select(i => i.Volume));
            Assert.All(nota.Itens, i => Assert.Equal("KG", i.UnidadeDeMedida));
        }
            [Fact]
        public void ComControleDeAcessoSoAsNaturezasPermitidasAoUsuarioSaoListadas()
        {
            // Two natures are created, the access-control parameter is turned on, and user 1 is
            // allowed only PERMITIDA.
            naUnidade(r =>
            {
                var permitida = new NaturezaDeOperacaoEntity { Nome = "PERMITIDA", Descricao = "A PERMITIDA" };
                var outra = new NaturezaDeOperacaoEntity { Nome = "OUTRA", Descricao = "B OUTRA" };
                r.Db.GetTable<NaturezaDeOperacaoEntity>().InsertAllOnSubmit(new[] { permitida, outra });
                r.Db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = "CONTROLAR_ACESSO_POR_NATUREZA_DE_OPERACAO", Valor = "S" });
                r.SubmitChanges();
                r.Db.GetTable<PermissaoDeAcessoANaturezaDeOperacaoEntity>().InsertOnSubmit(new PermissaoDeAcessoANaturezaDeOperacaoEntity { IdNatureza = permitida.Id, IdUsuario = 1 });
                r.SubmitChanges();
                // Clears the cached system parameters so the next read sees the new parameter.
                DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
                return 0;
            });

            // The user id is set on the context before listing, so the list is filtered for user
            // 1.
            var nomes = naUnidade(r => { r.Db.IdUsuario = 1; return new NaturezaDeOperacaoReader().Lista().Select(n => n.Nome).ToList(); });
            Assert.Contains("PERMITIDA", nomes);
            Assert.DoesNotContain("OUTRA", nomes);
        }
            [Fact]
        public void ServicoNbsDesconhecidoOuComSituacaoInexistenteERecusado()
        {
            // An id that matches no stored service is refused.
            Assert.Throws<Exception>(() => naUnidade(r => { new DataAccess.Repository.ServicoNbsRepository().SalvaServico(new Domain.Servicos.ServicoNbsBO { Id = 99999, Codigo = "1.0101.11.00" }); return 0; }));
            // The refusal comes when SituacaoTributaria is read, because no situation with that id
            // exists.
            Assert.Throws<Exception>(() => naUnidade(r => new Domain.Servicos.ServicoNbsBO { Repositorio = r, IdSituacaoTributaria = 99999 }.SituacaoTributaria));
        }

        [Fact]
        public void SoServicosNbsDeDozeCaracteresSaoAnaliticos()
        {
            // All three services are saved in one unit and listed before it commits.
            var codigos = naUnidade(r =>
            {
                var repositorio = new DataAccess.Repository.ServicoNbsRepository();
                // The first code is 6 characters long and the other two are 12.
                foreach (var codigo in new[] { "1.0101", "1.0101.11.00", "1.0102.22.00" })
                    repositorio.SalvaServico(new Domain.Servicos.ServicoNbsBO { Codigo = codigo, Nome = "SERVIÇO " + codigo });
                r.SubmitChanges();
                return new ServicoNbsReader().ListaServicosAnaliticos().Select(x => x.Codigo).ToList();
            });
            // Only the two 12-character codes are listed, in that order.
            Assert.Equal(new[] { "1.0101.11.00", "1.0102.22.00" }, codigos);
        }
            [Fact]
        public void ConfirmacaoDaNotaTrazOsItensEAsApropriacoesPorContrato()
        {
            var confirmacao = naUnidade(r =>
            {
                // A confirmation tied to invoice id 7001 directly, with no invoice rows created.
                var entity = new ConfirmacaoDeEntregaEntity { IdNota = 7001, DataDaEntrega = new DateTime(2026, 5, 2) };
                r.Db.GetTable<ConfirmacaoDeEntregaEntity>().InsertOnSubmit(entity);
                r.SubmitChanges();
                var confirmado = new ItemDeConfirmacaoDeEntregaEntity { IdConfirmacao = entity.Id, IdItemDeNota = 1, Quantidade = 30000 };
                // The second item has no quantity yet.
                var pendente = new ItemDeConfirmacaoDeEntregaEntity { IdConfirmacao = entity.Id, IdItemDeNota = 2 };
                r.Db.GetTable<ItemDeConfirmacaoDeEntregaEntity>().InsertAllOnSubmit(new[] { confirmado, pendente });
                r.SubmitChanges();
                // The confirmed item gets 20000 of its 30000 assigned to contract 12.
                r.Db.GetTable<ApropriacaoDeEntregaAContratoDeVendaEntity>().InsertOnSubmit(new ApropriacaoDeEntregaAContratoDeVendaEntity { IdItemDeConfirmacaoDeEntrega = confirmado.Id, IdContrato = 12, Quantidade = 20000 });
                r.SubmitChanges();
                return r.ConfirmacoesDeEntrega.ConsultaConfirmacaoDaNota(7001);
            });

            // Items come back in insertion order: the pending item's quantity is null.
            Assert.Equal(new decimal?[] { 30000, null }, confirmacao.Itens.Select(i => i.Quantidade));
            Assert.Equal(20000, confirmacao.Itens[0].ApropriacaoDoContrato(12).Quantidade);
            // An item with no assignment gives null for the contract.
            Assert.Null(confirmacao.Itens[1].ApropriacaoDoContrato(12));
            // An invoice with no confirmation gives null, not an empty object.
            Assert.Null(naUnidade(r => r.ConfirmacoesDeEntrega.ConsultaConfirmacaoDaNota(7002)));
        }
    }
}
