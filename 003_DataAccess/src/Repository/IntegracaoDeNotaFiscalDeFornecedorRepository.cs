/*
 * Reads and deletes the links between supplier invoices and other records. Each link names its
 * invoice, a type of integration and the id of the linked object, so IdObjeto refers to a payable
 * only when the type says so.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class IntegracaoDeNotaFiscalDeFornecedorRepository : RepositoryBase, IIntegracaoDeNotaFiscalDeFornecedorRepository
    {
        private IQueryable<IntegracaoDeNotaFiscalDeFornecedorBO> QueryIntegracoes
        {
            get
            {
                return Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().Select(i => new IntegracaoDeNotaFiscalDeFornecedorBO
                {
                    Id = i.Id, IdNotaFiscal = i.IdNotaFiscal, IdObjeto = i.IdObjeto, TipoDeIntegracao = i.TipoDeIntegracao, Valor = i.Valor, TimeStamp = i.TimeStamp
                });
            }
        }

        public IntegracaoDeNotaFiscalDeFornecedorBO ConsultaIntegracao(int idIntegracao)
        {
            return QueryIntegracoes.FirstOrDefault(i => i.Id == idIntegracao);
        }

        public List<IntegracaoDeNotaFiscalDeFornecedorBO> ListaIntegracoesDaContaAPagar(int idContaAPagar)
        {
            // The type filter is needed because IdObjeto alone could match a record of another
            // kind with the same id; results come ordered by Id.
            return QueryIntegracoes.Where(i => i.TipoDeIntegracao == "CONTA A PAGAR" && i.IdObjeto == idContaAPagar).OrderBy(i => i.Id).ToList();
        }

        public void ExcluiIntegracao(int idIntegracao)
        {
            // An unknown id stops with an error instead of doing nothing.
            var entity = Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().Cast<IntegracaoDeNotaFiscalDeFornecedor>().Where(i => i.Id == idIntegracao).FirstOrDefault();
            if (entity == null)
                throw new Exception("Integração não encontrada!");
            Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().DeleteOnSubmit(entity);
        }
    }
}
