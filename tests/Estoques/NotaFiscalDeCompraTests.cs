/*
 * Tests of NotaFiscalDeCompraBO's update from the purchase-screen DTO and from an integration
 * request, and of the reader that lists missing NSUs. The first test needs no database. The other
 * two open a unit without a session on TESTE_ESTOQUES, which the shared Estoques collection
 * fixture recreates, and close it in a finally block. The update tests check which existing
 * objects are kept, how retentions add up and when the referenced output-note flag is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataTransfer.DTO;
using Domain.Compras;
using Xunit;

namespace Tests.Estoques
{
    /// <summary>
    /// Rules of NotaFiscalDeCompraBO's two updates (purchase screen and integrated systems).
    /// </summary>
    [Collection("Estoques")]
    public class NotaFiscalDeCompraTests
    {
        /// <summary>
        /// Builds a note with one item (Id 3) and one IRRF retention of 15; each given output-note
        /// id becomes a reference numbered from 1, so order and duplicates can be varied.
        /// </summary>
        private static NotaFiscalDeCompraDTO nota(params int[] idsNotasDeSaida) => new NotaFiscalDeCompraDTO
        {
            Empresa = new NotaFiscalDeCompraDTO.EmpresaDTO { Id = 1 },
            Itens = new List<NotaFiscalDeCompraDTO.ItemDTO> { new NotaFiscalDeCompraDTO.ItemDTO { Id = 3, ValorLiquido = 50 } },
            Retencoes = new NotaFiscalDeCompraDTO.RetencoesDeImpostosDTO
            {
                ValorTotal = 15,
                Itens = new List<NotaFiscalDeCompraDTO.RetencaoDTO> { new NotaFiscalDeCompraDTO.RetencaoDTO { NomeDoImposto = "IRRF", Valor = 15, Percentagem = 1.5m } }
            },
            NotasReferenciadas = idsNotasDeSaida.Select((id, i) => new NotaFiscalDeCompraDTO.NotaReferenciadaDTO { Id = i + 1, IdNotaDeSaidaReferenciada = id }).ToList()
        };

        [Fact]
        public void AtualizacaoReaproveitaItensERetencoesEApontaMudancaDasNotasDeSaida()
        {
            var bo = new NotaFiscalDeCompraBO();
            // Going from no references to 5 and 7 raises the flag.
            bo.Atualiza(nota(5, 7));
            var item = bo.Itens.Single();
            var retencao = bo.Retencoes.Itens.Single();
            Assert.True(bo.IsNotasDeSaidaReferenciadasAlteradas);
            // Gives the references ids 1 to n, which the next update matches against the DTO's
            // reference ids.
            salva(bo);

            // Same item and retention Ids, so the objects are kept; 7, 5, 5 is the same set as 5,
            // 7, so order and repeats don't raise the flag.
            bo.Atualiza(nota(7, 5, 5));
            Assert.Same(item, bo.Itens.Single());
            Assert.Same(retencao, bo.Retencoes.Itens.Single());
            Assert.Equal(15m, bo.Retencoes.ValorTotal);
            Assert.False(bo.IsNotasDeSaidaReferenciadasAlteradas);
            salva(bo);

            // Dropping 7 changes the set, so the flag is raised again.
            bo.Atualiza(nota(5));
            Assert.True(bo.IsNotasDeSaidaReferenciadasAlteradas);

            // Saved references carry the ids the next update matches them by.
            void salva(NotaFiscalDeCompraBO n)
            {
                for (int i = 0; i < n.NotasReferenciadas.Count; i++)
                    n.NotasReferenciadas[i].Id = i + 1;
            }
        }

        [Fact]
        public void IntegracaoSomaRetencoesComBaseDaPrimeiraETrocaOsItens()
        {
            try
            {
                // No session is opened, so no user is attached to this unit.
                WorkingUnit.InitWithoutSession("TESTE_ESTOQUES");
                var bo = new NotaFiscalDeCompraBO { Repositorio = new Repositorio() };
                var requisicao = new NotaFiscalDeEntradaIntegracaoRequestDTO
                {
                    IdNota = 9,
                    Itens = new List<NotaFiscalDeEntradaIntegracaoRequestDTO.ItemDTO>
                    {
                        new NotaFiscalDeEntradaIntegracaoRequestDTO.ItemDTO
                        {
                            IdItem = 4,
                            ProdutoOuServico = new NotaFiscalDeEntradaIntegracaoRequestDTO.ProdutoOuServicoDTO { Quantidade = 2, ValorLiquido = 1000 },
                            Icms = new NotaFiscalDeEntradaIntegracaoRequestDTO.TributoDTO { Cst = "00", Aliquota = 12 }
                        }
                    },
                    Retencoes = new List<NotaFiscalDeEntradaIntegracaoRequestDTO.RetencaoDTO>
                    {
                        new NotaFiscalDeEntradaIntegracaoRequestDTO.RetencaoDTO { NomeDoImposto = "IRRF", Percentagem = 1.5m, ValorDaBaseDeCalculo = 1000, ValorDaRetencao = 15 },
                        new NotaFiscalDeEntradaIntegracaoRequestDTO.RetencaoDTO { NomeDoImposto = "INSS", Percentagem = 3m, ValorDaBaseDeCalculo = 900, ValorDaRetencao = 30 }
                    }
                };
                bo.Atualiza(requisicao);
                // Applied twice: the items are replaced rather than appended, and the two
                // retentions are not doubled.
                bo.Atualiza(requisicao);

                var item = bo.Itens.Single();
                // The request's IdNota is copied onto each item.
                Assert.Equal(9, item.IdNota);
                Assert.Equal(0m, item.ValorIcms);
                Assert.Equal(12m, item.AliquotaIcms);
                // Percentages add up (1.5 + 3 = 4.5) and so do the amounts (15 + 30 = 45), but the
                // base is the first retention's 1000, not 900 or their sum.
                Assert.Equal(4.5m, bo.Retencoes.PercentagemTotal);
                Assert.Equal(1000m, bo.Retencoes.ValorDaBaseDeCalculo);
                Assert.Equal(45m, bo.Retencoes.ValorTotal);
                Assert.Equal(2, bo.Retencoes.Itens.Count);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void NsusAusentesSaoOsVinteMaioresQueFaltamAteOUltimoLido()
        {
            try
            {
                WorkingUnit.InitWithoutSession("TESTE_ESTOQUES");
                var repositorio = new Repositorio();
                // The controls and events below use the digits-only form of each company's
                // formatted document number.
                var empresa = new DataAccess.Entity.EmpresaEntity { Nome = "FAZENDA", RazaoSocial = "FAZENDA LTDA", CnpjCpf = "12.345.678/0001-90", Ativa = true };
                var semEventos = new DataAccess.Entity.EmpresaEntity { Nome = "OUTRA", RazaoSocial = "OUTRA LTDA", CnpjCpf = "98.765.432/0001-10", Ativa = true };
                WorkingUnit.GetDb().GetTable<DataAccess.Entity.EmpresaEntity>().InsertAllOnSubmit(new[] { empresa, semEventos });
                // The last NSU read is 30 and an event exists only for 30, so 1 to 29 are missing.
                repositorio.ControlesNsu.SalvaControleNsu(new ControleNsuBO { CnpjCpfDestinatario = "12345678000190", UltimoNsu = "000000000000030" });
                repositorio.ControlesNsu.SalvaControleNsu(new ControleNsuBO { CnpjCpfDestinatario = "98765432000110", UltimoNsu = "000000000000005" });
                repositorio.EventosDFe.SalvaEventos(new[] { new EventoDFeBO { CnpjCpfDestinatario = "12345678000190", Nsu = "000000000000030", ChaveDeAcesso = "1", DataDeEmissao = DateTime.Today, DataDoRecebimento = DateTime.Today } });
                // One submit stores the companies, controls and event and fills empresa.Id.
                repositorio.SubmitChanges();

                var ausentes = new DataAccess.Reader.EventoDFeReader().ListaNsusAusentes(empresa.Id);
                // Only the twenty highest gaps are listed, from 29 down to 10, in the same
                // 15-digit zero-padded form.
                Assert.Equal(20, ausentes.Count);
                Assert.Equal("000000000000029", ausentes.First());
                Assert.Equal("000000000000010", ausentes.Last());
                // A company whose control has no events behind it gets an empty list.
                Assert.Empty(new DataAccess.Reader.EventoDFeReader().ListaNsusAusentes(semEventos.Id));
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
