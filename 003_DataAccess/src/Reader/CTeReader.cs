/*
 * Builds full transport-bill DTOs from stored rows. ConsultaCTe reads the bill row and looks up
 * the sender and recipient in the client/supplier table. It gives each of them the state
 * registration of its lowest-id address, then loads the bill's NF-e keys by id and its instalments
 * by instalment number. ListaCTes calls ConsultaCTe once per distinct id, so every bill runs its
 * own set of queries.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class CTeReader : BasicReader
    {
        /// <summary>The given bills, in the order asked; unknown ids are left out.</summary>
        public List<CTeDTO> ListaCTes(IEnumerable<int> idsCTes)
        {
            // A null list gives an empty result, and a repeated id yields its bill once; e.g. ids
            // [5, 3, 5, 9] with 9 unknown give bills 5 and 3.
            return (idsCTes ?? Enumerable.Empty<int>()).Distinct().Select(ConsultaCTe).Where(c => c != null).ToList();
        }

        /// <summary>The bill with its participants, NF-e keys and instalments; null for an unknown id.</summary>
        public CTeDTO ConsultaCTe(int idCTe)
        {
            // A missing bill ends the lookup before any related table is read.
            var e = Db.GetTable<CTeEntity>().Cast<CTeEntity>().Where(c => c.Id == idCTe).FirstOrDefault();
            if (e == null)
                return null;
            // Returns null when the id has no client/supplier row; the state registration is
            // filled in afterwards.
            CTeDTO.ParticipanteDTO participante(int id) => Db.GetTable<ClienteFornecedorEntity>().Cast<ClienteFornecedorEntity>().Where(c => c.Id == id)
                .Select(c => new CTeDTO.ParticipanteDTO { Id = c.Id, Nome = c.Nome, Cnpj = c.Cnpj, Cpf = c.Cpf }).FirstOrDefault();
            var remetente = participante(e.IdRemetente);
            var destinatario = participante(e.IdDestinatario);
            // Missing participants are skipped, and a participant without addresses gets a null
            // registration.
            foreach (var p in new[] { remetente, destinatario }.Where(p => p != null))
                p.InscricaoEstadual = Db.GetTable<EnderecoDeClienteFornecedorEntity>().Where(d => d.IdClienteFornecedor == p.Id).OrderBy(d => d.Id).Select(d => d.InscricaoEstadual).FirstOrDefault();
            // The nested identification, load, invoice and charge objects are always created, even
            // when their columns are empty.
            return new CTeDTO
            {
                Id = e.Id,
                TimeStamp = e.TimeStamp,
                IdInscricaoEstadual = e.IdInscricaoEstadual,
                IdAnoAgricola = e.IdAnoAgricola,
                Ambiente = e.Ambiente,
                Identificacao = new CTeDTO.IdentificacaoDTO { NumeroDoCTe = e.NumeroDoCTe, Serie = e.Serie, DataDeEmissao = e.DataDeEmissao, Cfop = e.Cfop, NaturezaDaOperacao = e.NaturezaDaOperacao, UFInicio = e.UFInicio, UFFim = e.UFFim },
                Remetente = remetente,
                Destinatario = destinatario,
                Tomador = e.Tomador,
                Carga = new CTeDTO.CargaDTO { ProdutoPredominante = e.ProdutoPredominante, ValorDaCarga = e.ValorDaCarga, PesoBruto = e.PesoBruto },
                ChavesDasNFes = Db.GetTable<DocumentoDeCTeEntity>().Where(d => d.IdCTe == idCTe).OrderBy(d => d.Id).Select(d => d.ChaveDeAcesso).ToList(),
                ValorDaPrestacao = e.ValorDaPrestacao,
                Cobranca = new CTeDTO.CobrancaDTO
                {
                    Fatura = new CTeDTO.FaturaDTO { Numero = e.NumeroDaFatura, ValorOriginal = e.ValorOriginalDaFatura, ValorDesconto = e.ValorDescontoDaFatura, ValorLiquido = e.ValorLiquidoDaFatura },
                    Duplicatas = Db.GetTable<DuplicataDeCTeEntity>().Where(d => d.IdCTe == idCTe).OrderBy(d => d.NumeroDaParcela)
                        .Select(d => new CTeDTO.DuplicataDTO { NumeroDaParcela = d.NumeroDaParcela, DataDeVencimento = d.DataDeVencimento, Valor = d.Valor, IdContaAReceber = d.IdContaAReceber }).ToList()
                },
                Situacao = e.Situacao,
                ChaveDeAcesso = e.ChaveDeAcesso,
                NumeroProtocolo = e.NumeroProtocolo,
                ArquivoXml = e.ArquivoXml,
                IdMDFe = e.IdMDFe
            };
        }
    }
}
