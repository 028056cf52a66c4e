using System;
using DataTransfer.DTO;

namespace Domain.Imobilizado
{
    /// <summary>
    /// A rural property of a company; accounting entries and invoice items name it (IdImovelRural)
    /// for the rural income tax (IRPF).
    /// </summary>
    public class ImovelRuralBO : BasicBO
    {
        public string Nome { get; set; }
        public int IdEmpresa { get; set; }
        public bool Ativo { get; set; }

        /// <summary>
        /// Checks the property's data and takes it; all faults are reported together.
        /// </summary>
        public void Atualiza(ImovelRuralDTO dto)
        {
            var erros = new System.Text.StringBuilder();
            if (string.IsNullOrWhiteSpace(dto.Nome))
                erros.AppendLine("Nome não informado!");
            if (dto.IdEmpresa == 0 || repositorio.Empresas.ConsultaEmpresa(dto.IdEmpresa) == null)
                erros.AppendLine("Empresa não informada!");
            if (erros.Length > 0)
                throw new Exception(erros.ToString().TrimEnd());

            Nome = dto.Nome.Trim();
            IdEmpresa = dto.IdEmpresa;
            Ativo = dto.Ativo;
        }
    }
}
