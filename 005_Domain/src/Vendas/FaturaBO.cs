using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.Financeiro;

namespace Domain.Vendas
{
    /// <summary>
    /// A fatura: the invoice that bills a client for one or more documents (outgoing notes,
    /// service notes), each an item with its origin, the grain sale contract it is billed under
    /// and the quantity billed.
    /// </summary>
    public class FaturaBO : BasicBO
    {
        public int IdEmpresa { get; set; }

        public int IdCliente { get; set; }

        public int IdAnoAgricola { get; set; }

        public string TipoDeFatura { get; set; }

        public DateTime DataDeEmissao { get; set; }

        public decimal ValorTotalBruto { get; set; }

        public decimal ValorTotalDosDescontos { get; set; }

        public decimal ValorTotalLiquido { get; set; }

        public List<Item> Itens { get; } = new List<Item>();

        /// <summary>
        /// The instalments (receivables of origin "Fatura") as AtualizaDuplicatas left them.
        /// </summary>
        public List<ContaAReceberBO> Duplicatas { get; } = new List<ContaAReceberBO>();

        /// <summary>
        /// The instalments AtualizaDuplicatas dropped.
        /// </summary>
        public List<ContaAReceberBO> DuplicatasExcluidas { get; } = new List<ContaAReceberBO>();

        /// <summary>
        /// Applies an approved change of the instalments: each proposal with the Id of a current
        /// instalment changes it, any other becomes a new instalment like the first current one;
        /// current instalments not proposed are dropped. Nothing may have been received on them.
        /// Needs the repository.
        /// </summary>
        public void AtualizaDuplicatas(AlteracaoDeDuplicatasDTO alteracao)
        {
            var atuais = repositorio.ContasAReceber.ListaContasDaOrigem(ContaAReceberBO.OrigemFatura, Id);
            if (atuais.Any(c => c.ValorRecebido != decimal.Zero))
                throw new Exception("Não é possível alterar as duplicatas de fatura com recebimentos!");
            var modelo = atuais.FirstOrDefault();
            if (modelo == null)
                throw new Exception("Fatura sem duplicatas!");
            var atuaisPorId = atuais.ToDictionary(c => c.Id);
            Duplicatas.Clear();
            foreach (var proposta in alteracao.DuplicatasPropostas)
            {
                var duplicata = proposta.Id > 0 && atuaisPorId.ContainsKey(proposta.Id) ? atuaisPorId[proposta.Id] : new ContaAReceberBO
                {
                    IdEmpresa = IdEmpresa,
                    IdCliente = IdCliente,
                    IdAnoAgricola = IdAnoAgricola,
                    IdUnidadeDeNegocio = modelo.IdUnidadeDeNegocio,
                    IdMoeda = modelo.IdMoeda,
                    Origem = ContaAReceberBO.OrigemFatura,
                    IdOrigem = Id,
                    Tipo = modelo.Tipo,
                    Situacao = modelo.Situacao,
                    NumeroDocumento = modelo.NumeroDocumento,
                    DataEmissao = modelo.DataEmissao,
                    Repositorio = repositorio
                };
                duplicata.NumeroParcela = proposta.NumeroParcela;
                duplicata.DataVencimento = proposta.DataVencimento;
                duplicata.DataFluxoDeCaixa = proposta.DataVencimento;
                duplicata.ValorPrincipal = proposta.Valor;
                duplicata.ValorDasRetencoes = proposta.ValorDasRetencoes;
                Duplicatas.Add(duplicata);
            }
            DuplicatasExcluidas.Clear();
            DuplicatasExcluidas.AddRange(atuais.Where(c => !Duplicatas.Contains(c)));
        }

        public class Item : BasicBO
        {
            public int IdFatura { get; set; }

            public string TipoDeOrigem { get; set; }

            public int IdOrigem { get; set; }

            public int? IdContrato { get; set; }

            public decimal Quantidade { get; set; }
        }
    }
}
