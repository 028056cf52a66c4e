using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An exported file of a type (PAGAMENTOS, RECEBIMENTOS), year and month and business unit.
    /// Listed without its content.
    /// </summary>
    public class ExportacaoDeDadosDTO
    {
        public int Id { get; set; }
        public string Tipo { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public string NomeDoArquivo { get; set; }
        public byte[] Conteudo { get; set; }
        public DateTime DataEHora { get; set; }
        public string NomeDoUsuario { get; set; }
    }

    public class ExportacoesDeDadosDTO
    {
        public List<ExportacaoDeDadosDTO> Exportacoes { get; set; }
    }

    /// <summary>
    /// The exports by type, year and month.
    /// </summary>
    public class ArvoreDeExportacoesDeDadosDTO
    {
        public List<ArvoreDeImportacoesDeDadosDTO.NodeTipo> Tipos { get; set; }
    }

    /// <summary>
    /// The period (and business unit, when given) of the payments or receipts to export.
    /// </summary>
    public class ParametrosDeExportacaoDeDadosDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
    }
}
