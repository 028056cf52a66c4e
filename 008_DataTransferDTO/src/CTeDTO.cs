using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A transport bill (CT-e) as the client edits it: the registration that issues it, its
    /// identification, sender and recipient (registered when new), who pays it (Tomador: 0 the
    /// sender, 3 the recipient), the load and the NF-e it carries, the service value and its
    /// billing (invoice and instalments); and, read only, what SEFAZ answered.
    /// </summary>
    public class CTeDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int IdInscricaoEstadual { get; set; }
        public int IdAnoAgricola { get; set; }
        /// <summary>"Produção" or "Homologação".</summary>
        public string Ambiente { get; set; }
        public IdentificacaoDTO Identificacao { get; set; }
        public ParticipanteDTO Remetente { get; set; }
        public ParticipanteDTO Destinatario { get; set; }
        public int Tomador { get; set; }
        public CargaDTO Carga { get; set; }
        public List<string> ChavesDasNFes { get; set; }
        public decimal ValorDaPrestacao { get; set; }
        public CobrancaDTO Cobranca { get; set; }
        public string Situacao { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string NumeroProtocolo { get; set; }
        public string ArquivoXml { get; set; }
        public int? IdMDFe { get; set; }

        public class IdentificacaoDTO
        {
            public string NumeroDoCTe { get; set; }
            public string Serie { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public int Cfop { get; set; }
            public string NaturezaDaOperacao { get; set; }
            public string UFInicio { get; set; }
            public string UFFim { get; set; }
        }

        /// <summary>A sender or recipient: found by CNPJ/CPF and state registration, registered as a client when new.</summary>
        public class ParticipanteDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public string Cnpj { get; set; }
            public string Cpf { get; set; }
            public string InscricaoEstadual { get; set; }
        }

        public class CargaDTO
        {
            public string ProdutoPredominante { get; set; }
            public decimal ValorDaCarga { get; set; }
            public decimal PesoBruto { get; set; }
        }

        public class CobrancaDTO
        {
            public FaturaDTO Fatura { get; set; }
            public List<DuplicataDTO> Duplicatas { get; set; }
        }

        public class FaturaDTO
        {
            public string Numero { get; set; }
            public decimal ValorOriginal { get; set; }
            public decimal ValorDesconto { get; set; }
            public decimal ValorLiquido { get; set; }
        }

        public class DuplicataDTO
        {
            public int NumeroDaParcela { get; set; }
            public DateTime DataDeVencimento { get; set; }
            public decimal Valor { get; set; }
            public int IdContaAReceber { get; set; }
        }
    }
}
