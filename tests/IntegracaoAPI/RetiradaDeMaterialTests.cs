using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Domain.Estoques;
using VeldeVik.localServices;
using Xunit;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// RetiradaDeMaterialIntegracaoService in the order SalvaRetiradaDeMaterial runs it, inside a
    /// transaction of TESTE_INTEGRACAO_API that is never committed.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class RetiradaDeMaterialTests
    {
        [Fact]
        public void I17_retirada_valida_baixa_a_ficha_ao_custo_medio_e_contabiliza_no_centro_de_custo_e_recusa_pedido_incompleto()
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeIntegracaoFixture.Banco);
                WorkingUnit.StartTransaction();
                var db = WorkingUnit.GetDb();
                db.IdUsuario = 1;
                Action<BasicEntity[]> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                };
                var ano = new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) };
                var despesa = new ContaContabilEntity { Nome = "MATERIAIS DE CONSUMO", CodigoReduzido = 3201, Grau = 5, ExigeCentroDeCustos = true };
                var estoque = new ContaContabilEntity { Nome = "ESTOQUE DE MATERIAIS", CodigoReduzido = 1105, Grau = 5 };
                var local = new LocalDeArmazenagemEntity { Nome = "DEPÓSITO", Ativo = true, IdEmpresa = 1 };
                var centro = new CentroDeCustoEntity { Nome = "OFICINA", Ativo = true, IdUnidade = 4 };
                var unidade = new UnidadeDeMedidaEntity { Abreviatura = "UN", Nome = "UNIDADE", IsAtiva = true, Multiplo = 1 };
                grava(new BasicEntity[] { ano, despesa, estoque, local, centro, unidade });
                var grupo = new GrupoDeEstoqueEntity { Nome = "MATERIAIS", IdContaContabil = estoque.Id, IdCustoDespesa = despesa.Id };
                grava(new BasicEntity[] { grupo });
                var luva = new ItemDeEstoqueEntity { Nome = "LUVA", Ativo = true, IdTipo = 1, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id };
                grava(new BasicEntity[] { luva });
                grava(new BasicEntity[] { new MovimentoDeEstoque { IdItem = luva.Id, IdLocal = local.Id, IdUsuario = 1, DataReferencia = new DateTime(2025, 1, 2), DataEHora = DateTime.Now,
                                                                   Natureza = "ENTRADA", Quantidade = 10m, Valor = 50m, CustoMedio = 5m, Origem = "Ajuste", IdUnidadeDeMedida = unidade.Id,
                                                                   Multiplo = 1, NumeroDeVolumes = 10, IdUnidadeDeVolume = unidade.Id } });
                var repositorio = new Repositorio();

                // Every fault of an incomplete request is reported at once.
                var incompleta = new RetiradaDeMaterialIntegracaoRequestDTO
                {
                    Data = "31/02/2025", IdLocalDeArmazenagem = 999, IdCentroDeCusto = 0,
                    Itens = new List<RetiradaDeMaterialIntegracaoRequestDTO.Item> { new RetiradaDeMaterialIntegracaoRequestDTO.Item { IdItemDeEstoque = luva.Id, IdLote = 0, Quantidade = 0 } }
                };
                Assert.Equal(new[] { "Data inválida!", "Local de armazenagem não encontrado!", "Centro de custo não informado!", "Item 1: Lote inválido!", "Item 1: Quantidade inválida!" },
                             new RetiradaDeMaterialIntegracaoService(repositorio).ValidaRetirada(incompleta));

                var retirada = new RetiradaDeMaterialIntegracaoRequestDTO
                {
                    Data = "10/01/2025", IdLocalDeArmazenagem = local.Id, IdCentroDeCusto = centro.Id, NumeroDoDocumento = "RM-1",
                    Itens = new List<RetiradaDeMaterialIntegracaoRequestDTO.Item> { new RetiradaDeMaterialIntegracaoRequestDTO.Item { IdItemDeEstoque = luva.Id, Quantidade = 4 } }
                };
                var servico = new RetiradaDeMaterialIntegracaoService(repositorio);
                Assert.Empty(servico.ValidaRetirada(retirada));
                var fichas = repositorio.FichasDeEstoque.ListaFichas(local.Id, new List<int> { luva.Id }, retirada.DataConvertida);
                repositorio.Associa(fichas);
                servico.GeraBaixasDeEstoque(fichas, retirada);
                repositorio.FichasDeEstoque.SalvaFichas(fichas);
                repositorio.SubmitChanges();
                var lancamentos = servico.ContabilizaBaixasDeEstoque(retirada);
                repositorio.LancamentosContabeis.Salva(lancamentos);
                repositorio.SubmitChanges();

                var saida = db.GetTable<MovimentoDeEstoque>().Where(m => m.IdItem == luva.Id && m.Natureza == "SAIDA").ToList().Single();
                Assert.Equal((4m, 20m, "RM-1", "Integração"), (saida.Quantidade, saida.Valor, saida.NumeroDocumento, saida.Origem));
                var lancamento = lancamentos.Single();
                Assert.Equal(("MovimentoDeEstoque", saida.Id, "RETIRADA DE 4 UN DE LUVA VIA INTEGRAÇÃO", ano.Id), (lancamento.Origem, lancamento.IdOrigem, lancamento.Historico, lancamento.IdAnoAgricola));
                var partidas = db.GetTable<PartidaContabil>().Where(p => p.IdLancamento == lancamento.Id).ToList();
                Assert.Equal(new[] { (despesa.Id, (int?)centro.Id, (int?)4, (decimal?)20m, (decimal?)null), (estoque.Id, null, null, null, 20m) },
                             partidas.OrderBy(p => p.ValorCredito.HasValue).Select(p => (p.IdContaContabil, p.IdCentroDeCusto, p.IdUnidadeDeNegocio, p.ValorDebito, p.ValorCredito)).ToArray());

                // A group without a cost/expense account stops the posting.
                var semDespesa = new GrupoDeEstoqueEntity { Nome = "SEM DESPESA", IdContaContabil = estoque.Id };
                grava(new BasicEntity[] { semDespesa });
                luva.IdGrupoDeEstoque = semDespesa.Id;
                db.SubmitChanges();
                Assert.Equal($"Grupo de estoque do item {luva.Id} não possui ID de custo/despesa!",
                             Assert.Throws<Exception>(() => new RetiradaDeMaterialIntegracaoService(new Repositorio()).ContabilizaBaixasDeEstoque(retirada)).Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
