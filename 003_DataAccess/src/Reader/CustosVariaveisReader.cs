/*
 * Builds the variable-cost grid of one budget version and accounting account from the stored cost
 * rows, the account's inputs and the version's fields. The stored rows are read once and used
 * twice: to keep inputs already on the sheet as columns, and to fill each row's cells, matched by
 * field and input. Column order fixes cell positions, so the columns are built before any row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using static DataTransfer.DTO.CustosVariaveisDTO;

namespace DataAccess.Reader
{
    public class CustosVariaveisReader : BasicReader
    {
        /// <summary>
        /// The variable-cost sheet of one accounting account in one budget version. Rows: the
        /// fields of the version's agricultural year and season, with the area entered on the
        /// sheet (the field's area when none was). Columns: the account's inputs, active or
        /// already on the sheet, by name, priced with the input price of the year and season.
        /// Cell i of a row is the use coefficient stored for column i, or null.
        /// </summary>
        public CustosVariaveisDTO ListaCustosVariaveis(FiltroOrcamentoAgricolaDTO filtro)
        {
            // An unknown version throws before any other read, since its year and season filter
            // both the prices and the fields.
            var versao = Db.GetTable<VersaoDeOrcamentoAgricolaEntity>().Cast<VersaoDeOrcamentoAgricolaEntity>().Where(v => v.Id == filtro.IdVersao).FirstOrDefault();
            if (versao == null)
            {
                throw new Exception("Versão de orçamento não encontrada!");
            }
            var custos = Db.GetTable<CustoVariavelDeLavouraEntity>()
                           .Where(c => c.IdVersao == filtro.IdVersao && c.IdContaContabil == filtro.IdContaContabil)
                           .ToList();
            // Inputs with a stored row stay as columns even when inactive, so coefficients already
            // entered are not hidden.
            var itensNaPlanilha = new HashSet<int>(custos.Where(c => c.IdItemDeEstoque != null).Select(c => c.IdItemDeEstoque.Value));
            // Left as a query so it joins on the server; an input with no price for the year and
            // season gets price zero.
            var precos = Db.GetTable<PrecoDeInsumoEntity>().Where(p => p.IdAnoAgricola == versao.IdAnoAgricola && p.Safra == versao.Safra);
            // The active-or-on-sheet filter runs in memory after ToList, since it uses the local
            // set; the name order from the query is kept.
            var itens = (from item in Db.GetTable<ItemDeEstoqueEntity>()
                         join grupo in Db.GetTable<GrupoDeEstoqueEntity>() on item.IdGrupoDeEstoque equals grupo.Id
                         join preco in precos on item.Id equals preco.IdItemDeEstoque into precosDoItem
                         from preco in precosDoItem.DefaultIfEmpty()
                         where grupo.IdContaContabil == filtro.IdContaContabil
                         orderby item.Nome
                         select new { item.Id, item.Ativo, Preco = preco == null ? decimal.Zero : preco.PrecoUnitario }).ToList()
                         .Where(i => i.Ativo || itensNaPlanilha.Contains(i.Id))
                         .ToList();
            // Index is the column's position, which is also the position of its cell in every row:
            // the third input by name gets Index 2, and its coefficient lands in Coeficientes[2].
            var colunas = itens.Select((item, index) => new ColunaDTO() { Index = index, IdItemDeEstoque = item.Id, Preco = item.Preco }).ToList();

            var lavouras = (from lavoura in Db.GetTable<Lavoura>()
                            join talhao in Db.GetTable<Talhao>() on lavoura.IdTalhao equals talhao.Id
                            where lavoura.IdAnoAgricola == versao.IdAnoAgricola && lavoura.Safra == versao.Safra
                            orderby talhao.Codigo, lavoura.OrdemDePlantio
                            select new { lavoura.Id, lavoura.Area }).ToList();
            var linhas = new List<ItemDTO>();
            foreach (var lavoura in lavouras)
            {
                var custosDaLavoura = custos.Where(c => c.IdLavoura == lavoura.Id).ToList();
                // Takes the first non-null area among the field's stored rows; with none, the
                // field's own area is used below.
                var areaInformada = custosDaLavoura.Where(c => c.AreaInformada != null).Select(c => c.AreaInformada).FirstOrDefault();
                linhas.Add(new ItemDTO()
                {
                    IdLavoura = lavoura.Id,
                    AreaDaLavoura = lavoura.Area,
                    AreaInformada = areaInformada ?? lavoura.Area,
                    Coeficientes = colunas.Select(coluna => custosDaLavoura.Where(c => c.IdItemDeEstoque == coluna.IdItemDeEstoque)
                                                                          .Select(c => (decimal?)c.CoeficienteDeUso)
                                                                          .FirstOrDefault())
                                          .ToList()
                });
            }
            return new CustosVariaveisDTO() { IdContaContabil = filtro.IdContaContabil, IdVersao = filtro.IdVersao, Colunas = colunas, Itens = linhas };
        }
    }
}
