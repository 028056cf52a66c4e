/*
 * Reads and writes the fleet integration settings, which are the first row of their table,
 * together with every purchase accounting rule row. ConsultaParametros builds one BO from that row
 * plus the rules sorted by category. SalvaParametros copies a BO back and creates the row when the
 * table is empty. On save, rules are not matched one to one: every stored rule is dropped and the
 * BO's list is inserted anew.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Integracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The single row of the DORNEVO integration's parameters and its accounting rules.
    /// </summary>
    public class ParametrosDeIntegracaoFrotasRepository : RepositoryBase, IParametrosDeIntegracaoFrotasRepository
    {
        public ParametrosDeIntegracaoFrotasBO ConsultaParametros()
        {
            var entity = Db.GetTable<ParametrosDeIntegracaoFrotasEntity>().FirstOrDefault();
            // With no settings row yet, callers get null rather than an empty BO.
            if (entity == null)
                return null;
            // The rule list is loaded at once through ToList, so the BO holds a plain list and not
            // a pending query.
            return new ParametrosDeIntegracaoFrotasBO
            {
                Id = entity.Id,
                TimeStamp = entity.TimeStamp,
                IdEmpresa = entity.IdEmpresa,
                Servidor = entity.Servidor,
                BancoDeDados = entity.BancoDeDados,
                Usuario = entity.Usuario,
                Senha = entity.Senha,
                Regras = Db.GetTable<RegraDeContabilizacaoDeComprasJMKEntity>().OrderBy(r => r.Categoria)
                           .Select(r => new RegraDeContabilizacaoDeComprasJMKBO
                           {
                               Id = r.Id,
                               Categoria = r.Categoria,
                               IdContaContabilDebito = r.IdContaContabilDebito,
                               IdCentroDeCusto = r.IdCentroDeCusto,
                               IdContaContabilCredito = r.IdContaContabilCredito
                           }).ToList()
            };
        }

        public void SalvaParametros(ParametrosDeIntegracaoFrotasBO parametros)
        {
            var tabela = Db.GetTable<ParametrosDeIntegracaoFrotasEntity>();
            // Only the first row is used, as in ConsultaParametros, so both methods always work on
            // the same row.
            var entity = tabela.FirstOrDefault();
            if (entity == null)
            {
                entity = new ParametrosDeIntegracaoFrotasEntity();
                tabela.InsertOnSubmit(entity);
            }
            entity.IdEmpresa = parametros.IdEmpresa;
            entity.Servidor = parametros.Servidor;
            entity.BancoDeDados = parametros.BancoDeDados;
            entity.Usuario = parametros.Usuario;
            entity.Senha = parametros.Senha;
            // The BO is subscribed to the entity's property changes; Id and TimeStamp are not
            // copied, since the row is found by position.
            entity.PropertyChanged += parametros.EntityChanged;

            var regras = Db.GetTable<RegraDeContabilizacaoDeComprasJMKEntity>();
            // Every stored rule is queued for deletion and the list is rebuilt from
            // parametros.Regras. Rule ids therefore change on each save, regra.Id is never read,
            // and an empty list leaves no rules.
            regras.DeleteAllOnSubmit(regras.ToList());
            foreach (var regra in parametros.Regras)
            {
                var linha = new RegraDeContabilizacaoDeComprasJMKEntity
                {
                    Categoria = regra.Categoria,
                    IdContaContabilDebito = regra.IdContaContabilDebito,
                    IdCentroDeCusto = regra.IdCentroDeCusto,
                    IdContaContabilCredito = regra.IdContaContabilCredito
                };
                // Each new rule row reports its property changes to the rule BO it was built from.
                linha.PropertyChanged += regra.EntityChanged;
                regras.InsertOnSubmit(linha);
            }
        }
    }
}
