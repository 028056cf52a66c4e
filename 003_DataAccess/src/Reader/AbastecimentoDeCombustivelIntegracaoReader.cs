/*
 * Builds the list of fuel fill-ups sent to integration. The fill-ups of the period come from
 * AbastecimentoDeCombustivelReader. Four lookup tables are read whole into dictionaries, and each
 * fill-up is projected into a DTO carrying both the ids and the matching names.
 */
using Domain;
using DataTransfer;
using DataAccess.Entity;
using DataTransfer.DTO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class AbastecimentoDeCombustivelIntegracaoReader : BasicReader
    {
        /// <summary>
        /// The fill-ups of the period (both days whole), as AbastecimentoDeCombustivelReader lists
        /// them, with the names of the asset, fuel, place and cost centre.
        /// </summary>
        public List<AbastecimentoDeCombustivelIntegracaoDTO> ListaAbastecimentos(DateTime dataInicial, DateTime dataFinal)
        {
            // Only the Abastecimentos list of the other reader's result is used here, and the
            // period filter is applied by that reader.
            var abastecimentos = new AbastecimentoDeCombustivelReader().ListaAbastecimentos(dataInicial, dataFinal).Abastecimentos;
            // Each table is loaded once and keyed by id, so every fill-up is matched in memory
            // instead of by a query per row.
            var bens = Db.GetTable<ItemDeImobilizadoEntity>().ToDictionary(i => i.Id);
            var itens = Db.GetTable<ItemDeEstoqueEntity>().ToDictionary(i => i.Id, i => i.Nome);
            var locais = Db.GetTable<LocalDeArmazenagemEntity>().ToDictionary(l => l.Id, l => l.Nome);
            var centros = Db.GetTable<CentroDeCustoEntity>().ToDictionary(c => c.Id, c => c.Nome);
            // A lookup with no matching row yields null, so a missing asset, fuel, place or cost
            // centre leaves that name blank instead of failing. The cost centre id is nullable, so
            // it is checked for null before the lookup. Data is an eight-digit year-month-day
            // string.
            return abastecimentos.Select(a => new AbastecimentoDeCombustivelIntegracaoDTO
            {
                IdAbastecimento = a.Id,
                Data = a.DataReferencia.ToString("yyyyMMdd"),
                IdItemDeImobilizado = a.IdItemDeImobilizado,
                CodigoDeFrota = bens.ContainsKey(a.IdItemDeImobilizado) ? bens[a.IdItemDeImobilizado].CodigoDeFrota : null,
                DescricaoDoBem = bens.ContainsKey(a.IdItemDeImobilizado) ? bens[a.IdItemDeImobilizado].Descricao : null,
                IdItemDeEstoque = a.IdItemDeEstoque,
                Combustivel = itens.ContainsKey(a.IdItemDeEstoque) ? itens[a.IdItemDeEstoque] : null,
                IdLocalDeArmazenagem = a.IdLocalDeArmazenagem,
                LocalDeArmazenagem = locais.ContainsKey(a.IdLocalDeArmazenagem) ? locais[a.IdLocalDeArmazenagem] : null,
                IdCentroDeCusto = a.IdCentroDeCusto,
                CentroDeCusto = a.IdCentroDeCusto != null && centros.ContainsKey(a.IdCentroDeCusto.Value) ? centros[a.IdCentroDeCusto.Value] : null,
                Quantidade = a.Quantidade,
                CustoMedio = a.CustoMedio,
                ValorTotal = a.ValorTotal
            }).ToList();
        }
    }
}
