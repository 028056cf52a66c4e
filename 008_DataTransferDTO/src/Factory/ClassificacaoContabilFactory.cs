using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace DataTransfer.Factory
{
    /// <summary>
    /// Builds an accounting classification from the partidas of a posted entry (a partida's value
    /// is its debit, or else its credit), or from a bare value before anything is posted.
    /// </summary>
    public class ClassificacaoContabilFactory
    {
        /// <summary>
        /// One line of the value, with no account yet.
        /// </summary>
        public ClassificacaoContabilDTO Cria(decimal valor)
        {
            return new ClassificacaoContabilDTO { Itens = new List<ClassificacaoContabilDTO.Item> { new ClassificacaoContabilDTO.Item { Valor = valor } } };
        }

        public ClassificacaoContabilDTO Cria(int idEmpresa, LancamentoContabilDTO.Partida partida)
        {
            return Cria(idEmpresa, new[] { partida });
        }

        /// <summary>
        /// One line per partida.
        /// </summary>
        public ClassificacaoContabilDTO Cria(int idEmpresa, IEnumerable<LancamentoContabilDTO.Partida> partidas)
        {
            return new ClassificacaoContabilDTO { IdEmpresa = idEmpresa, Itens = partidas.Select(p => item(p, p.ValorDebito ?? p.ValorCredito ?? 0m)).ToList() };
        }

        /// <summary>
        /// One line on the partida's account for the given share of its value.
        /// </summary>
        public ClassificacaoContabilDTO Cria(int idEmpresa, LancamentoContabilDTO.Partida partida, decimal valor)
        {
            return new ClassificacaoContabilDTO { IdEmpresa = idEmpresa, Itens = new List<ClassificacaoContabilDTO.Item> { item(partida, valor) } };
        }

        private static ClassificacaoContabilDTO.Item item(LancamentoContabilDTO.Partida partida, decimal valor)
        {
            return new ClassificacaoContabilDTO.Item
            {
                Valor = valor,
                IdContaContabil = partida.IdContaContabil,
                IdCentroDeCustos = partida.IdCentroDeCustos,
                IdUnidadeDeNegocio = partida.IdUnidadeDeNegocios,
                IdImovelRural = partida.IdImovelRural,
                IdClienteFornecedor = partida.IdClienteFornecedor
            };
        }
    }
}
