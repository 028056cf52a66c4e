/*
 * Tests the quotation-map operations of ComprasAPIService in one sequence: save, read, the year
 * and month tree, order generation per supplier, update and deletion. NaSessao runs direct checks
 * inside a transaction that commits on success, and rolls back and rethrows on error. dados turns
 * a refused response into an Exception carrying the service message, so Assert.Throws can compare
 * those messages. Salva and GeraOrdem wrap the two service calls used repeatedly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Compras;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// Quotation maps saved, read, listed, turned into an order and deleted, as
    /// ComprasAPIService's operations call them within the session's unit of work.
    /// </summary>
    public class MapasDeCotacoesTests : IClassFixture<BancoDeComprasFixture>
    {
        private readonly BancoDeComprasFixture banco;

        public MapasDeCotacoesTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// The rollback in the catch undoes partial writes before the exception moves on, and the
        /// finally closes the unit of work in either case.
        /// </summary>
        private T NaSessao<T>(Func<Repositorio, T> acao)
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var resultado = acao(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            catch
            {
                WorkingUnit.RollbackTransaction();
                throw;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        private readonly VeldeVik.services.ComprasAPIService servico = new VeldeVik.services.ComprasAPIService();

        private static System.IO.Stream corpo(object conteudo) => new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(conteudo)));

        /// <summary>The service's answer, its refusal thrown.</summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            if (!resposta.IsSucesso)
                throw new Exception(resposta.Mensagem);
            // A response without data yields default(T), which lets deletions be checked without a
            // payload.
            return resposta.Dados == null ? default(T) : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        private int Salva(MapaDeCotacoesDTO dto) => dados<IdentificadorDTO>(servico.SalvaMapaDeCotacoes(banco.Sessao, corpo(dto))).Id;

        /// <summary>
        /// The order request is a map supplier DTO holding only the map id and the supplier id.
        /// </summary>
        private OrdemDeCompraDTO GeraOrdem(int idMapa, int idFornecedor) =>
            dados<OrdemDeCompraDTO>(servico.GeraOrdemDeCompra(banco.Sessao, corpo(new MapaDeCotacoesDTO.FornecedorDTO { IdMapa = idMapa, IdFornecedor = idFornecedor })));

        [Fact]
        public void mapa_salvo_lido_listado_alterado_gera_ordem_e_excluido()
        {
            // The second supplier is inserted through WorkingUnit's table directly, and the
            // repository the action is given goes unused.
            var outro = NaSessao(repositorio =>
            {
                var fornecedor = new ClienteFornecedorEntity { Nome = "COMERCIAL CAMPO VERDE", Cnpj = "22333444000155", IsFornecedor = true, Ativo = true };
                WorkingUnit.GetDb().GetTable<ClienteFornecedorEntity>().InsertOnSubmit(fornecedor);
                WorkingUnit.GetDb().SubmitChanges();
                return fornecedor.Id;
            });
            // The input goes to the first supplier at 150 and to the second at 142, tied to
            // requisition item 41. The freight item has a description but no stock item, and only
            // the first supplier quotes it.
            var dto = new MapaDeCotacoesDTO
            {
                IdEmpresa = banco.Empresa, Data = new DateTime(2025, 8, 4), Descricao = "INSUMOS DO PLANTIO",
                Fornecedores = { new MapaDeCotacoesDTO.FornecedorDTO { IdFornecedor = banco.Fornecedor }, new MapaDeCotacoesDTO.FornecedorDTO { IdFornecedor = outro, NomeDoContato = "ANA" } },
                Itens =
                {
                    new MapaDeCotacoesDTO.ItemDTO { IdItemDeEstoque = banco.Adubo, IdItemDeRequisicao = 41, Quantidade = 100,
                        Cotacoes = { new MapaDeCotacoesDTO.CotacaoDTO { IdFornecedor = banco.Fornecedor, ValorUnitario = 150 }, new MapaDeCotacoesDTO.CotacaoDTO { IdFornecedor = outro, ValorUnitario = 142 } } },
                    new MapaDeCotacoesDTO.ItemDTO { Descricao = "FRETE", Quantidade = 1, Cotacoes = { new MapaDeCotacoesDTO.CotacaoDTO { IdFornecedor = banco.Fornecedor, ValorUnitario = 800 } } }
                }
            };
            var id = Salva(dto);
            // A second, empty map in another month gives the tree two months.
            Salva(new MapaDeCotacoesDTO { IdEmpresa = banco.Empresa, Data = new DateTime(2025, 9, 1), Descricao = "PEÇAS" });

            var lido = dados<MapaDeCotacoesDTO>(servico.ConsultaMapaDeCotacoes(banco.Sessao, id.ToString()));
            // Suppliers come back with their names and sequence numbers 1 and 2, in the order they
            // were sent.
            Assert.Equal(new[] { ("AGROPECUÁRIA BOA SAFRA", 1), ("COMERCIAL CAMPO VERDE", 2) }, lido.Fornecedores.Select(f => (f.NomeDoFornecedor, f.Sequencia)));
            Assert.Equal(new[] { 150m, 142m }, lido.Itens[0].Cotacoes.Select(c => c.ValorUnitario));
            var arvore = dados<List<MapasDeCotacoesDTO.Ano>>(servico.ListaArvoreDeMapasDeCotacoes(banco.Sessao));
            Assert.Equal(2025, arvore.Single().Numero);
            // Months are listed newest first, each with its count of maps.
            Assert.Equal(new[] { (9, 1), (8, 1) }, arvore.Single().Meses.Select(m => (m.Numero, m.NumeroDeMapas)));
            Assert.Equal(2, dados<List<MapasDeCotacoesDTO.Mapa>>(servico.ListaMapasDeCotacoesDoAno(banco.Sessao, "2025")).Count);
            // The month listing counts the suppliers and items of the first map: 2 and 2.
            Assert.Equal((id, 2, 2), dados<List<MapasDeCotacoesDTO.Mapa>>(servico.ListaMapasDeCotacoesDoMes(banco.Sessao, "2025", "8")).Select(m => (m.Id, m.NumeroDeFornecedores, m.NumeroDeItens)).Single());

            // The order to a supplier takes the items it quoted, at its prices, tied to the requisition item.
            var ordem = GeraOrdem(id, outro);
            // The second supplier quoted only the input, so its order has one item: 100 units at
            // its own 142, originating from requisition item 41.
            var item = ordem.Itens.Single();
            Assert.Equal((outro, banco.Adubo, 100m, 142m, 41), (ordem.IdFornecedor, item.IdItem.Value, item.Quantidade, item.ValorUnitario, item.Origens.Single().IdItemDeRequisicao));
            // The first supplier quoted both the input and the freight, so its order has two
            // items.
            Assert.Equal(2, GeraOrdem(id, banco.Fornecedor).Itens.Count);
            Assert.Equal($"Fornecedor 9999 não participa do mapa de cotações {id}!", Assert.Throws<Exception>(() => GeraOrdem(id, 9999)).Message);

            // Updated: the second supplier dropped with its quotes no longer ordering anything.
            lido.Fornecedores.RemoveAt(1);
            lido.Itens[0].Cotacoes.RemoveAt(1);
            // Saving the read DTO again returns the same id, so the map is updated rather than
            // created.
            Assert.Equal(id, Salva(lido));
            var alterado = NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id));
            Assert.Equal((1, 2, 1), (alterado.Fornecedores.Count, alterado.Itens.Count, alterado.Itens[0].Cotacoes.Count));
            // The remaining supplier and item keep their ids, so they are updated in place while
            // the removed rows are dropped.
            Assert.Equal((lido.Fornecedores[0].Id, lido.Itens[0].Id), (alterado.Fornecedores[0].Id, alterado.Itens[0].Id));
            // With its supplier row and quote gone, the second supplier is refused like an unknown
            // one.
            Assert.Equal($"Fornecedor {outro} não participa do mapa de cotações {id}!", Assert.Throws<Exception>(() => GeraOrdem(id, outro)).Message);

            // Deleted with its children; a map no longer there is refused.
            dados<object>(servico.ExcluiMapaDeCotacoes(banco.Sessao, corpo(id)));
            Assert.Null(NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id)));
            // The whole quote table is empty afterwards, so the map's quotes went with it.
            Assert.Empty(NaSessao(r => WorkingUnit.GetDb().GetTable<CotacaoDeItemDeMapaEntity>().ToList()));
            Assert.Equal("Mapa não encontrado!", Assert.Throws<Exception>(() => dados<object>(servico.ExcluiMapaDeCotacoes(banco.Sessao, corpo(id)))).Message);
            // Saving with the id of a deleted map is refused with the same message as deleting it
            // again.
            Assert.Equal("Mapa não encontrado!", Assert.Throws<Exception>(() => Salva(new MapaDeCotacoesDTO { Id = id })).Message);
        }
    }
}
