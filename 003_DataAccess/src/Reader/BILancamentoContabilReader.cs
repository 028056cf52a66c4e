/*
 * Reads accounting entries from the BILancamentoContabilDBView table. One overload returns all
 * rows, and the other keeps only entries whose DataReferencia lies between two bounds.
 */
using DataAccess.Context;
using DataAccess.DBView;
using Domain.Helpers;
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class BILancamentoContabilReader : BasicReader
    {
        public List<BILancamentoContabilDBView> ListaLancamentos()
        {
            var lancamentos = from lancamento in Db.GetTable<BILancamentoContabilDBView>()
                              select lancamento;
            return lancamentos.ToList();
        }

        /// <summary>
        /// Both bounds are inclusive and are compared exactly as given, including any time part. If
        /// dataFinal is midnight of a day, an entry at 10:00 on that same day is left out.
        /// </summary>
        public List<BILancamentoContabilDBView> ListaLancamentos(DateTime dataInicial, DateTime dataFinal)
        {
            var lancamentos = from lancamento in Db.GetTable<BILancamentoContabilDBView>()
                              where  lancamento.DataReferencia >= dataInicial && lancamento.DataReferencia <= dataFinal
                              select lancamento;
            return lancamentos.ToList();
        }

    }
}
