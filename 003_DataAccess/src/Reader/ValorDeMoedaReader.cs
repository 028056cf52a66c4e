using System;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ValorDeMoedaReader : BasicReader
    {
        public IQueryable<ValorDeMoedaDTO> QueryValores
        {
            get
            {
                return this.Db.GetTable<ValorDeMoedaEntity>()
                    .Select(v => new ValorDeMoedaDTO
                    {
                        Id = v.Id,
                        IdMoeda = v.IdMoeda,
                        Data = v.Data,
                        ValorCompra = v.ValorCompra,
                        ValorVenda = v.ValorVenda
                    });
            }
        }

        /// <summary>
        /// The rate in force on the date: the currency's latest rate dated on or before it, or
        /// null when there is none.
        /// </summary>
        public ValorDeMoedaDTO ConsultaValor(int idMoeda, DateTime data)
        {
            DateTime limite = data.Date;
            return QueryValores
                .Where(v => v.IdMoeda == idMoeda && v.Data <= limite)
                .OrderByDescending(v => v.Data)
                .FirstOrDefault();
        }
    }
}
