/*
 * These tests cover agricultural-planning business objects and repositories. Some call BO methods
 * in memory, while others go through naUnidade against the TESTE_PLANEJAMENTO database. naUnidade
 * opens a unit of work, runs the work inside a transaction, and commits only when the work returns
 * without throwing; it always closes the unit in finally. Exceptions from the work reach the
 * caller, so Assert.Throws can compare the domain's message. Rows committed by one test stay in
 * the database, so tests keep to their own years, seasons and products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.DAO;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Financeiro;
using Domain.Graos;
using Domain.PlanejamentoAgricola;
using Tests.Framework;
using Xunit;

namespace Tests.PlanejamentoAgricola
{
    /// <summary>
    /// Rules of agricultural planning: the variable-cost sheet, plot names, estimated product
    /// costs, financing categories and field operations.
    /// </summary>
    public class PlanejamentoAgricolaTests : IClassFixture<BancoDeTesteFixture>
    {
        private const string Banco = "TESTE_PLANEJAMENTO";

        /// <summary>
        /// There is no catch, so a failure skips the commit and the exception passes to
        /// Assert.Throws, while the unit of work is still closed.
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
        /// The line always belongs to field 7, with an area of 20; only the informed area varies
        /// between calls.
        /// </summary>
        private static CustosVariaveisDTO.ItemDTO linha(decimal areaInformada) =>
            new CustosVariaveisDTO.ItemDTO { IdLavoura = 7, AreaDaLavoura = 20m, AreaInformada = areaInformada };

        [Fact]
        public void CelulaDaPlanilhaCustaCoeficienteVezesPrecoVezesAreaEDivideOTotalSemArredondar()
        {
            var custo = new CustoVariavelDeLavouraBO { IdServico = 4 };
            // Arguments after the column: a coefficient of 1.5, account 31 and version 2, as the
            // last assertion shows.
            custo.Atualiza(linha(12.345m), new CustosVariaveisDTO.ColunaDTO { Index = 0, IdItemDeEstoque = 9, Preco = 10.01m }, 1.5m, 31, 2);

            // 1.5 x 10.01 x 12.345 = 185.360175; the area is stored as 12.34 (banker's rounding).
            Assert.Equal(185.36m, custo.CustoVariavelTotal);
            // The per-area cost divides the unrounded total by the unrounded area: 185.360175 /
            // 12.345 = 15.015, which rounds to 15.02.
            Assert.Equal(Decimal.Round(185.360175m / 12.345m, 2), custo.CustoPorUnidadeDeArea);
            Assert.Equal(12.34m, custo.AreaInformada);
            Assert.Equal(1, custo.NumeroDeAplicacoes);
            Assert.Equal(9, custo.IdItemDeEstoque);
            Assert.Equal(4, custo.IdServico);
            Assert.Equal(new[] { 7, 31, 2 }, new[] { custo.IdLavoura, custo.IdContaContabil, custo.IdVersao });
        }

        [Fact]
        public void LinhaSomenteDeAreaZeraOsCustosELimpaItemEServico()
        {
            var custo = new CustoVariavelDeLavouraBO { IdServico = 4, IdItemDeEstoque = 9, PrecoDeCompra = 3m, CustoVariavelTotal = 50m, NumeroDeAplicacoes = 1 };
            // Only the area is updated: account 31 and version 2, with no column or coefficient.
            custo.AtualizaSomenteArea(linha(18.5m), 31, 2);

            Assert.Null(custo.IdItemDeEstoque);
            Assert.Null(custo.IdServico);
            Assert.Equal(0, custo.NumeroDeAplicacoes);
            // The four amounts are checked through their sum.
            Assert.Equal(0m, custo.CustoVariavelTotal + custo.CustoPorUnidadeDeArea + custo.PrecoDeCompra + custo.CoeficienteDeUso);
            // An area of 18.5 is stored unchanged.
            Assert.Equal(18.5m, custo.AreaInformada);
        }

        [Fact]
        public void LavouraNovaCriaOCentroDeCustoNomeadoPeloAnoTalhaoCulturaEAreaEGravaComEle()
        {
            var ids = naUnidade(r =>
            {
                var db = r.Db;
                var fazenda = new Domain.entity.Fazenda { IdEmpresa = 1, Nome = "Fazenda Boa Vista", IdUnidadeDeNegocio = 3, Ativa = 1 };
                var cultura = new CulturaEntity { Nome = "SOJA", Ativo = true };
                var ano = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
                db.GetTable<Domain.entity.Fazenda>().InsertOnSubmit(fazenda);
                db.GetTable<CulturaEntity>().InsertOnSubmit(cultura);
                db.GetTable<AnoAgricolaEntity>().InsertOnSubmit(ano);
                // Each parameter is updated when a row already exists and inserted otherwise, so
                // the test also runs on a database that holds them.
                foreach (var parametro in new Dictionary<string, string> { { "ID_UNIDADE_DE_MEDIDA_DE_LAVOURA", "4" }, { "UNIDADE_DE_AREA", "ha" } })
                {
                    var entity = db.GetTable<ParametroDeSistemaEntity>().FirstOrDefault(p => p.Nome == parametro.Key);
                    if (entity == null)
                        db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(entity = new ParametroDeSistemaEntity { Nome = parametro.Key });
                    entity.Valor = parametro.Value;
                }
                r.SubmitChanges();
                // Written past the repository, so the cached parameters are dropped as the services do.
                DataAccess.Cache.CacheProvider.RecuperaCache(r.DatabaseName).ParametrosDeSistema = null;
                var talhao = new Domain.entity.Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T1", Nome = "T1 - Norte", AreaUtil = 40m };
                var variedade = new VariedadeEntity { Nome = "BRS 284", IdCultura = cultura.Id, Ativo = true, Ciclo = 120 };
                db.GetTable<Domain.entity.Talhao>().InsertOnSubmit(talhao);
                db.GetTable<VariedadeEntity>().InsertOnSubmit(variedade);
                r.SubmitChanges();
                // The returned DTO carries the new ids into the next unit of work, with a field
                // area of 35.
                return new EditaLavouraDTO.LavouraDTO { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCultura = cultura.Id, IdVariedade = variedade.Id, IdEmpresa = 1, Area = 35m, Situacao = true, Safra = "VERÃO" };
            });

            int idLavoura = naUnidade(r =>
            {
                var lavoura = new LavouraBO { Repositorio = r };
                lavoura.Atualiza(ids);
                // The name joins the year, the plot's code and name, the crop and variety, and the
                // area with the unit from UNIDADE_DE_AREA.
                Assert.Equal("2025/2026 - T1 - Norte - SOJA BRS 284 - 35 ha", lavoura.CentroDeCusto.Nome);
                Assert.Equal("BOA VISTA - T1 NORTE - SOJA BRS 284 - 35 ha", lavoura.Descricao);
                Assert.Equal("Produtivo", lavoura.CentroDeCusto.Tipo);
                Assert.True(lavoura.CentroDeCusto.Ativo);
                // Capacity is the field area; IdUnidade 3 comes from the farm's business unit and
                // IdUnidadeDeMedida 4 from ID_UNIDADE_DE_MEDIDA_DE_LAVOURA.
                Assert.Equal(35m, lavoura.CentroDeCusto.Capacidade);
                Assert.Equal(3, lavoura.CentroDeCusto.IdUnidade);
                Assert.Equal(4, lavoura.CentroDeCusto.IdUnidadeDeMedida);

                // As SalvaLavoura does: the cost centre first, so the field can store its Id.
                r.CentrosDeCustos.Salva(lavoura.CentroDeCusto);
                r.SubmitChanges();
                // The cost centre's Id exists only after the submit above.
                lavoura.IdCentroDeCusto = lavoura.CentroDeCusto.Id;
                r.Lavouras.Salva(lavoura);
                r.SubmitChanges();
                return lavoura.Id;
            });

            var lida = naUnidade(r => r.Lavouras.Consulta(idLavoura));
            Assert.True(lida.IdCentroDeCusto > 0);
            Assert.Equal(new object[] { 35m, "VERÃO", ids.IdVariedade }, new object[] { lida.Area, lida.Safra, lida.IdVariedade });
            // Saving a field whose Id is not in the database throws a plain Exception with the
            // domain message.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.Lavouras.Salva(new LavouraBO { Id = idLavoura + 100 }); return 0; }));
            Assert.Equal("Lavoura não encontrada!", erro.Message);
        }

        [Fact]
        public void CodigoENomeDoTalhaoNaoRepeteOCodigoJaContidoNoNome()
        {
            // A name that already starts with the code, in any case, is used as it is.
            Assert.Equal("T1 - NORTE", new TalhaoBO { Codigo = "t1", Nome = "T1 - NORTE" }.CodigoENome);
            // Otherwise the code and the name are joined with a space; a blank name gives the code
            // alone, and a null code gives an empty string.
            Assert.Equal("T2 SUL", new TalhaoBO { Codigo = "T2", Nome = "SUL" }.CodigoENome);
            Assert.Equal("T3", new TalhaoBO { Codigo = "T3", Nome = " " }.CodigoENome);
            Assert.Equal(string.Empty, new TalhaoBO { Codigo = null, Nome = "SEM CODIGO" }.CodigoENome);
        }

        [Fact]
        public void CustosEstimadosNovosRecebemChavesDistintasEAlteracaoDeCustoInexistenteERecusada()
        {
            var custos = naUnidade(r =>
            {
                var novos = new List<CustoEstimadoDeProdutoAgricolaBO>
                {
                    new CustoEstimadoDeProdutoAgricolaBO { IdAnoAgricola = 5, Safra = "VERÃO", IdProduto = 100, CustoUnitario = 80.5m },
                    new CustoEstimadoDeProdutoAgricolaBO { IdAnoAgricola = 5, Safra = "VERÃO", IdProduto = 101, CustoUnitario = 61m },
                    new CustoEstimadoDeProdutoAgricolaBO { IdAnoAgricola = 5, Safra = "INVERNO", IdProduto = 100, CustoUnitario = 40m }
                };
                // Three new costs are saved, two of them for season VERÃO of year 5.
                r.CustosEstimadosDeProdutosAgricolas.SalvaCustos(novos);
                r.SubmitChanges();
                return r.CustosEstimadosDeProdutosAgricolas.ListaCustos(5, "VERÃO");
            });
            Assert.Equal(new[] { 100, 101 }, custos.Select(c => c.IdProduto).OrderBy(i => i));
            // The two listed costs have different keys.
            Assert.Equal(2, custos.Select(c => c.Id).Distinct().Count());

            var erro = Assert.Throws<Exception>(() => naUnidade(r =>
            {
                // Id 9999 does not exist, so the update is refused with a message naming the
                // product.
                r.CustosEstimadosDeProdutosAgricolas.SalvaCustos(new[] { new CustoEstimadoDeProdutoAgricolaBO { Id = 9999, IdProduto = 102, IdAnoAgricola = 5, Safra = "VERÃO" } });
                return 0;
            }));
            Assert.Equal("Custo unitário do produto 102 não encontrado!", erro.Message);
        }

        [Fact]
        public void PoolDeCustosEstimadosRespondeSemConsultarATabela()
        {
            naUnidade(r =>
            {
                r.CustosEstimadosDeProdutosAgricolas.SalvaCustos(new[] { new CustoEstimadoDeProdutoAgricolaBO { IdAnoAgricola = 6, Safra = "SAFRINHA", IdProduto = 200, CustoUnitario = 10m } });
                r.SubmitChanges();
                return 0;
            });
            naUnidade(r =>
            {
                var repositorio = new DataAccess.Repository.CustoEstimadoDeProdutoAgricolaRepository();
                // CriaPool loads the costs of year 6 SAFRINHA into this repository instance, and
                // later lookups are answered from that pool.
                repositorio.CriaPool(6, "SAFRINHA");
                repositorio.SalvaCustos(new[] { new CustoEstimadoDeProdutoAgricolaBO { IdAnoAgricola = 6, Safra = "SAFRINHA", IdProduto = 201, CustoUnitario = 12m } });
                r.SubmitChanges();

                // Product 200 is found from the pool even when asked with year 0 and no season.
                Assert.Equal(10m, repositorio.ConsultaCusto(200, 0, null).CustoUnitario);
                // Product 201 was saved after the pool was built, so the pool does not have it,
                // while a fresh repository reads it from the table.
                Assert.Null(repositorio.ConsultaCusto(201, 6, "SAFRINHA"));
                Assert.Equal(12m, new DataAccess.Repository.CustoEstimadoDeProdutoAgricolaRepository().ConsultaCusto(201, 6, "SAFRINHA").CustoUnitario);
                return 0;
            });
        }

        [Fact]
        public void ExclusaoDeCategoriaDeFinanciamentoInexistenteERecusada()
        {
            int id = naUnidade(r =>
            {
                var categoria = new CategoriaDeFinanciamentoBO { Nome = "CUSTEIO" };
                r.CategoriasDeFinanciamento.SalvaCategoria(categoria);
                r.SubmitChanges();
                return categoria.Id;
            });
            naUnidade(r => { r.CategoriasDeFinanciamento.ExcluiCategoria(id); r.SubmitChanges(); return 0; });

            Assert.Null(naUnidade(r => r.CategoriasDeFinanciamento.ConsultaCategoria(id)));
            // A second delete of the same category is refused.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.CategoriasDeFinanciamento.ExcluiCategoria(id); return 0; }));
            Assert.Equal("Categoria não encontrada!", erro.Message);
        }

        [Fact]
        public void OperacaoAgricolaTemNomeUnicoENaoSeExcluiEnquantoUmContratoAUsa()
        {
            var operacao = naUnidade(r =>
            {
                // Get(0) gives an entity that Save inserts, after which entity.Id holds the new
                // id.
                var entity = GenericDAO<OperacaoAgricolaEntity>.Get(0);
                entity.Nome = "PULVERIZAÇÃO";
                entity.IdUnidadeDeMedida = 1;
                entity.Ativa = true;
                Assert.False(GenericDAO<OperacaoAgricolaEntity>.Save(entity).HasErrors);
                var contrato = new ContratoDeServicoAgricolaEntity { IdEmpresa = 1, IdFornecedor = 1, DataInicio = new DateTime(2026, 1, 1), DataTermino = new DateTime(2026, 12, 31) };
                r.Db.GetTable<ContratoDeServicoAgricolaEntity>().InsertOnSubmit(contrato);
                r.SubmitChanges();
                // A contract line that refers to the operation is what blocks the delete below.
                r.Db.GetTable<OperacaoDeContratoDeServicoAgricolaEntity>().InsertOnSubmit(new OperacaoDeContratoDeServicoAgricolaEntity { IdContratoDeServicoAgricola = contrato.Id, IdOperacaoAgricola = entity.Id, IdCultura = 1, IdUnidadeDeMedida = 1, Quantidade = 10m, Valor = 5m, ValorTotal = 50m });
                r.SubmitChanges();
                return entity;
            });

            naUnidade(r =>
            {
                // A new entity with a name already in use is not unique, while the stored entity
                // compared with itself is.
                Assert.False(new OperacaoAgricolaDAO().IsUnique(new OperacaoAgricolaEntity { Nome = "PULVERIZAÇÃO" }));
                Assert.True(new OperacaoAgricolaDAO().IsUnique(GenericDAO<OperacaoAgricolaEntity>.Get(operacao.Id)));
                string mensagem;
                // The delete is refused and explains why in the message.
                Assert.False(GenericDAO<OperacaoAgricolaEntity>.Delete(GenericDAO<OperacaoAgricolaEntity>.Get(operacao.Id), out mensagem));
                Assert.NotEqual(string.Empty, mensagem);
                return 0;
            });
        }
    }
}
