using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace Domain.Integracao
{
    /// <summary>
    /// The DORNEVO fleet integration: the origin database (the fleet system JMK's), the company its
    /// purchases are accounted to and the accounting rules of the purchases, one per category.
    /// </summary>
    public class ParametrosDeIntegracaoFrotasBO : BasicBO
    {
        public int? IdEmpresa { get; set; }
        public string Servidor { get; set; }
        public string BancoDeDados { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public List<RegraDeContabilizacaoDeComprasJMKBO> Regras { get; set; } = new List<RegraDeContabilizacaoDeComprasJMKBO>();

        /// <summary>
        /// Takes the DTO's values; its rules replace the stored ones. A category ruled twice is
        /// refused.
        /// </summary>
        public void Atualiza(ParametrosDeIntegracaoFrotasDTO dto)
        {
            var regras = dto.RegrasDeContabilizacaoDeCompras ?? new List<RegraDeContabilizacaoDeComprasJMKDTO>();
            var repetida = regras.GroupBy(r => (r.Categoria ?? "").Trim().ToUpperInvariant()).FirstOrDefault(g => g.Count() > 1);
            if (repetida != null)
                throw new Exception(string.Format("Categoria {0} com mais de uma regra de contabilização!", repetida.Key));
            IdEmpresa = dto.IdEmpresa;
            Servidor = dto.BancoDeDadosDeOrigem?.Servidor;
            BancoDeDados = dto.BancoDeDadosDeOrigem?.BancoDeDados;
            Usuario = dto.BancoDeDadosDeOrigem?.Usuario;
            Senha = dto.BancoDeDadosDeOrigem?.Senha;
            Regras = regras.Select(r => new RegraDeContabilizacaoDeComprasJMKBO
            {
                Categoria = r.Categoria.Trim(),
                IdContaContabilDebito = r.IdContaContabilDebito,
                IdCentroDeCusto = r.IdCentroDeCusto,
                IdContaContabilCredito = r.IdContaContabilCredito
            }).ToList();
        }

        public ParametrosDeIntegracaoFrotasDTO GeraDTO()
        {
            return new ParametrosDeIntegracaoFrotasDTO
            {
                IdEmpresa = IdEmpresa,
                BancoDeDadosDeOrigem = Origem,
                RegrasDeContabilizacaoDeCompras = Regras.Select(r => r.GeraDTO()).ToList()
            };
        }

        public ParametrosDeIntegracaoFrotasDTO.Origem Origem => new ParametrosDeIntegracaoFrotasDTO.Origem
        {
            Servidor = Servidor,
            BancoDeDados = BancoDeDados,
            Usuario = Usuario,
            Senha = Senha
        };

        /// <summary>
        /// The rule of a purchase's category (case and spaces aside), or null.
        /// </summary>
        public RegraDeContabilizacaoDeComprasJMKBO Regra(string categoria)
        {
            return Regras.FirstOrDefault(r => string.Equals(r.Categoria.Trim(), (categoria ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    public class RegraDeContabilizacaoDeComprasJMKBO : BasicBO
    {
        public string Categoria { get; set; }
        public int IdContaContabilDebito { get; set; }
        public int? IdCentroDeCusto { get; set; }
        public int IdContaContabilCredito { get; set; }

        public RegraDeContabilizacaoDeComprasJMKDTO GeraDTO()
        {
            return new RegraDeContabilizacaoDeComprasJMKDTO
            {
                Id = Id,
                Categoria = Categoria,
                IdContaContabilDebito = IdContaContabilDebito,
                IdCentroDeCusto = IdCentroDeCusto,
                IdContaContabilCredito = IdContaContabilCredito
            };
        }
    }

    /// <summary>
    /// A read run of the DORNEVO purchases: when, how many purchases read, how many failed.
    /// </summary>
    public class LeituraFrotasBO : BasicBO
    {
        public DateTime DataEHora { get; set; }
        public int QuantidadeDeCompras { get; set; }
        public int QuantidadeDeFalhas { get; set; }
    }

    /// <summary>
    /// A DORNEVO purchase that could not be accounted, with its data and the reason; Resolvida
    /// once a reprocessing accounted it. Its entry is the LancamentoContabil of Origem
    /// "CompraFrotas" and IdOrigem the purchase's id in the fleet system.
    /// </summary>
    public class ExcecaoFrotasBO : BasicBO
    {
        public int IdCompra { get; set; }
        public DateTime Data { get; set; }
        public string Documento { get; set; }
        public string Fornecedor { get; set; }
        public string Categoria { get; set; }
        public decimal Valor { get; set; }
        public string Motivo { get; set; }
        public bool Resolvida { get; set; }
    }
}
