/*
 * Lists fixed-asset maintenance rows from a database view whose date falls in a range and maps
 * them into integration DTOs. The text date and the unit value are filled in memory after the
 * query has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ManutencaoDeImobilizadoIntegracaoReader : BasicReader
    {
        public CustosDeManutencaoAnaliticoDTO relatorio = new CustosDeManutencaoAnaliticoDTO();

        public List<ManutencaoDeImobilizadoIntegracaoDTO> ListaManutencoes(DateTime dataInicial, DateTime dataFinal)
        {
            // Both date bounds are inclusive, and a missing asset item id becomes 0; ToList runs
            // the query, so the loop below works on loaded objects.
            var lista = Db.GetTable<DataAccess.DBView.ManutencaoDeAtivoFixoDBView>().Where(manutencao => manutencao.Data >= dataInicial && manutencao.Data <= dataFinal).Select(manutencao => new ManutencaoDeImobilizadoIntegracaoDTO
            {
                IdItemDeImobilizado = manutencao.IdItemDeImobilizado ?? 0,
                DataAsDate = (DateTime)manutencao.Data,
                DescricaoDoBem = manutencao.Descricao,
                CodigoDeFrota = manutencao.CodigoDeFrota,
                CategoriaDoBem = manutencao.Categoria,
                LeituraHorimetroOdometro = manutencao.LeituraHorimetro,
                AnoDeCompetencia = manutencao.AnoFormatado,
                UnidadeDeNegocio = manutencao.UnidadeDeNegocio,
                Fazenda = manutencao.Fazenda,
                TipoDeManutencao = manutencao.TipoDeManutencao,
                Discriminacao = manutencao.Especificacoes,
                Quantidade = manutencao.Quantidade,
                UnidadeDeMedida = manutencao.AbreviaturaDaUnidadeDeMedida,
                ValorLiquido = manutencao.ValorLiquido,
                Especialidade = manutencao.Especialidade,
                Documento = manutencao.Documento,
                NumeroOS = manutencao.NumeroOS,
                NumeroDoDocumento = manutencao.NumeroDoDocumento,
                NomeDoFornecedor = manutencao.NomeDoFornecedor,
                IdItemDeEstoque = manutencao.IdItemDeEstoque
            }).ToList();

            foreach (var item in lista)
            {
                // Eight digits with no separators, year then month then day.
                item.Data = item.DataAsDate.ToString("yyyyMMdd");
                // A null or zero quantity or net value gives 0 instead of a division; e.g. a net
                // value of 150 over a quantity of 4 gives 37.5.
                item.ValorUnitario = ((item.Quantidade ?? 0) == 0 || (item.ValorLiquido ?? 0) == 0) ? 0 : ((decimal)(item.ValorLiquido ?? 0) / (decimal)(item.Quantidade ?? 0));
            }
            
            return lista;
        }

    }
}
