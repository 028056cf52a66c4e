using System;
using DataTransfer.DTO;

namespace Domain.Imobilizado
{
    /// <summary>
    /// A maintenance of a fixed-asset item entered by hand: when and in which agricultural year
    /// (the year of its date when none is given), what was done, the meter reading, the part or
    /// material used and its net value, the supplier and the documents.
    /// </summary>
    public class ManutencaoDeAtivoFixoBO : BasicBO
    {
        public int IdItemDeImobilizado { get; set; }
        public DateTime Data { get; set; }
        public int IdAnoAgricola { get; set; }
        public int? IdFazenda { get; set; }
        public string TipoDeManutencao { get; set; }
        public string Especificacoes { get; set; }
        public string Especialidade { get; set; }
        public decimal? LeituraHorimetro { get; set; }
        public int? IdItemDeEstoque { get; set; }
        public decimal? Quantidade { get; set; }
        public int? IdUnidadeDeMedida { get; set; }
        public decimal? ValorLiquido { get; set; }
        public int? IdFornecedor { get; set; }
        public string Documento { get; set; }
        public string NumeroDoDocumento { get; set; }
        public string NumeroOS { get; set; }

        /// <summary>
        /// Checks the maintenance's data and takes it; all faults are reported together.
        /// </summary>
        public void Atualiza(ManutencaoDeAtivoFixoDTO dto)
        {
            var erros = new System.Text.StringBuilder();
            if (dto.IdItemDeImobilizado == 0 || repositorio.ItensDoImobilizado.Consulta(dto.IdItemDeImobilizado) == null)
                erros.AppendLine("Item do imobilizado não informado!");
            if (dto.Data == default(DateTime))
                erros.AppendLine("Data não informada!");
            var ano = dto.IdAnoAgricola != 0 ? repositorio.AnosAgricolas.ConsultaAno(dto.IdAnoAgricola)
                    : dto.Data == default(DateTime) ? null : repositorio.AnosAgricolas.ConsultaAno(dto.Data.Date);
            if (dto.Data != default(DateTime) && ano == null)
                erros.AppendLine("Ano agrícola não encontrado!");
            if (dto.Quantidade < 0)
                erros.AppendLine("Quantidade não pode ser negativa!");
            if (dto.ValorLiquido < 0)
                erros.AppendLine("Valor líquido não pode ser negativo!");
            if (erros.Length > 0)
                throw new Exception(erros.ToString().TrimEnd());

            IdItemDeImobilizado = dto.IdItemDeImobilizado;
            Data = dto.Data;
            IdAnoAgricola = ano.Id;
            IdFazenda = dto.IdFazenda;
            TipoDeManutencao = dto.TipoDeManutencao;
            Especificacoes = dto.Especificacoes;
            Especialidade = dto.Especialidade;
            LeituraHorimetro = dto.LeituraHorimetro;
            IdItemDeEstoque = dto.IdItemDeEstoque;
            Quantidade = dto.Quantidade;
            IdUnidadeDeMedida = dto.IdUnidadeDeMedida;
            ValorLiquido = dto.ValorLiquido;
            IdFornecedor = dto.IdFornecedor;
            Documento = dto.Documento;
            NumeroDoDocumento = dto.NumeroDoDocumento;
            NumeroOS = dto.NumeroOS;
        }
    }
}
