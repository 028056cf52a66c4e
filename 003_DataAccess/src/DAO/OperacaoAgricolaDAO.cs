/*
 * Checks that an operation's name is free: IsUnique returns true when no other stored operation,
 * compared by Id, has the same Nome, so an entity being edited does not clash with itself.
 */
using DataAccess.Context;
using DataAccess.Entity;
using System.Linq;

#pragma warning disable CS1591

namespace DataAccess.DAO
{
    public class OperacaoAgricolaDAO : GenericDAO<OperacaoAgricolaEntity>
    {
		#region Funções de Buscas/Filtros

		public bool IsUnique( OperacaoAgricolaEntity pOperacao )
        {
            return !(from operacao in WorkingUnit.GetDb().GetTable<OperacaoAgricolaEntity>()
                     where operacao.Nome == pOperacao.Nome
                     && operacao.Id != pOperacao.Id
                     select operacao).Any();
        }

		#endregion
	}
}
