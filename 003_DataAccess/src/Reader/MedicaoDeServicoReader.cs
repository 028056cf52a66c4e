using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class MedicaoDeServicoReader : BasicReader
    {
        /// <summary>
        /// The integration type under which an invoice takes in a measurement.
        /// </summary>
        public const string IntegracaoDeMedicao = "MEDIÇÃO DE SERVIÇO";

        /// <summary>
        /// The measurement, or null for an unknown id.
        /// </summary>
        public MedicaoDeServicoDTO ConsultaMedicao(int idMedicao)
        {
            return ListaMedicoes(new List<int> { idMedicao }).FirstOrDefault();
        }

        /// <summary>
        /// The measurements of the ids that exist, each with the supplier invoices it was
        /// integrated into.
        /// </summary>
        public List<MedicaoDeServicoDTO> ListaMedicoes(List<int> idsMedicoes)
        {
            var notas = Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().Where(i => i.TipoDeIntegracao == IntegracaoDeMedicao && idsMedicoes.Contains(i.IdObjeto)).ToList()
                          .ToLookup(i => i.IdObjeto, i => i.IdNotaFiscal);
            return Db.GetTable<MedicaoDeServicoEntity>().Where(m => idsMedicoes.Contains(m.Id)).OrderBy(m => m.Id).ToList()
                     .Select(m => new MedicaoDeServicoDTO
                     {
                         Id = m.Id, IdOrdemDeCompra = m.IdOrdemDeCompra ?? 0, Data = m.Data, Quantidade = m.Quantidade, Valor = m.Valor, Aprovacao = m.Aprovacao,
                         TimeStamp = m.TimeStamp, ItensDeNotasFiscais = notas[m.Id].Distinct().ToList()
                     })
                     .ToList();
        }
    }
}
