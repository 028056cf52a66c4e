using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// The storage locations a user may use, written at once on the current unit of work.
    /// </summary>
    public class PermissaoDeLocalDeArmazenagemDAO : GenericDAO<PermissaoDeLocalDeArmazenagemEntity>
    {
        /// <summary>
        /// The user keeps exactly the listed locations; kept permissions keep their row.
        /// </summary>
        public void SalvaPermissoesDoUsuario(int idUsuario, List<int> idsLocais)
        {
            var tabela = WorkingUnit.GetDb().GetTable<PermissaoDeLocalDeArmazenagemEntity>();
            var atuais = tabela.Cast<PermissaoDeLocalDeArmazenagemEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            tabela.DeleteAllOnSubmit(atuais.Where(p => !idsLocais.Contains(p.IdLocalDeArmazenagem)));
            tabela.InsertAllOnSubmit(idsLocais.Distinct().Where(id => !atuais.Any(p => p.IdLocalDeArmazenagem == id))
                .Select(id => new PermissaoDeLocalDeArmazenagemEntity { IdUsuario = idUsuario, IdLocalDeArmazenagem = id }));
            tabela.Context.SubmitChanges();
        }
    }
}
