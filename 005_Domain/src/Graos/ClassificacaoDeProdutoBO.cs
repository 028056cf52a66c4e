/*
 * Holds one quality grading of a product, as four percentages plus its date, item and optional
 * links. Atualiza checks the whole DTO first and copies only when nothing failed, so a rejected
 * DTO leaves the object unchanged.
 */
using System;
using DataTransfer.DTO;

namespace Domain.Graos
{
    /// <summary>
    /// A quality grading of a product delivery, optionally taken from a weighing.
    /// </summary>
    public class ClassificacaoDeProdutoBO : BasicBO
    {
        public DateTime Data { get; set; }
        public int IdItemDeEstoque { get; set; }
        public int? IdClienteFornecedor { get; set; }
        public int? IdPesagem { get; set; }
        public decimal PercentagemDeUmidade { get; set; }
        public decimal PercentagemDeImpurezas { get; set; }
        public decimal PercentagemDeAvariados { get; set; }
        public decimal PercentagemDeQuebrados { get; set; }
        public string Observacoes { get; set; }

        /// <summary>
        /// Takes the DTO's data (not its Id). The item must be registered and each percentage
        /// between 0 and 100; all the faults are reported together.
        /// </summary>
        public void Atualiza(ClassificacaoDeProdutoDTO dto)
        {
            var erros = new System.Text.StringBuilder();
            // An id of 0 skips the repository lookup. An id that is not found gets the same "not
            // informed" message.
            if (dto.IdItemDeEstoque == 0 || repositorio.ItensDeEstoque.Consulta(dto.IdItemDeEstoque) == null)
                erros.AppendLine("Produto não informado!");
            if (dto.Data == default(DateTime))
                erros.AppendLine("Data não informada!");
            // Each pair carries the name used in its message. The bounds are inclusive: 0 and 100
            // pass, while -0.5 and 100.01 fail.
            foreach (var percentagem in new[] { ("umidade", dto.PercentagemDeUmidade), ("impurezas", dto.PercentagemDeImpurezas),
                                                ("avariados", dto.PercentagemDeAvariados), ("quebrados", dto.PercentagemDeQuebrados) })
            {
                if (percentagem.Item2 < 0 || percentagem.Item2 > 100)
                    erros.AppendLine(string.Format("Percentagem de {0} deve estar entre 0 e 100!", percentagem.Item1));
            }
            // The messages are one per line, and TrimEnd drops the last line break.
            if (erros.Length > 0)
                throw new Exception(erros.ToString().TrimEnd());

            // Only the date part is kept, so 15/03/2023 14:30 is stored as 15/03/2023 00:00.
            Data = dto.Data.Date;
            IdItemDeEstoque = dto.IdItemDeEstoque;
            IdClienteFornecedor = dto.IdClienteFornecedor;
            IdPesagem = dto.IdPesagem;
            PercentagemDeUmidade = dto.PercentagemDeUmidade;
            PercentagemDeImpurezas = dto.PercentagemDeImpurezas;
            PercentagemDeAvariados = dto.PercentagemDeAvariados;
            PercentagemDeQuebrados = dto.PercentagemDeQuebrados;
            Observacoes = dto.Observacoes;
        }
    }
}
