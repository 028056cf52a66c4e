using System;
using System.Text;
using DataTransfer.DTO;
using Domain.Estoques;
using Infra.TypeExtension;

namespace Domain.Pecuaria
{
    /// <summary>
    /// Feed consumed by a lot of animals: the feed leaves its storage location at the location's
    /// average cost, and that value is the lot's feed cost.
    /// </summary>
    public class ConsumoDeRacoesBO : BasicBO
    {
        /// <summary>
        /// Origem of the stock withdrawal of a consumption.
        /// </summary>
        public const string Origem = "ConsumoDeRacoes";

        public DateTime Data { get; set; }
        public int IdEmpresa { get; set; }
        public int IdLote { get; set; }
        public int IdItemDeEstoque { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }

        /// <summary>
        /// Takes the DTO's data (not its Id nor its value). The company, the lot, the feed item and
        /// the storage location must be registered and the quantity positive; all the faults are
        /// reported together.
        /// </summary>
        public void Atualiza(ConsumoDeRacoesDTO dto)
        {
            var erros = new StringBuilder();
            if (dto.Data == default(DateTime))
                erros.AppendLine("Data do consumo não informada!");
            if (repositorio.Empresas.ConsultaEmpresa(dto.IdEmpresa) == null)
                erros.AppendLine("Empresa não encontrada!");
            if (repositorio.LotesDeAnimais.ConsultaLote(dto.IdLote) == null)
                erros.AppendLine("Lote não encontrado!");
            if (repositorio.ItensDeEstoque.Consulta(dto.IdItemDeEstoque) == null)
                erros.AppendLine("Ração não encontrada!");
            if (repositorio.LocaisDeArmazenagem.ConsultaLocal(dto.IdLocalDeArmazenagem) == null)
                erros.AppendLine("Local de armazenagem não encontrado!");
            if (dto.Quantidade <= 0)
                erros.AppendLine("Quantidade deve ser maior que zero!");
            if (erros.Length > 0)
                throw new Exception(erros.ToString().TrimEnd());

            Data = dto.Data.Date;
            IdEmpresa = dto.IdEmpresa;
            IdLote = dto.IdLote;
            IdItemDeEstoque = dto.IdItemDeEstoque;
            IdLocalDeArmazenagem = dto.IdLocalDeArmazenagem;
            Quantidade = dto.Quantidade;
            TimeStamp = dto.TimeStamp;
        }

        /// <summary>
        /// The withdrawal of the feed from its location on the consumption's date, valued at the
        /// average cost of the balance given; the consumption takes that value. The object needs a
        /// repository and a session user; the caller sets IdOrigem once the consumption has its Id.
        /// </summary>
        public MovimentoDeEstoqueBO GeraMovimentoDeEstoque(SaldoDeEstoqueDTO saldo)
        {
            var item = repositorio.ItensDeEstoque.Consulta(IdItemDeEstoque);
            var lote = repositorio.LotesDeAnimais.ConsultaLote(IdLote);
            var custoMedio = saldo?.CustoMedio ?? 0M;
            Valor = decimal.Round(Quantidade * custoMedio, 2);
            return new MovimentoDeEstoqueBO
            {
                IdItem = IdItemDeEstoque,
                IdLocal = IdLocalDeArmazenagem,
                IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                DataReferencia = Data,
                DataEHora = DateTime.Now,
                Natureza = "SAIDA",
                Historico = $"CONSUMO DE {item.Nome} PELO LOTE {lote.Numero}".Truncate(150),
                NumeroDocumento = $"Consumo de rações {Id}",
                Quantidade = Quantidade,
                CustoMedio = custoMedio,
                Valor = Valor,
                Origem = Origem,
                IdOrigem = Id,
                IdUnidadeDeMedida = item.IdUnidade,
                IdUnidadeDeVolume = item.IdUnidade,
                Multiplo = 1M,
                NumeroDeVolumes = Quantidade,
                Repositorio = repositorio
            };
        }
    }
}
