using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataTransfer.DTO;
using Domain.Estoques.ImportacaoDG80000;
using Domain.Estoques.ImportacaoDG8000IC;

namespace Domain.Integracao
{
    /// <summary>
    /// An imported file. Tipo names the engine that reads it: DG80000 (the feed mill's CSV report
    /// of batches, FabricacaoCsvImportador) or DG8000IC (the DG8000-IC "Ingredient consumption"
    /// report, one row a line with cells separated by ';', ConsumoDeIngredientesReader). Content
    /// is UTF-8 text.
    /// </summary>
    public class ImportacaoDeDadosBO : BasicBO
    {
        public const string DG80000 = "DG80000";
        public const string DG8000IC = "DG8000IC";

        public string Tipo { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public string NomeDoArquivo { get; set; }
        public byte[] Conteudo { get; set; }
        public DateTime DataEHora { get; set; }
        public int? IdUsuario { get; set; }

        public void Atualiza(ImportacaoDeDadosDTO dto)
        {
            Tipo = dto.Tipo;
            Ano = dto.Ano;
            Mes = dto.Mes;
            NomeDoArquivo = dto.NomeDoArquivo;
            Conteudo = dto.Conteudo;
        }

        /// <summary>
        /// Runs the type's engine on the content; throws with the engine's error when it refuses
        /// the file.
        /// </summary>
        public void Processa()
        {
            if (Mes < 1 || Mes > 12)
                throw new Exception("Mês da importação inválido!");
            if (string.IsNullOrWhiteSpace(NomeDoArquivo) || Conteudo == null || Conteudo.Length == 0)
                throw new Exception("Arquivo da importação não informado!");
            var linhas = new List<string>();
            using (var leitor = new StringReader(Encoding.UTF8.GetString(Conteudo)))
                for (string linha = leitor.ReadLine(); linha != null; linha = leitor.ReadLine())
                    linhas.Add(linha);
            if (Tipo == DG80000)
                new FabricacaoCsvImportador(Repositorio).Importa(linhas);
            else if (Tipo == DG8000IC)
                new ConsumoDeIngredientesReader().Le(linhas.Select(l => l.Split(';').ToList()).ToList());
            else
                throw new Exception(string.Format("Tipo de importação {0} desconhecido!", Tipo));
        }
    }

    /// <summary>
    /// An exported file of a type (PAGAMENTOS, RECEBIMENTOS), year and month and business unit.
    /// </summary>
    public class ExportacaoDeDadosBO : BasicBO
    {
        public const string Pagamentos = "PAGAMENTOS";
        public const string Recebimentos = "RECEBIMENTOS";

        public string Tipo { get; set; }
        public int Ano { get; set; }
        public int Mes { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public string NomeDoArquivo { get; set; }
        public byte[] Conteudo { get; set; }
        public DateTime DataEHora { get; set; }
        public int? IdUsuario { get; set; }
    }
}
