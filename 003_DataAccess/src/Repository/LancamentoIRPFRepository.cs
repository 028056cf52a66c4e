/*
 * Writes and removes income-tax entries together with their split postings, keyed by the id of the
 * entry they originate from. Removal queues the postings and then the entries for deletion. Saving
 * inserts the entry and submits at once to obtain its generated Id. It then queues one posting per
 * item of the business object, each pointing at that Id.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class LancamentoIRPFRepository : RepositoryBase, ILancamentoIRPFRepository
    {
        public void ExcluiLancamentoDaOrigem(int idLancamentoDeOrigem)
        {
            var tabela = Db.GetTable<LancamentoIRPFEntity>();
            // Materialised so the same entries supply both the ids of their postings and the rows
            // to delete; an origin with no entries deletes nothing.
            var lancamentos = tabela.Where(l => l.IdOrigem == idLancamentoDeOrigem).ToList();
            var ids = lancamentos.Select(l => l.Id).ToList();
            var partidas = Db.GetTable<PartidaDeLancamentoIRPFEntity>();
            // Postings are queued for deletion before the entries they belong to.
            partidas.DeleteAllOnSubmit(partidas.Where(p => ids.Contains(p.IdLancamentoIRPF)).ToList());
            tabela.DeleteAllOnSubmit(lancamentos);
        }

        public void Salva(Domain.IRPF.LancamentoIRPFBO lancamento)
        {
            var entity = new LancamentoIRPFEntity
            {
                IdOrigem = lancamento.IdOrigem,
                DataReferencia = lancamento.DataReferencia,
                Historico = lancamento.Historico,
                IdEmpresa = lancamento.IdEmpresa,
                NumeroDocumento = lancamento.NumeroDocumento,
                Valor = lancamento.Valor
            };
            entity.PropertyChanged += lancamento.EntityChanged;
            Db.GetTable<LancamentoIRPFEntity>().InsertOnSubmit(entity);
            // Submitting here gives entity.Id its generated value, which every posting below
            // needs. It also writes any other changes pending on the same context. The postings
            // themselves are only queued and are written at the next submit.
            Db.SubmitChanges();

            // An entry with no postings is saved alone.
            foreach (var partida in lancamento.Partidas)
            {
                var partidaEntity = new PartidaDeLancamentoIRPFEntity
                {
                    IdLancamentoIRPF = entity.Id,
                    IdContaIRPF = partida.IdContaIRPF,
                    IdClienteFornecedor = partida.IdClienteFornecedor,
                    IdImovelRural = partida.IdImovelRural,
                    Historico = partida.Historico,
                    HistoricoComplementar = partida.HistoricoComplementar,
                    IdLancamentoProvisao = partida.IdLancamentoProvisao,
                    IdPartidaProvisao = partida.IdPartidaProvisao,
                    ValorDebito = partida.ValorDebito,
                    ValorCredito = partida.ValorCredito
                };
                partidaEntity.PropertyChanged += partida.EntityChanged;
                Db.GetTable<PartidaDeLancamentoIRPFEntity>().InsertOnSubmit(partidaEntity);
            }
        }
    }
}
