using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Integracao;
using Domain.interfaces;

namespace BusinessObjects.Integracao
{
    /// <summary>
    /// Exports the payments (of payables) or the receipts (of receivables) of a period as a text
    /// file and records the export. Format: UTF-8, no header, one line a payment or receipt,
    /// "id of the payable or receivable;date yyyy-MM-dd;amount with a point and two decimals".
    /// </summary>
    public class ExportacaoDeDadosService
    {
        private readonly IRepositorio repositorio;

        public ExportacaoDeDadosService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        public ExportacaoDeDadosBO Exporta(string tipo, ParametrosDeExportacaoDeDadosDTO parametros, int idUsuario)
        {
            if (parametros == null || parametros.DataFinal.Date < parametros.DataInicial.Date)
                throw new Exception("Período da exportação inválido!");
            var reader = new ImportacoesEExportacoesDeDadosReader();
            var linhas = tipo == ExportacaoDeDadosBO.Pagamentos
                         ? reader.ListaPagamentos(parametros.DataInicial, parametros.DataFinal)
                         : reader.ListaRecebimentos(parametros.DataInicial, parametros.DataFinal, parametros.IdUnidadeDeNegocio);
            var arquivo = new StringBuilder();
            foreach (var linha in linhas)
                arquivo.Append(string.Format(CultureInfo.InvariantCulture, "{0};{1:yyyy-MM-dd};{2:0.00}\n", linha.Item1, linha.Item2, linha.Item3));
            var exportacao = new ExportacaoDeDadosBO
            {
                Tipo = tipo,
                Ano = parametros.DataInicial.Year,
                Mes = parametros.DataInicial.Month,
                IdUnidadeDeNegocio = parametros.IdUnidadeDeNegocio,
                NomeDoArquivo = string.Format("{0}_{1:yyyyMMdd}_{2:yyyyMMdd}.txt", tipo, parametros.DataInicial, parametros.DataFinal),
                Conteudo = Encoding.UTF8.GetBytes(arquivo.ToString()),
                DataEHora = DateTime.Now,
                IdUsuario = idUsuario
            };
            repositorio.ExportacoesDeDados.Salva(exportacao);
            return exportacao;
        }
    }
}
