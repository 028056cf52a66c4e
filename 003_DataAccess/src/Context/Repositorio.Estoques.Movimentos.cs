/*
 * Exposes the stock movement and stock balance repositories of Repositorio, each built on its
 * first read and kept in a private field, so later reads return that same instance.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private MovimentoDeEstoqueRepository movimentosDeEstoque;
        private SaldoDeEstoqueRepository saldosDeEstoque;

        public IMovimentoDeEstoqueRepository MovimentosDeEstoque
        {
            get
            {
                return movimentosDeEstoque ?? (movimentosDeEstoque = new MovimentoDeEstoqueRepository());
            }
        }

        public ISaldoDeEstoqueRepository SaldosDeEstoque
        {
            get
            {
                return saldosDeEstoque ?? (saldosDeEstoque = new SaldoDeEstoqueRepository());
            }
        }
    }
}
