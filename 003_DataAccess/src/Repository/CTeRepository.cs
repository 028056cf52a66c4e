/*
 * Maps transport bills between flat table rows and a nested business object holding
 * identification, cargo, NF-e keys and billing. Lookups rebuild the nesting from three tables: the
 * bill, its document keys and its instalments. SalvaCTe syncs the keys and instalments and calls
 * SubmitChanges itself. ExcluiCTe and DesvinculaCTesDeMDFe only stage their changes.
 * ConsultaNumeroDoUltimoCTe gives the highest stored number for one state registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// Transport bills with their NF-e keys and instalments; saving a bill saves the receivable of
    /// each instalment (through the receivables repository) and deletes those of removed ones.
    /// </summary>
    public class CTeRepository : RepositoryBase, ICTeRepository
    {
        /// <summary>
        /// Null when no bill has the id. The keys come in row Id order and the instalments by
        /// NumeroDaParcela, each read by its own query.
        /// </summary>
        public CTeBO ConsultaCTe(int idCTe)
        {
            var e = Db.GetTable<CTeEntity>().Cast<CTeEntity>().Where(c => c.Id == idCTe).FirstOrDefault();
            if (e == null)
                return null;
            return new CTeBO
            {
                Id = e.Id,
                TimeStamp = e.TimeStamp,
                IdInscricaoEstadual = e.IdInscricaoEstadual,
                IdAnoAgricola = e.IdAnoAgricola,
                Ambiente = e.Ambiente,
                Identificacao = new CTeBO.IdentificacaoBO { NumeroDoCTe = e.NumeroDoCTe, Serie = e.Serie, DataDeEmissao = e.DataDeEmissao, Cfop = e.Cfop, NaturezaDaOperacao = e.NaturezaDaOperacao, UFInicio = e.UFInicio, UFFim = e.UFFim },
                IdRemetente = e.IdRemetente,
                IdDestinatario = e.IdDestinatario,
                Tomador = e.Tomador,
                Carga = new CTeBO.CargaBO { ProdutoPredominante = e.ProdutoPredominante, ValorDaCarga = e.ValorDaCarga, PesoBruto = e.PesoBruto },
                Documentos = new CTeBO.DocumentosBO { ChavesDasNFes = Db.GetTable<DocumentoDeCTeEntity>().Where(d => d.IdCTe == idCTe).OrderBy(d => d.Id).Select(d => d.ChaveDeAcesso).ToList() },
                ValorDaPrestacao = e.ValorDaPrestacao,
                Cobranca = new CTeBO.CobrancaBO
                {
                    Fatura = new CTeBO.FaturaBO { Numero = e.NumeroDaFatura, ValorOriginal = e.ValorOriginalDaFatura, ValorDesconto = e.ValorDescontoDaFatura, ValorLiquido = e.ValorLiquidoDaFatura },
                    Duplicatas = Db.GetTable<DuplicataDeCTeEntity>().Where(d => d.IdCTe == idCTe).OrderBy(d => d.NumeroDaParcela)
                        .Select(d => new CTeBO.DuplicataBO { NumeroDaParcela = d.NumeroDaParcela, DataDeVencimento = d.DataDeVencimento, Valor = d.Valor, IdContaAReceber = d.IdContaAReceber }).ToList()
                },
                Situacao = e.Situacao,
                ChaveDeAcesso = e.ChaveDeAcesso,
                NumeroProtocolo = e.NumeroProtocolo,
                ArquivoXml = e.ArquivoXml,
                IdMDFe = e.IdMDFe
            };
        }

        public int ConsultaNumeroDoUltimoCTe(int idInscricaoEstadual)
        {
            // Numbers are stored as text, so they are fetched and parsed in memory, and text that
            // does not parse counts as 0. For stored "7", "12" and "A1" the values are 7, 12 and
            // 0, giving 12. With no bills, DefaultIfEmpty makes the result 0.
            return Db.GetTable<CTeEntity>().Where(c => c.IdInscricaoEstadual == idInscricaoEstadual).Select(c => c.NumeroDoCTe).ToList()
                .Select(n => int.TryParse(n, out var numero) ? numero : 0).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Id 0 inserts. A new bill is written at once (its receivables need its id); the rest goes
        /// with the next SubmitChanges. Each instalment gets its receivable, created or rewritten,
        /// and IdContaAReceber; the receivables of removed instalments are deleted unless something
        /// was received on them.
        /// </summary>
        public void SalvaCTe(CTeBO cte)
        {
            CTeEntity entity;
            // Id 0 inserts; an update needs the stored bill, or it throws with the id.
            if (cte.Id == 0)
            {
                entity = new CTeEntity();
                Db.GetTable<CTeEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<CTeEntity>().Cast<CTeEntity>().Where(c => c.Id == cte.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception($"CTe {cte.Id} não encontrado!");
            }
            entity.IdInscricaoEstadual = cte.IdInscricaoEstadual;
            entity.IdAnoAgricola = cte.IdAnoAgricola;
            entity.Ambiente = cte.Ambiente;
            entity.NumeroDoCTe = cte.Identificacao.NumeroDoCTe;
            entity.Serie = cte.Identificacao.Serie;
            entity.DataDeEmissao = cte.Identificacao.DataDeEmissao;
            entity.Cfop = cte.Identificacao.Cfop;
            entity.NaturezaDaOperacao = cte.Identificacao.NaturezaDaOperacao;
            entity.UFInicio = cte.Identificacao.UFInicio;
            entity.UFFim = cte.Identificacao.UFFim;
            entity.IdRemetente = cte.IdRemetente;
            entity.IdDestinatario = cte.IdDestinatario;
            entity.Tomador = cte.Tomador;
            // A missing Carga, Cobranca or Fatura writes null text and zero amounts rather than
            // failing.
            entity.ProdutoPredominante = cte.Carga?.ProdutoPredominante;
            entity.ValorDaCarga = cte.Carga?.ValorDaCarga ?? 0;
            entity.PesoBruto = cte.Carga?.PesoBruto ?? 0;
            entity.ValorDaPrestacao = cte.ValorDaPrestacao;
            entity.NumeroDaFatura = cte.Cobranca?.Fatura?.Numero;
            entity.ValorOriginalDaFatura = cte.Cobranca?.Fatura?.ValorOriginal ?? 0;
            entity.ValorDescontoDaFatura = cte.Cobranca?.Fatura?.ValorDesconto ?? 0;
            entity.ValorLiquidoDaFatura = cte.Cobranca?.Fatura?.ValorLiquido ?? 0;
            entity.Situacao = cte.Situacao;
            entity.ChaveDeAcesso = cte.ChaveDeAcesso;
            entity.NumeroProtocolo = cte.NumeroProtocolo;
            entity.ArquivoXml = cte.ArquivoXml;
            entity.IdMDFe = cte.IdMDFe;
            Copia(cte.TimeStamp, entity.TimeStamp);
            entity.PropertyChanged += cte.EntityChanged;
            // Only a new bill is submitted here. An update's field changes stay pending until a
            // later SubmitChanges, including the one made for each instalment below.
            if (cte.Id == 0)
                Db.SubmitChanges();

            var documentos = Db.GetTable<DocumentoDeCTeEntity>();
            // A missing key list counts as empty, which deletes every stored key of the bill.
            var chaves = cte.Documentos?.ChavesDasNFes ?? new List<string>();
            var documentosAtuais = documentos.Where(d => d.IdCTe == cte.Id).ToList();
            // Keys are synced by difference: stored A and B against given B and C deletes A,
            // inserts C and leaves B.
            documentos.DeleteAllOnSubmit(documentosAtuais.Where(d => !chaves.Contains(d.ChaveDeAcesso)));
            documentos.InsertAllOnSubmit(chaves.Where(c => documentosAtuais.All(d => d.ChaveDeAcesso != c)).Select(c => new DocumentoDeCTeEntity { IdCTe = cte.Id, ChaveDeAcesso = c }));

            var contasAReceber = new ContaAReceberRepository();
            var duplicatas = Db.GetTable<DuplicataDeCTeEntity>();
            // Unlike the keys, the instalment rows are all deleted and rebuilt from the business
            // object.
            duplicatas.DeleteAllOnSubmit(duplicatas.Where(d => d.IdCTe == cte.Id).ToList());
            foreach (var duplicata in cte.Cobranca?.Duplicatas ?? new List<CTeBO.DuplicataBO>())
            {
                // GeraContaAReceber builds the instalment's receivable. One already stored (Id not
                // 0) first takes the stored row's current TimeStamp from the receivables
                // repository, or null when that row is gone.
                var conta = cte.GeraContaAReceber(duplicata);
                if (conta.Id != 0)
                    conta.TimeStamp = contasAReceber.Consulta(conta.Id)?.TimeStamp;
                contasAReceber.Salva(conta);
                // Submitted for each instalment, so conta.Id is read only after the receivable,
                // and any other pending change, has been written.
                Db.SubmitChanges();
                duplicata.IdContaAReceber = conta.Id;
                duplicatas.InsertOnSubmit(new DuplicataDeCTeEntity { IdCTe = cte.Id, NumeroDaParcela = duplicata.NumeroDaParcela, DataDeVencimento = duplicata.DataDeVencimento, Valor = duplicata.Valor, IdContaAReceber = conta.Id });
            }
            // The check refuses the whole removal when any removed receivable has a received
            // value. It runs after the submits above.
            var removidas = contasAReceber.Lista(cte.IdsContasAReceberRemovidas);
            if (removidas.Any(c => c.ValorRecebido != 0))
                throw new Exception("Não é possível remover parcela do CTe com recebimento!");
            contasAReceber.Exclui(removidas);
        }

        public void ExcluiCTe(int idCTe)
        {
            // Deletes the bill's key and instalment rows along with it, all staged for the
            // caller's SubmitChanges; throws with the id when the bill does not exist.
            var entity = Db.GetTable<CTeEntity>().Cast<CTeEntity>().Where(c => c.Id == idCTe).FirstOrDefault();
            if (entity == null)
                throw new Exception($"CTe {idCTe} não encontrado!");
            Db.GetTable<DocumentoDeCTeEntity>().DeleteAllOnSubmit(Db.GetTable<DocumentoDeCTeEntity>().Where(d => d.IdCTe == idCTe).ToList());
            Db.GetTable<DuplicataDeCTeEntity>().DeleteAllOnSubmit(Db.GetTable<DuplicataDeCTeEntity>().Where(d => d.IdCTe == idCTe).ToList());
            Db.GetTable<CTeEntity>().DeleteOnSubmit(entity);
        }

        public void DesvinculaCTesDeMDFe(int idMDFe)
        {
            // Unlinks every bill that points at the MDFe by clearing IdMDFe on the tracked
            // entities; if none is found, nothing changes.
            foreach (var cte in Db.GetTable<CTeEntity>().Where(c => c.IdMDFe == idMDFe).ToList())
                cte.IdMDFe = null;
        }
    }
}
