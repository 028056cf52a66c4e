/*
 * Keeps an MDF-e record and moves its Situacao through the Registra methods, each of which checks
 * which states it may start from. Atualiza accepts client edits only while the manifest is not
 * authorised, cancelled or closed. Once authorised, the only changes left are cancelling, closing
 * or adding drivers. The state registration is loaded through the repository on demand and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace Domain.Vendas
{
    /// <summary>
    /// A transport manifest (MDF-e) of a state registration. The client transmits it to SEFAZ; the
    /// server keeps it and records each answer: sent (with the receipt), rejected, authorised (with
    /// key, protocol and XML), then cancelled or closed, and the drivers added while on the road.
    /// </summary>
    public class MDFeBO : BasicBO
    {
        /// <summary>
        /// The Situacao values the Registra methods assign. Before the first transmission Situacao
        /// holds whatever was loaded or left unset.
        /// </summary>
        public const string Enviado = "Enviado", Rejeitado = "Rejeitado", Autorizado = "Autorizado", Cancelado = "Cancelado", Encerrado = "Encerrado";

        private InscricaoEstadualBO inscricaoEstadual;

        public int IdInscricaoEstadual { get; set; }
        public string NumeroDoManifesto { get; set; }
        public string Serie { get; set; }
        public DateTime DataDeEmissao { get; set; }
        public string Ambiente { get; set; }
        public string UFInicio { get; set; }
        public string UFFim { get; set; }
        public string PlacaDoVeiculo { get; set; }
        public decimal PesoBrutoDaCarga { get; set; }
        public decimal ValorDaCarga { get; set; }
        public string Situacao { get; set; }
        public string NumeroRecibo { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string NumeroProtocolo { get; set; }
        public string ArquivoXml { get; set; }
        public List<int> Condutores { get; set; } = new List<int>();

        /// <summary>The CT-e the manifest carries (their ids).</summary>
        public List<int> CTes { get; set; } = new List<int>();

        public bool IsAmbienteProducao => Ambiente == "Produção";
        public bool IsAutorizado => Situacao == Autorizado;
        public bool IsEncerrado => Situacao == Encerrado;
        public bool IsCancelado => Situacao == Cancelado;

        public InscricaoEstadualBO InscricaoEstadual
        {
            get
            {
                // Reloads when nothing is cached or when IdInscricaoEstadual changed since the
                // last read. For example, after Atualiza switches the registration from 3 to 5,
                // the next read queries 5.
                if (inscricaoEstadual == null || inscricaoEstadual.Id != IdInscricaoEstadual)
                    inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta(IdInscricaoEstadual);
                return inscricaoEstadual;
            }
        }

        /// <summary>
        /// Takes the client's data. Once SEFAZ has authorised it (or it is cancelled or closed) the
        /// manifest no longer changes.
        /// </summary>
        public void Atualiza(MDFeDTO dto)
        {
            // Enviado and Rejeitado manifests may still be edited. When this throws, Situacao is
            // one of the three frozen values, so the message names it.
            if (IsAutorizado || IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para MDFe " + Situacao.ToLower() + "!");
            // Only digits are accepted: "00123" passes, while "", "  " and "12-3" are rejected.
            if (string.IsNullOrWhiteSpace(dto.NumeroDoManifesto) || !dto.NumeroDoManifesto.All(char.IsDigit))
                throw new Exception("Número do manifesto inválido!");
            // Both values are exact strings, and IsAmbienteProducao compares against the first of
            // them.
            if (dto.Ambiente != "Produção" && dto.Ambiente != "Homologação")
                throw new Exception("Ambiente do MDFe não informado!");
            IdInscricaoEstadual = dto.IdInscricaoEstadual;
            NumeroDoManifesto = dto.NumeroDoManifesto;
            Serie = dto.Serie;
            DataDeEmissao = dto.DataDeEmissao;
            Ambiente = dto.Ambiente;
            UFInicio = dto.UFInicio;
            UFFim = dto.UFFim;
            PlacaDoVeiculo = dto.PlacaDoVeiculo;
            PesoBrutoDaCarga = dto.PesoBrutoDaCarga;
            ValorDaCarga = dto.ValorDaCarga;
            // A null list becomes empty, and repeats are dropped while keeping first-seen order,
            // so [4, 7, 4] becomes [4, 7]. Both lists are replaced, not merged.
            Condutores = (dto.IdsCondutores ?? new List<int>()).Distinct().ToList();
            CTes = (dto.IdsCTes ?? new List<int>()).Distinct().ToList();
            // A new manifest (Id 0) always has a null TimeStamp. An existing one keeps its own
            // TimeStamp when the DTO sends none.
            if (Id == 0)
                TimeStamp = null;
            else if (dto.TimeStamp != null)
                TimeStamp = dto.TimeStamp;
        }

        public void RegistraTransmissao(string numeroRecibo)
        {
            if (IsAutorizado || IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para MDFe " + Situacao.ToLower() + "!");
            // Allowed from an unset state, Enviado or Rejeitado, so a rejected manifest can be
            // transmitted again. The previous receipt number is overwritten.
            Situacao = Enviado;
            NumeroRecibo = numeroRecibo;
        }

        public void RegistraRejeicao()
        {
            if (IsAutorizado || IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para MDFe " + Situacao.ToLower() + "!");
            Situacao = Rejeitado;
        }

        /// <summary>
        /// Autorizado is not blocked, so a repeated authorisation overwrites the date, key,
        /// protocol and XML.
        /// </summary>
        public void RegistraAutorizacaoDeUso(DateTime dataDeEmissao, string chaveDeAcesso, string numeroProtocolo, string arquivoXml)
        {
            if (IsCancelado || IsEncerrado)
                throw new Exception("Operação não permitida para MDFe " + Situacao.ToLower() + "!");
            Situacao = Autorizado;
            DataDeEmissao = dataDeEmissao;
            ChaveDeAcesso = chaveDeAcesso;
            NumeroProtocolo = numeroProtocolo;
            ArquivoXml = arquivoXml;
        }

        public void RegistraCancelamento()
        {
            // Cancel and close both start only from Autorizado, and no method moves a manifest out
            // of Cancelado or Encerrado.
            if (!IsAutorizado)
                throw new Exception("Somente MDFe autorizado pode ser cancelado!");
            Situacao = Cancelado;
        }

        public void RegistraEncerramento()
        {
            if (!IsAutorizado)
                throw new Exception("Somente MDFe autorizado pode ser encerrado!");
            Situacao = Encerrado;
        }

        /// <summary>
        /// An id already in the list is ignored, so repeating the call leaves a single entry.
        /// </summary>
        public void RegistraAdicaoDeCondutor(int idCondutor)
        {
            if (!IsAutorizado)
                throw new Exception("Somente MDFe autorizado pode receber condutor!");
            if (!Condutores.Contains(idCondutor))
                Condutores.Add(idCondutor);
        }
    }
}
