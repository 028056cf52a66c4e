using System;
using System.Text;
using DataTransfer.DTO;

namespace Domain.Pecuaria
{
    /// <summary>
    /// A movement of the livestock herd: animals entering or leaving a lot of a livestock location.
    /// </summary>
    public class MovimentoDeRebanhoBO : BasicBO
    {
        public const string Entrada = "ENTRADA";
        public const string Saida = "SAIDA";

        public DateTime Data { get; set; }
        public int IdEmpresa { get; set; }
        public int IdLocal { get; set; }
        public int IdLote { get; set; }
        public int IdTipoDeMovimento { get; set; }
        public string Natureza { get; set; }
        public int NumeroDeAnimais { get; set; }
        public decimal? Peso { get; set; }
        public decimal? GanhoDePeso { get; set; }
        public string NumeroDaGTA { get; set; }
        public int? IdEmpresaGTA { get; set; }
        public string NumeroDocumento { get; set; }
        public int? IdTransferencia { get; set; }
        public int? IdPesagemVacinacao { get; set; }

        /// <summary>
        /// Takes the DTO's data (not its Id nor its transfer); the location is the lot's. The
        /// company and the lot must be registered, the nature ENTRADA or SAIDA and the number of
        /// animals positive; all the faults are reported together.
        /// </summary>
        public void Atualiza(MovimentoDeRebanhoDTO dto)
        {
            var erros = new StringBuilder();
            if (dto.Data == default(DateTime))
                erros.AppendLine("Data do movimento não informada!");
            if (repositorio.Empresas.ConsultaEmpresa(dto.IdEmpresa) == null)
                erros.AppendLine("Empresa não encontrada!");
            var lote = repositorio.LotesDeAnimais.ConsultaLote(dto.IdLote);
            if (lote == null)
                erros.AppendLine("Lote não encontrado!");
            if (dto.IdTipoDeMovimento == 0)
                erros.AppendLine("Tipo de movimento não informado!");
            if (dto.Natureza != Entrada && dto.Natureza != Saida)
                erros.AppendLine("Natureza do movimento deve ser ENTRADA ou SAIDA!");
            if (dto.NumeroDeAnimais <= 0)
                erros.AppendLine("Número de animais deve ser maior que zero!");
            if (dto.Peso < 0)
                erros.AppendLine("Peso não pode ser negativo!");
            if (erros.Length > 0)
                throw new Exception(erros.ToString().TrimEnd());

            Data = dto.Data.Date;
            IdEmpresa = dto.IdEmpresa;
            IdLocal = lote.IdLocal;
            IdLote = lote.Id;
            IdTipoDeMovimento = dto.IdTipoDeMovimento;
            Natureza = dto.Natureza;
            NumeroDeAnimais = dto.NumeroDeAnimais;
            Peso = dto.Peso;
            GanhoDePeso = dto.GanhoDePeso;
            NumeroDaGTA = dto.NumeroDaGTA;
            IdEmpresaGTA = dto.IdEmpresaGTA;
            NumeroDocumento = dto.NumeroDocumento;
            IdPesagemVacinacao = dto.IdPesagemVacinacao;
            TimeStamp = dto.TimeStamp;
        }

        public bool IsEntrada => Natureza == Entrada;
    }
}
