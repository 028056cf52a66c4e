/*
 * Represents a grain storage contract: a header (date, agricultural year, harvest, company,
 * client, storage location, business unit, active flag) plus a list of contracted products, each
 * with its own cost parameters. Header setters raise PropertyChanged only on real changes, and
 * every product added through AdicionaProduto subscribes to that event, so a later change of the
 * contract's Id or Repositorio flows into its products. Atualiza loads the whole contract,
 * products included, from a DTO. ListaPendenciasParaCalculo returns missing calculation parameters
 * for one stock item as prefixed text. Valida gathers every header, location and product error and
 * throws them together as one exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Domain.Comercializacoes;
using Domain.Estoques;
using Infra.Informacoes;

namespace Domain.Graos
{
    /// <summary>
    /// Domain object for a storage contract; its PropertyChanged event is also what keeps nested
    /// ProdutoBO instances in sync with the contract's Id and repository.
    /// </summary>
    public class ContratoDeArmazenagemBO : BasicBO
    {
        private DateTime data;
        private int? idAnoAgricola;
        private string safra;
        private int idEmpresa;
        private int? idCliente;
        private int idLocalDeArmazenagem;
        private int? idUnidadeDeNegocio;
        private bool ativo;

        public DateTime Data
        {
            get { return data; }
            set
            {
                // Each setter returns early when the value is unchanged, so listeners, products
                // included, are notified only of real changes.
                if (DateTime.Equals(data, value)) return;
                data = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Data)));
            }
        }

        public int? IdAnoAgricola
        {
            get { return idAnoAgricola; }
            set
            {
                if (Nullable.Equals(idAnoAgricola, value)) return;
                idAnoAgricola = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdAnoAgricola)));
            }
        }

        public string Safra
        {
            get { return safra; }
            set
            {
                // Ordinal comparison; two nulls count as equal, so assigning null over null raises
                // no event.
                if (string.Equals(safra, value, StringComparison.Ordinal)) return;
                safra = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Safra)));
            }
        }

        public int IdEmpresa
        {
            get { return idEmpresa; }
            set
            {
                if (idEmpresa == value) return;
                idEmpresa = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdEmpresa)));
            }
        }

        public int? IdCliente
        {
            get { return idCliente; }
            set
            {
                if (Nullable.Equals(idCliente, value)) return;
                idCliente = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdCliente)));
            }
        }

        public int IdLocalDeArmazenagem
        {
            get { return idLocalDeArmazenagem; }
            set
            {
                if (idLocalDeArmazenagem == value) return;
                idLocalDeArmazenagem = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdLocalDeArmazenagem)));
            }
        }

        public int? IdUnidadeDeNegocio
        {
            get { return idUnidadeDeNegocio; }
            set
            {
                if (Nullable.Equals(idUnidadeDeNegocio, value)) return;
                idUnidadeDeNegocio = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdUnidadeDeNegocio)));
            }
        }

        public bool Ativo
        {
            get { return ativo; }
            set
            {
                if (ativo == value) return;
                ativo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Ativo)));
            }
        }

        /// <summary>
        /// The list itself is mutable, but adding or clearing it directly skips the event
        /// subscription that AdicionaProduto and RemoveProdutos manage.
        /// </summary>
        public List<ProdutoBO> Produtos { get; } = new List<ProdutoBO>();

        public void AdicionaProduto(ProdutoBO produto)
        {
            // Copies the current Id; if the contract has no final Id yet, the subscription below
            // updates IdContrato when Id changes later.
            produto.IdContrato = Id;
            // A product that already has a repository keeps it; otherwise it inherits the
            // contract's repository field.
            produto.Repositorio = produto.Repositorio ?? repositorio;
            // No duplicate guard: adding the same instance twice lists it twice and subscribes its
            // handler twice.
            this.PropertyChanged += produto.ContratoChanged;
            this.Produtos.Add(produto);
        }

        public void AdicionaProdutos(IEnumerable<ProdutoBO> produtos)
        {
            foreach (ProdutoBO produto in produtos)
            {
                this.AdicionaProduto(produto);
            }
        }

        public void RemoveProdutos()
        {
            // Handlers are detached before the list is cleared so discarded products stop
            // receiving contract notifications and are not held by the event.
            foreach (ProdutoBO produto in Produtos)
            {
                this.PropertyChanged -= produto.ContratoChanged;
            }
            this.Produtos.Clear();
        }

        /// <summary>
        /// Overwrites the header from the DTO, then rebuilds products from scratch; existing
        /// ProdutoBO instances are dropped, not updated. Data loses its time part, and a blank or
        /// whitespace Safra becomes null, which is the value Valida treats as no harvest.
        /// </summary>
        public void Atualiza(DataTransfer.DTO.ContratoDeArmazenagemDTO contratoDTO)
        {
            this.Ativo = contratoDTO.Ativo;
            this.Data = contratoDTO.Data.Date;
            this.IdAnoAgricola = contratoDTO.IdAnoAgricola;
            this.IdCliente = contratoDTO.IdCliente;
            this.IdEmpresa = contratoDTO.IdEmpresa;
            this.IdLocalDeArmazenagem = contratoDTO.IdLocalDeArmazenagem;
            this.IdUnidadeDeNegocio = contratoDTO.IdUnidadeDeNegocio;
            this.Safra = string.IsNullOrWhiteSpace(contratoDTO.Safra) ? null : contratoDTO.Safra;
            this.TimeStamp = contratoDTO.TimeStamp;

            this.RemoveProdutos();
            // New products keep the DTO's Id but get IdContrato and, when missing, the repository
            // from AdicionaProduto, not from the DTO.
            foreach (var produto in contratoDTO.Produtos)
            {
                var produtoBO = new ProdutoBO
                {
                    Id = produto.Id,
                    IdItemDeEstoque = produto.IdItemDeEstoque,
                    IdTabelaDeCustosDeRecepcao = produto.IdTabelaDeCustosDeRecepcao,
                    QuantidadeContratada = produto.QuantidadeContratada,
                    FormaDeCobrancaDosCustosDeRecepcao = produto.FormaDeCobrancaDosCustosDeRecepcao,
                    FormaDeCobrancaDosCustosDeArmazenagem = produto.FormaDeCobrancaDosCustosDeArmazenagem,
                    TaxaDeArmazenagem = produto.TaxaDeArmazenagem,
                    PercentagemDeQuebraTecnica = produto.PercentagemDeQuebraTecnica
                };
                this.AdicionaProduto(produtoBO);
            }
        }

        public ProdutoBO ConsultaProduto(int idItemDeEstoque)
        {
            // Returns the first match only; duplicated items are possible here and are reported by
            // Valida.
            return this.Produtos.FirstOrDefault(p => p.IdItemDeEstoque == idItemDeEstoque);
        }

        /// <summary>
        /// Returns an empty list when the item is present with all parameters set. Each message is
        /// prefixed with the contract Id and location name, e.g. contract 7, location 3 with no
        /// repository, missing rate: "Contrato 7 (local 3): taxa de armazenagem não informada".
        /// </summary>
        public List<string> ListaPendenciasParaCalculo(int idItemDeEstoque)
        {
            List<string> pendencias = new List<string>();

            var produto = this.ConsultaProduto(idItemDeEstoque);

            if (produto == null)
            {
                // A missing item yields just this one message; the parameter checks below need a
                // product.
                pendencias.Add("produto não consta do contrato");
            }

            else
            {
                if (!produto.IdTabelaDeCustosDeRecepcao.HasValue)
                {
                    pendencias.Add("tabela de custos de recepção não informada");
                }

                // Membership in the constant list rejects both null and any unrecognised string.
                if (!Constants.Constants.FormasDeCobrancaDeCustosDeRecepcao.Formas.Contains(produto.FormaDeCobrancaDosCustosDeRecepcao))
                {
                    pendencias.Add("forma de cobrança dos custos de recepção não informada");
                }

                if (!Constants.Constants.FormasDeCobrancaDeCustosDeArmazenagem.Formas.Contains(produto.FormaDeCobrancaDosCustosDeArmazenagem))
                {
                    pendencias.Add("forma de cobrança dos custos de armazenagem não informada");
                }

                if (!produto.TaxaDeArmazenagem.HasValue)
                {
                    pendencias.Add("taxa de armazenagem não informada");
                }

                if (!produto.PercentagemDeQuebraTecnica.HasValue)
                {
                    pendencias.Add("percentagem de quebra técnica não informada");
                }
            }

            return pendencias.Select(p => string.Format("Contrato {0} ({1}): {2}", this.Id, this.NomeDoLocalDoContrato, p)).ToList();
        }

        /// <summary>
        /// Uses the location's name when a repository is set and the location exists, otherwise the
        /// text "local N" with the location Id.
        /// </summary>
        private string NomeDoLocalDoContrato =>
            this.repositorio?.LocaisDeArmazenagem.ConsultaLocal(this.IdLocalDeArmazenagem)?.Nome ??
            string.Format("local {0}", this.IdLocalDeArmazenagem);

        /// <summary>
        /// Gathers all errors in one builder through local functions and throws a single Exception
        /// listing them, one per line. It dereferences repositorio for the company, client, unit,
        /// location and item lookups, so it expects a repository to be set.
        /// </summary>
        public void Valida()
        {
            System.Text.StringBuilder erros = new System.Text.StringBuilder();

            void validaCabecalho()
            {
                // DateTime.MinValue is the default of an unassigned DateTime, so it stands for no
                // date.
                if (Data == DateTime.MinValue)
                {
                    erros.AppendLine("Data do contrato não informada!");
                }

                // The agricultural year is optional, but when given it must exist in the
                // repository.
                if (IdAnoAgricola.HasValue)
                {
                    if (this.repositorio.AnosAgricolas.ConsultaAno(this.IdAnoAgricola.Value) == null)
                    {
                        erros.AppendLine("Ano agrícola não encontrado!");
                    }
                }

                // A harvest may only be given together with an agricultural year.
                if (this.Safra != null)
                {
                    if (!this.IdAnoAgricola.HasValue)
                    {
                        erros.AppendLine("Safra informada sem ano agrícola!");
                    }
                }

                if (this.repositorio.Empresas.ConsultaEmpresa(this.IdEmpresa) == null)
                {
                    erros.AppendLine("Empresa prestadora do serviço não encontrada!");
                }

                // The client is required: a null Id and an Id not found give different messages.
                if (!IdCliente.HasValue)
                {
                    erros.AppendLine("Cliente não informado!");
                }
                else if (this.repositorio.ClientesFornecedores.Consulta(IdCliente.Value) == null)
                {
                    erros.AppendLine("Cliente não encontrado!");
                }

                if (!IdUnidadeDeNegocio.HasValue)
                {
                    erros.AppendLine("Unidade de negócio não informada!");
                }
                else if (this.repositorio.UnidadesDeNegocio.ConsultaUnidade(this.IdUnidadeDeNegocio.Value) == null)
                {
                    erros.AppendLine("Unidade de negócio não encontrada!");
                }
            }

            void validaLocalDeArmazenagem()
            {
                // When the location is not found the method returns, because the remaining checks
                // need its company and name.
                LocalDeArmazenagemBO local = this.repositorio.LocaisDeArmazenagem.ConsultaLocal(this.IdLocalDeArmazenagem);
                if (local == null)
                {
                    erros.AppendLine("Local de armazenagem não encontrado!");
                    return;
                }
                if (local.IdEmpresa != this.IdEmpresa)
                {
                    erros.AppendLine("O local de armazenagem " + local.Nome + " não pertence à empresa prestadora do serviço!");
                }
                // Passes this contract's Id together with the location; any Id returned is
                // reported as a contract the location is already tied to.
                int? idDoContratoDoLocal = this.repositorio.ContratosDeArmazenagem.ConsultaIdDoContratoDoLocal(this.IdLocalDeArmazenagem, this.Id);
                if (idDoContratoDoLocal.HasValue)
                {
                    erros.AppendLine(string.Format("O local de armazenagem {0} já está vinculado ao contrato {1}!", local.Nome, idDoContratoDoLocal));
                }
            }

            void validaProdutos()
            {
                // An empty product list gives one error and skips the per-product checks.
                if (!this.Produtos.Any())
                {
                    erros.AppendLine("Nenhum produto informado!");
                    return;
                }

                // Groups by stock item and reports each repeated item once; e.g. items 5, 5, 5, 8
                // give one message for item 5.
                foreach (int idItem in this.Produtos.GroupBy(p => p.IdItemDeEstoque)
                                                      .Where(grupo => grupo.Count() > 1)
                                                      .Select(grupo => grupo.Key)
                                                      .ToList())
                {
                    erros.AppendLine("Produto " + nomeDoItem(idItem) + " informado mais de uma vez!");
                }

                foreach (ProdutoBO produto in this.Produtos)
                {
                    // A null name doubles as the not-found signal from nomeDoItem.
                    string nome = nomeDoItem(produto.IdItemDeEstoque);

                    if (nome == null)
                    {
                        erros.AppendLine(string.Format("Item de estoque {0} não encontrado!", produto.IdItemDeEstoque));
                        // The other checks for this product are skipped since their messages need
                        // the item name.
                        continue;
                    }

                    // Zero is accepted; only negative quantities are rejected.
                    if (produto.QuantidadeContratada < 0m)
                    {
                        erros.AppendLine("Quantidade contratada de " + nome + " inválida!");
                    }

                    // Checks the same parameters as ListaPendenciasParaCalculo, adding range
                    // checks on the values.
                    validaParametrosDeCalculo(produto, nome);

                    if (produto.IdTabelaDeCustosDeRecepcao == null)
                    {
                        erros.AppendLine("Tabela de custos de recepção de " + nome + " não informada!");
                    }
                    else
                    {
                        // The table must exist and belong to the same stock item as the product.
                        TabelaDeCustosDeRecepcaoBO tabela = this.repositorio.TabelasDeCustosDeRecepcao.Consulta(produto.IdTabelaDeCustosDeRecepcao.Value);
                        if (tabela == null)
                        {
                            erros.AppendLine("Tabela de custos de recepção de " + nome + " não encontrada!");
                        }
                        else if (tabela.IdItemDeEstoque != produto.IdItemDeEstoque)
                        {
                            erros.AppendLine("A tabela de custos de recepção " + tabela.Nome + " não é do produto " + nome + "!");
                        }
                    }
                }
            }

            // The rate must be set and at least 0; the percentage must be set and within 0 to 100
            // inclusive, so 100 passes and 100.5 fails.
            void validaParametrosDeCalculo(ProdutoBO produto, string nome)
            {
                const int MaximaPercentagemDeQuebraTecnica = 100;
                if (!Constants.Constants.FormasDeCobrancaDeCustosDeRecepcao.Formas.Contains(produto.FormaDeCobrancaDosCustosDeRecepcao))
                {
                    erros.AppendLine("Forma de cobrança dos custos de recepção de " + nome + " não informada!");
                }
                if (!Constants.Constants.FormasDeCobrancaDeCustosDeArmazenagem.Formas.Contains(produto.FormaDeCobrancaDosCustosDeArmazenagem))
                {
                    erros.AppendLine("Forma de cobrança dos custos de armazenagem de " + nome + " não informada!");
                }
                if (produto.TaxaDeArmazenagem == null)
                {
                    erros.AppendLine("Taxa de armazenagem de " + nome + " não informada!");
                }else if (produto.TaxaDeArmazenagem < 0m)
                {
                    erros.AppendLine("Taxa de armazenagem de " + nome + " inválida!");
                }
                if (produto.PercentagemDeQuebraTecnica == null)
                {
                    erros.AppendLine("Percentagem de quebra técnica de " + nome + " não informada!");
                }else if (produto.PercentagemDeQuebraTecnica < 0m || produto.PercentagemDeQuebraTecnica > MaximaPercentagemDeQuebraTecnica)
                {
                    erros.AppendLine("Percentagem de quebra técnica de " + nome + " inválida!");
                }
            }

            // Returns null when the item is not in the repository.
            string nomeDoItem(int idItem) => this.repositorio.ItensDeEstoque.Consulta(idItem)?.Nome;

            // Call order sets the order of messages: header, then location, then products.
            validaCabecalho();
            validaLocalDeArmazenagem();
            validaProdutos();

            // Nothing is thrown when no errors were collected.
            if (erros.Length > 0) throw new Exception(erros.ToString());
        }

        /// <summary>
        /// A product line of the contract. Its setters raise PropertyChanged on real changes only,
        /// and ContratoChanged keeps IdContrato and the repository in step with the owning
        /// contract.
        /// </summary>
        public class ProdutoBO : BasicBO
        {
            private int idContrato;
            private int idItemDeEstoque;
            private int? idTabelaDeCustosDeRecepcao;
            private decimal quantidadeContratada;
            private string formaDeCobrancaDosCustosDeRecepcao;
            private string formaDeCobrancaDosCustosDeArmazenagem;
            private decimal? taxaDeArmazenagem;
            private decimal? percentagemDeQuebraTecnica;

            public int IdContrato
            {
                get { return idContrato; }
                set
                {
                    if (idContrato == value) return;
                    idContrato = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdContrato)));
                }
            }

            public int IdItemDeEstoque
            {
                get { return idItemDeEstoque; }
                set
                {
                    if (idItemDeEstoque == value) return;
                    idItemDeEstoque = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdItemDeEstoque)));
                }
            }

            public int? IdTabelaDeCustosDeRecepcao
            {
                get { return idTabelaDeCustosDeRecepcao; }
                set
                {
                    if (Nullable.Equals(idTabelaDeCustosDeRecepcao, value)) return;
                    idTabelaDeCustosDeRecepcao = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IdTabelaDeCustosDeRecepcao)));
                }
            }

            public decimal QuantidadeContratada
            {
                get { return quantidadeContratada; }
                set
                {
                    if (decimal.Equals(quantidadeContratada, value)) return;
                    quantidadeContratada = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(QuantidadeContratada)));
                }
            }

            public string FormaDeCobrancaDosCustosDeRecepcao
            {
                get { return formaDeCobrancaDosCustosDeRecepcao; }
                set
                {
                    if (string.Equals(formaDeCobrancaDosCustosDeRecepcao, value, StringComparison.Ordinal)) return;
                    formaDeCobrancaDosCustosDeRecepcao = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(FormaDeCobrancaDosCustosDeRecepcao)));
                }
            }

            public string FormaDeCobrancaDosCustosDeArmazenagem
            {
                get { return formaDeCobrancaDosCustosDeArmazenagem; }
                set
                {
                    if (string.Equals(formaDeCobrancaDosCustosDeArmazenagem, value, StringComparison.Ordinal)) return;
                    formaDeCobrancaDosCustosDeArmazenagem = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(FormaDeCobrancaDosCustosDeArmazenagem)));
                }
            }

            public decimal? TaxaDeArmazenagem
            {
                get { return taxaDeArmazenagem; }
                set
                {
                    if (Nullable.Equals(taxaDeArmazenagem, value)) return;
                    taxaDeArmazenagem = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(TaxaDeArmazenagem)));
                }
            }

            public decimal? PercentagemDeQuebraTecnica
            {
                get { return percentagemDeQuebraTecnica; }
                set
                {
                    if (Nullable.Equals(percentagemDeQuebraTecnica, value)) return;
                    percentagemDeQuebraTecnica = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(PercentagemDeQuebraTecnica)));
                }
            }

            /// <summary>
            /// Handler subscribed by AdicionaProduto; it reacts only to the contract's Id and
            /// Repositorio changes and ignores every other property. A Repositorio change
            /// overwrites the product's repository even if it was set before.
            /// </summary>
            public void ContratoChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Id":
                        IdContrato = (sender as ContratoDeArmazenagemBO).Id;
                        break;
                    case "Repositorio":
                        repositorio = (sender as ContratoDeArmazenagemBO).Repositorio;
                        break;
                }
            }
        }
    }
}
