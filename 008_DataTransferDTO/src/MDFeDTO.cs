using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A transport manifest (MDF-e) as the client edits it: the registration that issues it, its
    /// number, route, vehicle, drivers, the CT-e it carries and the load; and, read only, what
    /// SEFAZ answered (Situacao, receipt, access key, protocol, XML).
    /// </summary>
    public class MDFeDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int IdInscricaoEstadual { get; set; }
        public string NumeroDoManifesto { get; set; }
        public string Serie { get; set; }
        public DateTime DataDeEmissao { get; set; }
        /// <summary>"Produção" or "Homologação".</summary>
        public string Ambiente { get; set; }
        public string UFInicio { get; set; }
        public string UFFim { get; set; }
        public string PlacaDoVeiculo { get; set; }
        public decimal PesoBrutoDaCarga { get; set; }
        public decimal ValorDaCarga { get; set; }
        public List<int> IdsCondutores { get; set; }
        public List<int> IdsCTes { get; set; }
        public string Situacao { get; set; }
        public string NumeroRecibo { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string NumeroProtocolo { get; set; }
        public string ArquivoXml { get; set; }
    }
}
