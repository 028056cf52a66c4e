/*
 * Keeps, for each recipient CNPJ/CPF, the last NSU read. SalvaControleNsu inserts when Id is 0 and
 * otherwise updates the existing row or throws. Changes are only queued on Db.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The last NSU read from the SEFAZ document distribution, per recipient.
    /// </summary>
    public class ControleNsuRepository : RepositoryBase, IControleNsuRepository
    {
        public ControleNsuBO ConsultaControleNsu(string cnpjCpfDestinatario)
        {
            // Returns null when the recipient has no record. No ordering is applied before
            // FirstOrDefault.
            return Db.GetTable<ControleNsuEntity>()
                     .Where(c => c.CnpjCpfDestinatario == cnpjCpfDestinatario)
                     .Select(controle => new ControleNsuBO
                     {
                         CnpjCpfDestinatario = controle.CnpjCpfDestinatario,
                         Id = controle.Id,
                         TimeStamp = controle.TimeStamp,
                         UltimoNsu = controle.UltimoNsu
                     })
                     .FirstOrDefault();
        }

        public void SalvaControleNsu(ControleNsuBO controle)
        {
            var tabela = Db.GetTable<ControleNsuEntity>();
            // Id 0 marks a record that has not been stored yet.
            if (controle.Id == 0)
            {
                var novoControle = new ControleNsuEntity();
                adapta(controle, novoControle);
                novoControle.PropertyChanged += controle.EntityChanged;
                tabela.InsertOnSubmit(novoControle);
                return;
            }
            // An unknown id throws instead of falling back to an insert.
            var controleEntity = tabela.Cast<ControleNsuEntity>().Where(c => c.Id == controle.Id).FirstOrDefault();
            if (controleEntity == null)
            {
                throw new Exception("Controle de NSU não encontrado!");
            }
            adapta(controle, controleEntity);
            controleEntity.PropertyChanged += controle.EntityChanged;
        }

        /// <summary>
        /// Unlike ContaAReceberRepository, this adapta passes the TimeStamps to Copia, so Copia
        /// runs on both the insert and the update path.
        /// </summary>
        private void adapta(ControleNsuBO bo, ControleNsuEntity entity)
        {
            entity.CnpjCpfDestinatario = bo.CnpjCpfDestinatario;
            entity.UltimoNsu = bo.UltimoNsu;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
