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
    /// Quotation maps (C12) saved, read, listed, turned into an order and deleted, as
    /// ComprasAPIService's operations call them within the session's unit of work.
    /// </summary>
    public class MapasDeCotacoesTests : IClassFixture<BancoDeComprasFixture>
    {
        private readonly BancoDeComprasFixture banco;

        public MapasDeCotacoesTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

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

        /// <summary>As SalvaMapaDeCotacoes does.</summary>
        private int Salva(MapaDeCotacoesDTO dto) => NaSessao(repositorio =>
        {
            var bo = dto.Id == 0 ? new MapaDeCotacoesBO() : repositorio.MapasDeCotacoes.ConsultaMapa(dto.Id);
            if (bo == null) throw new Exception("Mapa não encontrado!");
            bo.Repositorio = repositorio;
            bo.Atualiza(dto);
            repositorio.MapasDeCotacoes.SalvaMapa(bo);
            repositorio.SubmitChanges();
            return bo.Identificador.Id;
        });

        [Fact]
        public void C12_mapa_salvo_lido_listado_alterado_gera_ordem_e_excluido()
        {
            var outro = NaSessao(repositorio =>
            {
                var fornecedor = new ClienteFornecedorEntity { Nome = "COMERCIAL CAMPO VERDE", Cnpj = "22333444000155", IsFornecedor = true, Ativo = true };
                WorkingUnit.GetDb().GetTable<ClienteFornecedorEntity>().InsertOnSubmit(fornecedor);
                WorkingUnit.GetDb().SubmitChanges();
                return fornecedor.Id;
            });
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
            Salva(new MapaDeCotacoesDTO { IdEmpresa = banco.Empresa, Data = new DateTime(2025, 9, 1), Descricao = "PEÇAS" });

            var lido = NaSessao(r => new MapaDeCotacoesReader().ConsultaMapa(id));
            Assert.Equal(new[] { ("AGROPECUÁRIA BOA SAFRA", 1), ("COMERCIAL CAMPO VERDE", 2) }, lido.Fornecedores.Select(f => (f.NomeDoFornecedor, f.Sequencia)));
            Assert.Equal(new[] { 150m, 142m }, lido.Itens[0].Cotacoes.Select(c => c.ValorUnitario));
            var arvore = NaSessao(r => new MapasDeCotacoesReader().ListaArvore());
            Assert.Equal(2025, arvore.Single().Numero);
            Assert.Equal(new[] { (9, 1), (8, 1) }, arvore.Single().Meses.Select(m => (m.Numero, m.NumeroDeMapas)));
            Assert.Equal(2, NaSessao(r => new MapasDeCotacoesReader().ListaMapasDoAno(2025)).Count);
            Assert.Equal((id, 2, 2), NaSessao(r => new MapasDeCotacoesReader().ListaMapasDoMes(2025, 8)).Select(m => (m.Id, m.NumeroDeFornecedores, m.NumeroDeItens)).Single());

            // The order to a supplier takes the items it quoted, at its prices, tied to the requisition item.
            var ordem = NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id).GeraOrdemDeCompra(outro));
            var item = ordem.Itens.Single();
            Assert.Equal((outro, banco.Adubo, 100m, 142m, 41), (ordem.IdFornecedor, item.IdItem.Value, item.Quantidade, item.ValorUnitario, item.Origens.Single().IdItemDeRequisicao));
            Assert.Equal(2, NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id).GeraOrdemDeCompra(banco.Fornecedor)).Itens.Count);
            Assert.Equal($"Fornecedor 9999 não participa do mapa de cotações {id}!", Assert.Throws<Exception>(() => NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id).GeraOrdemDeCompra(9999))).Message);

            // Updated: the second supplier dropped with its quotes no longer ordering anything.
            lido.Fornecedores.RemoveAt(1);
            lido.Itens[0].Cotacoes.RemoveAt(1);
            Assert.Equal(id, Salva(lido));
            var alterado = NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id));
            Assert.Equal((1, 2, 1), (alterado.Fornecedores.Count, alterado.Itens.Count, alterado.Itens[0].Cotacoes.Count));
            Assert.Equal((lido.Fornecedores[0].Id, lido.Itens[0].Id), (alterado.Fornecedores[0].Id, alterado.Itens[0].Id));
            Assert.Equal($"Fornecedor {outro} não participa do mapa de cotações {id}!", Assert.Throws<Exception>(() => NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id).GeraOrdemDeCompra(outro))).Message);

            // Deleted with its children; a map no longer there is refused.
            NaSessao(r => { r.MapasDeCotacoes.ExcluiMapa(id); r.SubmitChanges(); return 0; });
            Assert.Null(NaSessao(r => r.MapasDeCotacoes.ConsultaMapa(id)));
            Assert.Empty(NaSessao(r => WorkingUnit.GetDb().GetTable<CotacaoDeItemDeMapaEntity>().ToList()));
            Assert.Equal("Mapa não encontrado!", Assert.Throws<Exception>(() => NaSessao(r => { r.MapasDeCotacoes.ExcluiMapa(id); return 0; })).Message);
            Assert.Equal("Mapa não encontrado!", Assert.Throws<Exception>(() => Salva(new MapaDeCotacoesDTO { Id = id })).Message);
        }
    }
}
