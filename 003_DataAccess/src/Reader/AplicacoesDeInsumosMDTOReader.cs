/*
 * Builds one transfer object that holds insumo applications and their lookup lists. The data is
 * filtered by the current user's allowed business units and storage locations, by active flags and
 * by stock type. ListaAplicacoes fills the lists in a fixed order. It first caches the allowed
 * business-unit ids, which the farm query needs, and it derives the agricultural years from the
 * already loaded Lavouras instead of querying again. Every other list comes from its own Db query
 * or join, projected into AplicacoesDeInsumosMDTO's nested types.
 */
using System.Collections.Generic;
using Domain.interfaces;
using System.Linq;
using RemoteMobileDataTransfer.DTO;
using DataAccess.Entity;
using DataAccess.NovaCamada.Generica;
using System;
using Constants.VO;
using DataAccess.Context;

namespace DataAccess.Reader
{
    public partial class AplicacoesDeInsumosMDTOReader : BasicReader
    {
        private readonly IRepositorio repositorio = new Repositorio();
        /// <summary>
        /// A single result instance per reader, so each call to ListaAplicacoes overwrites its
        /// lists and returns this same object.
        /// </summary>
        private readonly AplicacoesDeInsumosMDTO aplicacoes = new AplicacoesDeInsumosMDTO();
        /// <summary>
        /// Set at the start of ListaAplicacoes and read by carregaFazendas, so it must be filled
        /// before that query runs.
        /// </summary>
        private List<int> idsUnidadesDeNegocioPermitidas;

        public AplicacoesDeInsumosMDTO ListaAplicacoes()
        {
            idsUnidadesDeNegocioPermitidas = obtemIdsUnidadesDeNegocioPermitidas();
            aplicacoes.Aplicacoes = carregaAplicacoes();
            aplicacoes.Lavouras = carregaLavouras();
            aplicacoes.Estoques = carregaEstoques();
            aplicacoes.ComprasAReceber = carregaComprasAReceber();
            // Must run after Lavouras is assigned, because the years are grouped from that list.
            aplicacoes.AnosAgricolas = carregaAnosAgricolas();
            aplicacoes.Fazendas = carregaFazendas();
            aplicacoes.Talhoes = carregaTalhoes();
            aplicacoes.Culturas = carregaCulturas();
            aplicacoes.Variedades = carregaVariedades();
            aplicacoes.LocaisDeArmazenagem = carregaLocaisDeArmazenagem();
            aplicacoes.ItensDeEstoque = carregaItensDeEstoque();
            aplicacoes.UnidadesDeMedida = carregaUnidadesDeMedida();

            return aplicacoes;
        }

        private List<int> obtemIdsUnidadesDeNegocioPermitidas()
        {
            return repositorio.UnidadesDeNegocio.ListaIdsDasUnidadesPermitidas(Db.IdUsuario);
        }
        
        /// <summary>
        /// Groups by the id and name pair, so three lavouras in year 7 with the same name give one
        /// entry, while one id with two different names gives two.
        /// </summary>
        private List<AplicacoesDeInsumosMDTO.AnoAgricola> carregaAnosAgricolas() =>
            aplicacoes.Lavouras.GroupBy(lavoura => new {lavoura.IdAnoAgricola, lavoura.NomeDoAnoAgricola}).Select(
                grupo => new AplicacoesDeInsumosMDTO.AnoAgricola
                {
                    Id = grupo.Key.IdAnoAgricola,
                    Nome = grupo.Key.NomeDoAnoAgricola
                }).ToList();

        /// <summary>
        /// Keeps only active farms (Ativa == 1) whose business unit is in the cached allowed list.
        /// </summary>
        private List<AplicacoesDeInsumosMDTO.Fazenda> carregaFazendas() =>
            Db.GetTable<Domain.entity.Fazenda>().Where(fazenda => fazenda.Ativa == 1 && idsUnidadesDeNegocioPermitidas.Contains(fazenda.IdUnidadeDeNegocio)).Select(fazenda =>
                new AplicacoesDeInsumosMDTO.Fazenda
                {
                    Id = fazenda.Id,
                    Nome = fazenda.Nome
                }).ToList();

