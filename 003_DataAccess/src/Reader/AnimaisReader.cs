using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The animals of the herd: lookup by code, weight performance from their weighings and feed
    /// costs from their lot's consumptions.
    /// </summary>
    public class AnimaisReader : BasicReader
    {
        private IQueryable<AnimalDTO> QueryAnimais =>
            from animal in Db.GetTable<AnimalEntity>()
            join lote in Db.GetTable<LoteDeAnimaisEntity>() on animal.IdLote equals lote.Id
            join local in Db.GetTable<LocalDePecuariaEntity>() on lote.IdLocal equals local.Id
            select new AnimalDTO
            {
                Id = animal.Id,
                Codigo = animal.Codigo,
                IdLote = animal.IdLote,
                NumeroDoLote = lote.Numero,
                IdLocal = lote.IdLocal,
                NomeDoLocal = local.Nome,
                Raca = animal.Raca,
                Sexo = animal.Sexo,
                DataDeNascimento = animal.DataDeNascimento
            };

        /// <summary>
        /// The animal of this code (spaces around it and case ignored) with its last weighing; null
        /// when there is none.
        /// </summary>
        public AnimalDTO ConsultaAnimalPeloCodigo(string codigo)
        {
            var procurado = (codigo ?? string.Empty).Trim().ToUpper();
            var animal = QueryAnimais.FirstOrDefault(a => a.Codigo.Trim().ToUpper() == procurado);
            if (animal == null)
                return null;
            var ultima = Db.GetTable<PesagemDeAnimalEntity>().Where(p => p.IdAnimal == animal.Id)
                           .OrderByDescending(p => p.Data).ThenByDescending(p => p.Id).FirstOrDefault();
            animal.DataDoUltimoPeso = ultima?.Data;
            animal.UltimoPeso = ultima?.Peso;
            return animal;
        }

        /// <summary>
        /// Each animal of the filter's location and lot (0: every lot) weighed in the period (by
        /// day): its first and last weighings there, the gain between them and the gain per day
        /// (zero over a single day), by lot and code.
        /// </summary>
        public List<DesempenhoPorAnimalDTO> ListaDesempenho(FiltroDeDesempenhoPorAnimalDTO filtro)
        {
            var inicio = filtro.DataInicial.Date;
            var fimExclusivo = filtro.DataFinal.Date.AddDays(1);
            var pesagens = (from pesagem in Db.GetTable<PesagemDeAnimalEntity>()
                            join animal in QueryAnimais on pesagem.IdAnimal equals animal.Id
                            where animal.IdLocal == filtro.IdLocal && (filtro.IdLote == 0 || animal.IdLote == filtro.IdLote)
                               && pesagem.Data >= inicio && pesagem.Data < fimExclusivo
                            select new { animal.Id, animal.Codigo, animal.NumeroDoLote, pesagem.Data, pesagem.Peso, IdPesagem = pesagem.Id }).ToList();
            return pesagens.GroupBy(p => new { p.Id, p.Codigo, p.NumeroDoLote })
                           .Select(g =>
                           {
                               var primeira = g.OrderBy(p => p.Data).ThenBy(p => p.IdPesagem).First();
                               var ultima = g.OrderBy(p => p.Data).ThenBy(p => p.IdPesagem).Last();
                               int dias = (ultima.Data.Date - primeira.Data.Date).Days;
                               var ganho = ultima.Peso - primeira.Peso;
                               return new DesempenhoPorAnimalDTO
                               {
                                   IdAnimal = g.Key.Id,
                                   Codigo = g.Key.Codigo,
                                   NumeroDoLote = g.Key.NumeroDoLote,
                                   DataInicial = primeira.Data,
                                   PesoInicial = primeira.Peso,
                                   DataFinal = ultima.Data,
                                   PesoFinal = ultima.Peso,
                                   Dias = dias,
                                   GanhoDePeso = ganho,
                                   GanhoMedioDiario = dias == 0 ? 0 : Math.Round(ganho / dias, 3)
                               };
                           })
                           .OrderBy(d => d.NumeroDoLote).ThenBy(d => d.Codigo)
                           .ToList();
        }

        /// <summary>
        /// The feed consumptions of the animal's lot, each shared among the animals the lot held at
        /// the end of that day (by its herd movements); null for an unknown animal.
        /// </summary>
        public CustosDeAnimalDTO ConsultaCustos(int idAnimal)
        {
            var animal = QueryAnimais.FirstOrDefault(a => a.Id == idAnimal);
            if (animal == null)
                return null;
            var movimentos = Db.GetTable<MovimentoDeRebanhoEntity>().Where(m => m.IdLote == animal.IdLote)
                               .Select(m => new { m.Data, Animais = m.Natureza == "ENTRADA" ? m.NumeroDeAnimais : -m.NumeroDeAnimais }).ToList();
            var consumos = (from consumo in Db.GetTable<ConsumoDeRacoesEntity>()
                            join item in Db.GetTable<ItemDeEstoqueEntity>() on consumo.IdItemDeEstoque equals item.Id
                            where consumo.IdLote == animal.IdLote
                            orderby consumo.Data, consumo.Id
                            select new { consumo.Id, consumo.Data, item.Nome, consumo.Valor }).ToList();
            var custos = new CustosDeAnimalDTO { IdAnimal = animal.Id, Codigo = animal.Codigo };
            foreach (var consumo in consumos)
            {
                int animais = movimentos.Where(m => m.Data.Date <= consumo.Data.Date).Sum(m => m.Animais);
                custos.Custos.Add(new CustosDeAnimalDTO.Custo
                {
                    IdConsumo = consumo.Id,
                    Data = consumo.Data,
                    NomeDoItemDeEstoque = consumo.Nome,
                    ValorDoLote = consumo.Valor,
                    NumeroDeAnimaisDoLote = animais,
                    Valor = animais <= 0 ? 0 : Math.Round(consumo.Valor / animais, 2)
                });
            }
            custos.ValorTotal = custos.Custos.Sum(c => c.Valor);
            return custos;
        }
    }
}
