using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Queries;
using DataTransfer.DTO;
using DataTransfer.Helpers;
using Domain.DataTransfer.DTO;
using Domain.entity;
using Domain.Helpers;
using Domain.interfaces;
using Infra.Helpers;
using System;
using System.Data.Linq;
using System.Linq;
using DataAccess.Entity;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    /// <summary>
    /// Declares no members; only what the base reader provides is available.
    /// </summary>
    public class RankingDasEmbaladeirasReader : BasicReader
    {
        /// <summary>
        /// The packers of the day's production of a packing house (orders of that packing house),
        /// with the boxes they scanned that day and the net kg of those boxes (each box weighs what
        /// its pallet's technical sheet says); the most kg first, then by name.
        /// </summary>
        public RankingDasEmbaladeirasDTO GeraRanking(DateTime dataDaProducao, int idPackingHouse)
        {
            var inicio = dataDaProducao.Date;
            var fim = inicio.AddDays(1);
            var producao = (from caixa in Db.GetTable<CaixaPackingEntity>()
                            join pallet in Db.GetTable<PalletDaProducaoPackingEntity>() on caixa.IdPalletDaProducao equals pallet.Id
                            join ordem in Db.GetTable<OrdemDeProducaoPackingEntity>() on pallet.IdOrdemDeProducao equals ordem.Id
                            join ficha in Db.GetTable<FichaTecnicaPackingEntity>() on pallet.IdFichaTecnica equals ficha.Id
                            join embaladeira in Db.GetTable<EmbaladeiraEntity>() on caixa.IdEmbaladeira equals embaladeira.Id
                            where ordem.IdPackingHouse == idPackingHouse && caixa.DataEHoraDaBipagem >= inicio && caixa.DataEHoraDaBipagem < fim
                            group ficha.PesoLiquido by new { embaladeira.Id, embaladeira.Nome } into caixasDaEmbaladeira
                            select new RankingDasEmbaladeirasDTO.EmbaladeiraDTO
                            {
                                Id = caixasDaEmbaladeira.Key.Id,
                                Nome = caixasDaEmbaladeira.Key.Nome,
                                ProducaoCaixas = caixasDaEmbaladeira.Count(),
                                ProducaoKg = caixasDaEmbaladeira.Sum()
                            }).ToList();
            return new RankingDasEmbaladeirasDTO
            {
                Embaladeiras = producao.OrderByDescending(e => e.ProducaoKg).ThenBy(e => e.Nome).ToList()
            };
        }
    }
}