        private List<AplicacoesDeInsumosMDTO.Cultura> carregaCulturas() =>
            Db.GetTable<CulturaEntity>().Where(cultura => cultura.Ativo).Select(cultura =>
                new AplicacoesDeInsumosMDTO.Cultura
                {
                    Id = cultura.Id,
                    Nome = cultura.Nome
                }).ToList();

        /// <summary>
        /// The inner join on IdCultura returns a variety only if its culture row exists and both
        /// are active.
        /// </summary>
        private List<AplicacoesDeInsumosMDTO.Variedade> carregaVariedades() =>
            Db.GetTable<CulturaEntity>().Join(Db.GetTable<VariedadeEntity>(), cultura => cultura.Id,
                variedade => variedade.IdCultura, (cultura, variedade) => new {cultura, variedade})
                .Where(h => h.cultura.Ativo && h.variedade.Ativo)
                .Select(
                    h => new AplicacoesDeInsumosMDTO.Variedade
                    {
                        Id = h.variedade.Id,
                        IdCultura = h.variedade.IdCultura,
                        Nome = h.variedade.Nome
                    }).ToList();

        private List<AplicacoesDeInsumosMDTO.LocalDeArmazenagem> carregaLocaisDeArmazenagem()
        {
            // Fetched with no arguments, unlike the business-unit ids, which take Db.IdUsuario.
            List<int> idsLocaisPermitidos = repositorio.LocaisDeArmazenagem.ListaIdsDosLocaisPermitidos();
            
            return Db.GetTable<LocalDeArmazenagemEntity>().Where(localDeArmazenagem => idsLocaisPermitidos.Contains(localDeArmazenagem.Id)).Select(localDeArmazenagem =>
                new AplicacoesDeInsumosMDTO.LocalDeArmazenagem
                {
                    Id = localDeArmazenagem.Id,
                    Nome = localDeArmazenagem.Nome,
                    IsArmazenaCombustiveis = localDeArmazenagem.ArmazenaCombustivel,
                    IsArmazenaInsumos = localDeArmazenagem.ArmazenaInsumos
                }).ToList();
        }

        /// <summary>
        /// Uses the same active and insumo-or-fuel filter as carregaUnidadesDeMedida, so both lists
        /// cover the same items.
        /// </summary>
        private List<AplicacoesDeInsumosMDTO.ItemDeEstoque> carregaItensDeEstoque() =>
            Db.GetTable<ItemDeEstoqueEntity>().Where(item => item.Ativo && ( item.IdTipo.Equals(TipoDeEstoqueVO.Insumo.Id)|| item.IdTipo.Equals(TipoDeEstoqueVO.Combustivel.Id))).Select(item =>
                new AplicacoesDeInsumosMDTO.ItemDeEstoque
                {
                    Id = item.Id,
                    IdUnidadeDeMedida = item.IdUnidade,
                    Nome = item.Nome
                }).ToList();

        /// <summary>
        /// Joins those items to their units, groups by unit id and abbreviation, and keeps the
        /// first unit of each group, so each unit in use appears once; five active fuel items
        /// measured in unit 3 give one entry.
        /// </summary>
        private List<AplicacoesDeInsumosMDTO.UnidadeDeMedida> carregaUnidadesDeMedida() =>
            Db.GetTable<ItemDeEstoqueEntity>().Join(Db.GetTable<UnidadeDeMedidaEntity>(), item => item.IdUnidade, unidade => unidade.Id, (item, unidade) => new {item, unidade})
                .Where(h => h.item.Ativo && (h.item.IdTipo.Equals(TipoDeEstoqueVO.Insumo.Id) || h.item.IdTipo.Equals(TipoDeEstoqueVO.Combustivel.Id)))
                .GroupBy(h => new { h.item.IdUnidade, h.unidade.Abreviatura }).Select(grupo => grupo.First().unidade)
                .Select(unidade => new AplicacoesDeInsumosMDTO.UnidadeDeMedida
                {
                    Abreviatura = unidade.Abreviatura,
                    Id = unidade.Id
                }).ToList();
    }
}
