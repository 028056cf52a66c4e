/*
 * Lists active units of measure along with their base unit and multiplier, for integration. The
 * query runs when ListaUnidadesDeMedidaAtivas calls ToList.
 */
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Domain.interfaces;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class UnidadeDeMedidaIntegracaoReader : BasicReader
    {
        IQueryable<UnidadeDeMedidaIntegracaoDTO> QueryUnidadesDeMedida
        {
            get
            {
                return (from unidade in Db.GetTable<UnidadeDeMedidaEntity>()
                        where unidade.IsAtiva
                        select new UnidadeDeMedidaIntegracaoDTO()
                        {
                            IdUnidade = unidade.Id,
                            Abreviatura = unidade.Abreviatura,
                            IdUnidadeBasica = unidade.IdUnidadeBasica,
                            QuantidadeDeUnidadesBasicas = unidade.Multiplo
                        });
            }
        }

        public List<UnidadeDeMedidaIntegracaoDTO> ListaUnidadesDeMedidaAtivas()
        {
            return QueryUnidadesDeMedida.ToList();
        }
    }
}
