using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The chart of accounts (read only).
    /// </summary>
    public class ContaContabilRepository : RepositoryBase, IContaContabilRepository
    {
        /// <summary>
        /// Given to the accounts ConsultaConta returns, so that they read their IRPF account.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();

        private IQueryable<ContaContabilBO> QueryContas
        {
            get
            {
                return Db.GetTable<ContaContabilEntity>().Select(conta => new ContaContabilBO
                {
                    Id = conta.Id,
                    Nome = conta.Nome,
                    Classificacao = conta.Classificacao,
                    CodigoReduzido = conta.CodigoReduzido,
                    TipoDeCustoVariavel = conta.TipoDeCustoVariavel,
                    ExigeCentroDeCustos = conta.ExigeCentroDeCustos,
                    ExigeUnidadeDeNegocios = conta.ExigeUnidadeDeNegocios,
                    IdContaIRPF = conta.IdContaIRPF,
                    TimeStamp = conta.TimeStamp
                });
            }
        }

        /// <summary>
        /// Every account, by classification.
        /// </summary>
        public List<ContaContabilBO> ListaContas()
        {
            return QueryContas.OrderBy(conta => conta.Classificacao).ToList();
        }

        /// <summary>
        /// Returns null when no account has this id.
        /// </summary>
        public ContaContabilBO ConsultaConta(int idConta)
        {
            var contaContabil = QueryContas.Where(conta => conta.Id == idConta).FirstOrDefault();
            if (contaContabil != null)
                contaContabil.Repositorio = repositorio;
            return contaContabil;
        }

        /// <summary>
        /// The CONTA_CONTABIL_* parameters hold the account's reduced code; 0 (or no parameter)
        /// means no account is set, and null is returned.
        /// </summary>
        public ContaContabilBO ConsultaContaParametrizada(string nomeDoParametro)
        {
            int codigoReduzido = new ParametroDeSistemaRepository().ValorDeParametroAsInt(nomeDoParametro);
            if (codigoReduzido == 0)
                return null;
            return QueryContas.Where(conta => conta.CodigoReduzido == codigoReduzido).FirstOrDefault();
        }
    }
}
