using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Agricultural years. They are few and read often, so the first lookup loads them all into
    /// a cache kept for the life of this repository; LimpaCache drops it, for example after a new
    /// year is submitted.
    /// </summary>
    public class AnoAgricolaRepository : RepositoryBase, IAnoAgricolaRepository
    {
        private List<AnoAgricolaBO> cache;

        private IQueryable<AnoAgricolaBO> QueryAnos
        {
            get
            {
                return from ano in Db.GetTable<AnoAgricolaEntity>()
                       select new AnoAgricolaBO
                       {
                           Id = ano.Id,
                           AnoFormatado = ano.AnoFormatado,
                           DataInicial = ano.DataInicial,
                           DataFinal = ano.DataFinal,
                           TimeStamp = ano.TimeStamp
                       };
            }
        }

        private List<AnoAgricolaBO> Anos => cache ?? (cache = QueryAnos.OrderBy(a => a.DataInicial).ToList());

        /// <summary>
        /// Returns null when no year has this id.
        /// </summary>
        public AnoAgricolaBO ConsultaAno(int idAnoAgricola)
        {
            return Anos.FirstOrDefault(a => a.Id == idAnoAgricola);
        }

        /// <summary>
        /// The year whose period contains the date; null when none does.
        /// </summary>
        public AnoAgricolaBO ConsultaAno(DateTime data)
        {
            return Anos.FirstOrDefault(a => a.Contem(data));
        }

        /// <summary>
        /// The year that contains today's date; null when it is not registered.
        /// </summary>
        public AnoAgricolaBO ConsultaAnoAtual()
        {
            return ConsultaAno(DateTime.Today);
        }

        /// <summary>
        /// The registered year that contains the date or, when there is none, a new unsaved year
        /// (Id 0) built from the MES_INICIAL_DO_ANO_AGRICOLA parameter; the caller saves it.
        /// </summary>
        public AnoAgricolaBO ConsultaOuCriaAno(DateTime data)
        {
            AnoAgricolaBO ano = ConsultaAno(data);
            if (ano != null)
            {
                return ano;
            }
            int mesInicial = new ParametroDeSistemaRepository().ValorDeParametroAsInt("MES_INICIAL_DO_ANO_AGRICOLA");
            return AnoAgricolaBO.CriaPara(data, mesInicial);
        }

        /// <summary>
        /// A new year whose period overlaps a registered one is refused, since a date must belong
        /// to one year only.
        /// </summary>
        public void SalvaAno(AnoAgricolaBO ano)
        {
            AnoAgricolaBO sobreposto = Anos.FirstOrDefault(a => a.Id != ano.Id && a.DataInicial.Date <= ano.DataFinal.Date && a.DataFinal.Date >= ano.DataInicial.Date);
            if (sobreposto != null)
            {
                throw new Exception(string.Format("O período do ano agrícola {0} coincide com o do ano agrícola {1}!", ano.AnoFormatado, sobreposto.AnoFormatado));
            }

            AnoAgricolaEntity entity;
            if (ano.Id == 0)
            {
                entity = new AnoAgricolaEntity();
                adapta(ano, entity);
                Db.GetTable<AnoAgricolaEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<AnoAgricolaEntity>().Cast<AnoAgricolaEntity>().Where(a => a.Id == ano.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception(string.Format("Ano agrícola {0} não encontrado!", ano.Id));
                }
                adapta(ano, entity);
            }
            entity.PropertyChanged += ano.EntityChanged;
            // The cache would miss the year once it is submitted, so it is read again on next use.
            cache = null;
        }

        public void LimpaCache()
        {
            cache = null;
        }

        private void adapta(AnoAgricolaBO bo, AnoAgricolaEntity entity)
        {
            entity.Id = bo.Id;
            entity.AnoFormatado = bo.AnoFormatado;
            entity.DataInicial = bo.DataInicial;
            entity.DataFinal = bo.DataFinal;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
