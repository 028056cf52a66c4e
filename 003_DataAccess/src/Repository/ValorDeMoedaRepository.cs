using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Rates of the foreign currencies, one per currency and date. The *UsandoPool reads are served
    /// from the rates loaded by CriaPool.
    /// </summary>
    public class ValorDeMoedaRepository : RepositoryBase, IValorDeMoedaRepository
    {
        // The pool's rates, oldest first.
        private List<ValorDeMoedaBO> pool;

        private IQueryable<ValorDeMoedaBO> QueryValores
        {
            get
            {
                return Db.GetTable<ValorDeMoedaEntity>().Select(valor => new ValorDeMoedaBO
                {
                    Id = valor.Id,
                    IdMoeda = valor.IdMoeda,
                    Data = valor.Data,
                    ValorCompra = valor.ValorCompra,
                    ValorVenda = valor.ValorVenda,
                    TimeStamp = valor.TimeStamp
                });
            }
        }

        public void SalvaValor(ValorDeMoedaBO valor)
        {
            var tabela = Db.GetTable<ValorDeMoedaEntity>();
            DateTime data = valor.Data.Date;
            // The currency's rate of that date is replaced, so there is one rate per currency and
            // day; a rate not found by its Id or date is inserted.
            var entity = valor.Id != 0
                ? tabela.Cast<ValorDeMoedaEntity>().Where(v => v.Id == valor.Id).FirstOrDefault()
                : tabela.Where(v => v.IdMoeda == valor.IdMoeda && v.Data == data).FirstOrDefault();
            if (entity == null)
            {
                if (valor.Id != 0)
                    throw new Exception("Cotação de moeda não encontrada!");
                entity = new ValorDeMoedaEntity();
                adapta(valor, entity);
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                adapta(valor, entity);
            }
            entity.PropertyChanged += valor.EntityChanged;
            // Written at once: the rate updaters commit the unit's transaction themselves, with no
            // SubmitChanges of their own.
            Db.SubmitChanges();
        }

        public void CriaPool(int idMoeda, DateTime dataInicial, DateTime dataFinal)
        {
            DateTime inicio = dataInicial.Date;
            DateTime fim = dataFinal.Date;
            pool = QueryValores
                .Where(v => v.IdMoeda == idMoeda && v.Data >= inicio && v.Data <= fim)
                .OrderBy(v => v.Data)
                .ToList();
        }

        public ValorDeMoedaBO ConsultaValorUsandoPool(DateTime data, int diasAnteriores)
        {
            DateTime limite = data.Date;
            DateTime inicio = limite.AddDays(-diasAnteriores);
            return poolCriado().LastOrDefault(v => v.Data <= limite && v.Data >= inicio);
        }

        public ValorDeMoedaBO ConsultaValorMaisRecenteUsandoPool()
        {
            return poolCriado().LastOrDefault();
        }

        private List<ValorDeMoedaBO> poolCriado()
        {
            if (pool == null)
                throw new InvalidOperationException("O pool de cotações de moedas não foi criado (CriaPool).");
            return pool;
        }

        private void adapta(ValorDeMoedaBO bo, ValorDeMoedaEntity entity)
        {
            entity.IdMoeda = bo.IdMoeda;
            entity.Data = bo.Data.Date;
            entity.ValorCompra = bo.ValorCompra;
            entity.ValorVenda = bo.ValorVenda;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
