using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// System parameters. The Valor* reads come from a per-database cache of every parameter's
    /// value; ConsultaParametro and ListaParametros read the table, since their results are edited
    /// and saved.
    /// </summary>
    public class ParametroDeSistemaRepository : RepositoryBase, IParametroDeSistemaRepository
    {
        private IQueryable<ParametroDeSistemaBO> QueryParametros
        {
            get
            {
                return from parametro in Db.GetTable<ParametroDeSistemaEntity>()
                       select new ParametroDeSistemaBO
                       {
                           Id = parametro.Id,
                           Nome = parametro.Nome,
                           Descricao = parametro.Descricao,
                           Valor = parametro.Valor,
                           Protegido = parametro.Protegido,
                           TimeStamp = parametro.TimeStamp
                       };
            }
        }

        private Cache.ParametroDeSistemaCache cache
        {
            get
            {
                Cache.CacheContext context = Cache.CacheProvider.RecuperaCache(Db.Connection.Database);

                return context.ParametrosDeSistema ?? (context.ParametrosDeSistema = new Cache.ParametroDeSistemaCache(
                    Db.GetTable<ParametroDeSistemaEntity>()
                        .Select(parametro => new { parametro.Nome, parametro.Valor })
                        .ToList()
                        .Select(parametro => new KeyValuePair<string, string>(parametro.Nome, parametro.Valor))));
            }
        }

        /// <summary>
        /// Null when no parameter has that name.
        /// </summary>
        public ParametroDeSistemaBO ConsultaParametro(string nome)
        {
            return QueryParametros.FirstOrDefault(parametro => parametro.Nome == nome);
        }

        public List<ParametroDeSistemaBO> ListaParametros(List<int> idsParametros)
        {
            return QueryParametros.Where(parametro => idsParametros.Contains(parametro.Id)).ToList();
        }

        /// <summary>
        /// Parameters are created with the database; saving one that is not there is refused.
        /// </summary>
        public void SalvaParametro(ParametroDeSistemaBO parametro)
        {
            var entity = Db.GetTable<ParametroDeSistemaEntity>().Cast<ParametroDeSistemaEntity>().Where(e => e.Id == parametro.Id).FirstOrDefault();
            if (entity == null)
                throw new Exception(string.Format("Parâmetro de sistema {0} não cadastrado!", parametro.Nome ?? parametro.Id.ToString()));

            adapta(parametro, entity);
            entity.PropertyChanged += parametro.EntityChanged;
        }

        public void SalvaParametros(List<ParametroDeSistemaBO> parametros)
        {
            foreach (var parametro in parametros)
                SalvaParametro(parametro);
        }

        /// <summary>
        /// The stored text, or null when the parameter does not exist.
        /// </summary>
        public string ValorDeParametro(string nome)
        {
            string valor;
            return cache.ValoresPorNome.TryGetValue(nome, out valor) ? valor : null;
        }

        /// <summary>
        /// S, SIM, T, TRUE or 1 (any case) are true; anything else, a missing parameter included,
        /// is false.
        /// </summary>
        public bool ValorDeParametroAsBool(string nome)
        {
            string valor = ValorDeParametro(nome)?.Trim().ToUpperInvariant();
            return valor == "S" || valor == "SIM" || valor == "T" || valor == "TRUE" || valor == "1";
        }

        /// <summary>
        /// 0 when the parameter is missing or its value is not a whole number.
        /// </summary>
        public int ValorDeParametroAsInt(string nome)
        {
            int valor;
            return Int32.TryParse(ValorDeParametro(nome)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out valor) ? valor : 0;
        }

        /// <summary>
        /// Accepts a decimal comma ("0,5") or a decimal point ("0.5"); 0 when the parameter is
        /// missing or not a number.
        /// </summary>
        public decimal ValorDeParametroAsDecimal(string nome)
        {
            string texto = ValorDeParametro(nome)?.Trim();
            if (string.IsNullOrEmpty(texto))
                return 0;

            CultureInfo cultura = texto.Contains(",") ? CultureInfo.GetCultureInfo("pt-BR") : CultureInfo.InvariantCulture;
            decimal valor;
            return Decimal.TryParse(texto, NumberStyles.Number, cultura, out valor) ? valor : 0;
        }

        public bool IsIrpfAtivado
        {
            get
            {
                return ValorDeParametroAsBool("IRPF_ATIVADO");
            }
        }

        /// <summary>
        /// The IRPF closing date (dd/MM/yyyy, as DATA_FECHAMENTO_CONTABIL is stored); with none
        /// set, DateTime.MinValue, so that no period counts as closed.
        /// </summary>
        public DateTime DataDeEncerramentoIrpf
        {
            get
            {
                DateTime data;
                return DateTime.TryParseExact(ValorDeParametro("DATA_ENCERRAMENTO_IRPF")?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data)
                    ? data : DateTime.MinValue;
            }
        }

        private void adapta(ParametroDeSistemaBO bo, ParametroDeSistemaEntity entity)
        {
            entity.Nome = bo.Nome;
            entity.Descricao = bo.Descricao;
            entity.Valor = bo.Valor;
            entity.Protegido = bo.Protegido;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
