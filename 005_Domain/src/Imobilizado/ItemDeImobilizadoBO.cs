using System;
using System.Collections.Generic;
using DataTransfer.DTO;
using Domain.Financeiro;

namespace Domain.Imobilizado
{
    /// <summary>
    /// An item of the fixed assets. It is depreciated on a straight line from its acquisition: the
    /// acquisition value less the residual value (TaxaDeValorResidual percent of it) over VidaUtil
    /// years, one year's quota per accounting when FrequenciaDeDepreciacao is ANUAL and a twelfth of it
    /// when MENSAL, never beyond the depreciable value.
    /// </summary>
    public class ItemDeImobilizadoBO : BasicBO
    {
        public const string FrequenciaMensal = "MENSAL";
        public const string FrequenciaAnual = "ANUAL";

        public string Descricao { get; set; }
        public string CodigoDeFrota { get; set; }
        public int? IdCategoria { get; set; }
        public int IdEmpresa { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public int? IdCentroDeCusto { get; set; }
        public int? IdProprietario { get; set; }
        public ClienteFornecedorBO Proprietario { get; set; }
        public int? IdItemPai { get; set; }
        public bool Ativo { get; set; }
        public DateTime? DataDeAquisicao { get; set; }
        public decimal ValorDeAquisicao { get; set; }
        public decimal TaxaDeValorResidual { get; set; }
        public int? VidaUtil { get; set; }
        public string FrequenciaDeDepreciacao { get; set; }
        public int? IdCentroDeCustoDepreciacao { get; set; }
        public int? IdContaDebitoDepreciacao { get; set; }
        public int? IdContaCreditoDepreciacao { get; set; }

        public decimal ValorResidual => Math.Round(ValorDeAquisicao * TaxaDeValorResidual / 100m, 2);

        public decimal ValorDepreciavel => ValorDeAquisicao - ValorResidual;

        /// <summary>
        /// Checks the item's data and takes it; all faults are reported together.
        /// </summary>
        public void Atualiza(ItemDeImobilizadoDTO dto)
        {
            var erros = new System.Text.StringBuilder();
            if (string.IsNullOrWhiteSpace(dto.Descricao))
                erros.AppendLine("Descrição não informada!");
            if (dto.IdEmpresa == 0 || repositorio.Empresas.ConsultaEmpresa(dto.IdEmpresa) == null)
                erros.AppendLine("Empresa não informada!");
            if (dto.ValorDeAquisicao < 0)
                erros.AppendLine("Valor de aquisição não pode ser negativo!");
            if (dto.TaxaDeValorResidual < 0 || dto.TaxaDeValorResidual > 100)
                erros.AppendLine("Taxa de valor residual deve estar entre 0 e 100!");
            if (dto.VidaUtil != null && dto.VidaUtil <= 0)
                erros.AppendLine("Vida útil deve ser maior que zero!");
            if (dto.FrequenciaDeDepreciacao != null && dto.FrequenciaDeDepreciacao != FrequenciaMensal && dto.FrequenciaDeDepreciacao != FrequenciaAnual)
                erros.AppendLine("Frequência de depreciação deve ser MENSAL ou ANUAL!");
            if (dto.IdItemPai != null && (dto.IdItemPai == dto.Id || repositorio.ItensDoImobilizado.Consulta(dto.IdItemPai.Value) == null))
                erros.AppendLine("Item principal inválido!");
            if (erros.Length > 0)
                throw new Exception(erros.ToString().TrimEnd());

            Descricao = dto.Descricao.Trim();
            CodigoDeFrota = dto.CodigoDeFrota;
            IdCategoria = dto.IdCategoria;
            IdEmpresa = dto.IdEmpresa;
            IdUnidadeDeNegocio = dto.IdUnidadeDeNegocio;
            IdCentroDeCusto = dto.IdCentroDeCusto;
            IdProprietario = dto.IdProprietario;
            IdItemPai = dto.IdItemPai;
            Ativo = dto.Ativo;
            DataDeAquisicao = dto.DataDeAquisicao?.Date;
            ValorDeAquisicao = dto.ValorDeAquisicao;
            TaxaDeValorResidual = dto.TaxaDeValorResidual;
            VidaUtil = dto.VidaUtil;
            FrequenciaDeDepreciacao = dto.FrequenciaDeDepreciacao;
            IdCentroDeCustoDepreciacao = dto.IdCentroDeCustoDepreciacao;
            IdContaDebitoDepreciacao = dto.IdContaDebitoDepreciacao;
            IdContaCreditoDepreciacao = dto.IdContaCreditoDepreciacao;
        }

        /// <summary>
        /// What keeps the item from being depreciated at the reference date, one text a fault.
        /// </summary>
        public List<string> ValidaDepreciacao(DateTime dataDeReferencia)
        {
            var erros = new List<string>();
            if (DataDeAquisicao == null || DataDeAquisicao > dataDeReferencia)
                erros.Add(string.Format("Item {0} sem aquisição até a data de referência!", Descricao));
            if (ValorDeAquisicao <= 0)
                erros.Add(string.Format("Item {0} sem valor de aquisição!", Descricao));
            if (VidaUtil == null)
                erros.Add(string.Format("Item {0} sem vida útil!", Descricao));
            if (FrequenciaDeDepreciacao == null)
                erros.Add(string.Format("Item {0} sem frequência de depreciação!", Descricao));
            if (IdContaDebitoDepreciacao == null || IdContaCreditoDepreciacao == null)
                erros.Add(string.Format("Item {0} sem contas de depreciação!", Descricao));
            return erros;
        }

        /// <summary>
        /// The quota of one accounting, given what was already depreciated; zero once the
        /// depreciable value is reached.
        /// </summary>
        public decimal CalculaQuota(decimal depreciacaoAcumulada)
        {
            decimal anual = ValorDepreciavel / VidaUtil.Value;
            decimal quota = Math.Round(FrequenciaDeDepreciacao == FrequenciaAnual ? anual : anual / 12m, 2);
            return Math.Max(0m, Math.Min(quota, ValorDepreciavel - depreciacaoAcumulada));
        }

        /// <summary>
        /// The first day of the period (month or year, by the frequency) the reference date falls in;
        /// an item is depreciated once a period.
        /// </summary>
        public DateTime InicioDoPeriodo(DateTime dataDeReferencia)
        {
            return FrequenciaDeDepreciacao == FrequenciaAnual ? new DateTime(dataDeReferencia.Year, 1, 1)
                                                              : new DateTime(dataDeReferencia.Year, dataDeReferencia.Month, 1);
        }
    }
}
