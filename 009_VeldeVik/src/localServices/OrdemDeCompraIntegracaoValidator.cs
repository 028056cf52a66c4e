/*
 * Validates a purchase order received through an integration before it is saved, checking it
 * against repository lookups and system parameters and collecting readable messages instead of
 * stopping at the first problem. ValidaOrdem stores the DTO in a field and then runs the
 * general-data, item and installment checks in that order, each appending to one shared error list
 * that is returned at the end. The session user, the minimum due-days parameter and one profile
 * permission are loaded lazily and cached for the life of the instance. The only exception raised
 * here is for an order without installments.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using Constants;
using DataTransfer.DTO;
using Domain;
using Domain.Administracao;
using Domain.Compras;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Financeiro;
using Domain.Imobilizado;
using Domain.interfaces;
using Domain.Vendas;
using Infra;
using Infra.Service;
using Infra.TypeExtension;

namespace VeldeVik.localServices {
	/// <summary>
	/// Valida ordens de compra importadas por integrações.
	/// <para>Divergências que não possam ser resolvidas pelo usuário devem gerar uma exceção.</para>
	/// </summary>
	public class OrdemDeCompraIntegracaoValidator {
		/// <summary>
		/// Source of every lookup made by the validation steps. It is kept for the lifetime of the
		/// validator.
		/// </summary>
		private readonly IRepositorio repositorio;
		/// <summary>
		/// Assigned by ValidaOrdem, and the private checks read it instead of taking a parameter,
		/// so they only work after that assignment.
		/// </summary>
		private OrdemDeCompraIntegracaoRequestDTO ordemDTO;

		/// <summary>
		/// These three nullable fields are lazy caches: null means the value has not been loaded
		/// yet.
		/// </summary>
		private UsuarioBO usuario;
		private int? limiteMinDiasVencContasAPagar;
		private bool? isPermitirVencimentoInferiorAoLimite;

		/// <summary>
		/// Loads the session user on first access and reuses it afterwards. Both permission checks
		/// read it through this property.
		/// </summary>
		private UsuarioBO Usuario {
			get {
				if (usuario == null) {
					usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();
				}
				return usuario;
			}
		}

		/// <summary>
		/// Reads the system parameter once; after the first read the nullable field is no longer
		/// null, so a value of zero is cached as well.
		/// </summary>
		private int LimiteMinDiasVencContasAPagar {
			get {
				if (limiteMinDiasVencContasAPagar != null)
					return (int)limiteMinDiasVencContasAPagar;

				limiteMinDiasVencContasAPagar = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("LIMITE_MIN_DIAS_VENC_CONTAS_A_PAGAR");
				return (int)limiteMinDiasVencContasAPagar;
			}
		}

		/// <summary>
		/// True when the session user's profile has the given functionality permission, that is,
		/// when the lookup returns a record. The answer is cached, so validating many installments
		/// costs a single query.
		/// </summary>
		private bool IsPermitirVencimentoInferiorAoLimite {
			get {
				if (isPermitirVencimentoInferiorAoLimite != null)
					return (bool)isPermitirVencimentoInferiorAoLimite;

				PermissaoPorFuncionalidadeBO permissao = repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(Usuario.IdPerfil, 1305);
				isPermitirVencimentoInferiorAoLimite = permissao != null;
				return (bool)isPermitirVencimentoInferiorAoLimite;
			}
		}

		/// <summary>
		/// Shared accumulator filled by every check and returned as the same instance. It is never
		/// cleared, so messages stay in it across calls on the same validator.
		/// </summary>
		private readonly List<string> erros = new List<string>();

		/// <summary>
		/// Construtor
		/// </summary>
		/// <param name="repositorio">Repositório dao qual será consumido</param>
		public OrdemDeCompraIntegracaoValidator(IRepositorio repositorio) {
			this.repositorio = repositorio;
		}

		/// <summary>
		/// Valida a ordem de compra importada antes de gravar no banco de dados.
		/// <para>Divergências que não podem ser resolvidas pelo usuário fazem uma exceção ser levantada.</para>
		/// </summary>
		/// <param name="ordemDTO">DTO contendo a ordem de compra importada</param>
		/// <returns>Lista contendo as divergências ou uma lista vazia se não houver nenhuma</returns>
		public List<string> ValidaOrdem(OrdemDeCompraIntegracaoRequestDTO ordemDTO) {
			// Must be assigned before the checks run, because they all read the field.
			this.ordemDTO = ordemDTO;
			validaDadosGerais();
			validaItens();
			// Runs last. If it throws for missing installments, the exception propagates and the
			// messages already gathered are not returned.
			validaParcelas();
			return erros;
		}

		private void validaDadosGerais() {
			DateTime? data = ordemDTO.Data.ToDateTime();
			// A null conversion result is reported as an invalid date. The lower bound is
			// SqlDateTime.MinValue, the earliest value SQL Server's datetime type accepts.
			if (data == null) {
				erros.Add("Data inválida!");
			} else if (data < SqlDateTime.MinValue.Value) {
				erros.Add(string.Format("Data não pode ser anterior a {0:dd/MM/yyyy}!", SqlDateTime.MinValue.Value));
			} else if (data > DateTime.Today) {
				erros.Add("Data não pode ser posterior a hoje!");
			}
			// Whitespace-only input counts as not informed. Any other value must be one of the
			// configured order types.
			if (string.IsNullOrWhiteSpace(ordemDTO.TipoDeOrdem)) {
				erros.Add("Tipo de ordem não informado!");
			} else if (!Constants.Constants.TiposDeOrdensDeCompras.Tipos.Contains(ordemDTO.TipoDeOrdem)) {
				erros.Add("Tipo de ordem inválido!");
			}
			if (!string.IsNullOrWhiteSpace(ordemDTO.Titulo) && ordemDTO.Titulo.Length > 80) {
				erros.Add("Título da ordem excede o limite de 80 caracteres!");
			}
			// Optional references are validated only when present, and only for existence.
			if (ordemDTO.IdAnoAgricola != null && repositorio.AnosAgricolas.ConsultaAno((int)ordemDTO.IdAnoAgricola) == null) {
				erros.Add("Ano agrícola não encontrado!");
			}
			// Zero is treated as "not informed" for this non-nullable id. The else-if chain
			// reports only the first failure: not found, then inactive, then not among the
			// permitted companies.
			if (ordemDTO.IdEmpresa == 0) {
				erros.Add("Empresa não informada!");
			} else {
				EmpresaBO empresa = repositorio.Empresas.ConsultaEmpresa(ordemDTO.IdEmpresa);
				if (empresa == null) {
					erros.Add("Empresa não encontrada!");
				} else if (!empresa.Ativa) {
					erros.Add("Empresa inativa!");
				} else if (!repositorio.Empresas.ListaIdsDasEmpresasPermitidas().Contains(ordemDTO.IdEmpresa)) {
					erros.Add("Empresa não permitida!");
				}
			}
			if (ordemDTO.IdInscricaoEstadual != null) {
				InscricaoEstadualBO inscricaoEstadual = repositorio.InscricoesEstaduais.Consulta((int)ordemDTO.IdInscricaoEstadual);
				if (inscricaoEstadual == null) {
					erros.Add("Inscrição estadual não encontrada!");
				} else if (!inscricaoEstadual.Ativa) {
					erros.Add("Inscrição estadual inativa!");
				} else if (inscricaoEstadual.IdEmpresa != ordemDTO.IdEmpresa) {
					erros.Add("Inscrição estadual não pertence à empresa informada!");
				}
			}
			if (ordemDTO.Cambio != null) {
				// Currency id 0 means not informed. Id 1 is rejected with the message about the
				// current currency. Any other id must exist.
				switch (ordemDTO.Cambio.IdMoeda) {
					case 0:
						erros.Add("Moeda não informada!");
						break;
					case 1:
						erros.Add("Para informação de câmbio não utilize a moeda corrente!");
						break;
					default:
						if (repositorio.Moedas.ConsultaMoeda(ordemDTO.Cambio.IdMoeda) == null) {
							erros.Add("Moeda não encontrada!");
						}
						break;
				}
				// The reference date, the currency and the rate are checked independently, so one
				// exchange block can add up to three messages.
				DateTime? dataDeReferencia = ordemDTO.Cambio.DataDeReferencia.ToDateTime();
				if (dataDeReferencia == null) {
					erros.Add("Data de referência do câmbio não informada!");
				} else if (dataDeReferencia > DateTime.Today) {
					erros.Add("Data de referência do câmbio não pode ser futura!");
				} else if (dataDeReferencia < SqlDateTime.MinValue.Value) {
					erros.Add(string.Format("Data de referência do câmbio não pode ser anterior a {0:dd/MM/yyyy}!", SqlDateTime.MinValue.Value));
				}
				// A zero or negative rate is rejected.
				if (ordemDTO.Cambio.TaxaDeCambio <= 0) {
					erros.Add("Taxa de câmbio não informada ou inválida!");
				}
			}
			if (ordemDTO.IdFornecedor == 0) {
				erros.Add("Fornecedor não informado!");
			} else {
				ClienteFornecedorBO fornecedor = repositorio.ClientesFornecedores.Consulta(ordemDTO.IdFornecedor);
				if (fornecedor == null) {
					erros.Add("Fornecedor não encontrado!");
				} else if (!fornecedor.Ativo) {
					erros.Add("Fornecedor inativo!");
				} else if (!fornecedor.IsFornecedor) {
					erros.Add("Cadastro não identificado como fornecedor!");
				}
			}
			if (ordemDTO.IdMapa != null && repositorio.MapasDeCotacoes.ConsultaMapa((int)ordemDTO.IdMapa) == null) {
				erros.Add("Mapa de cotações não encontrado!");
			}
			if (ordemDTO.IdCultura != null && repositorio.Culturas.Consulta((int)ordemDTO.IdCultura) == null) {
				erros.Add("Cultura não encontrada!");
			}
			// When this parameter is on, the investment center is mandatory. The existence check
			// below runs separately, so a missing center yields only the "não informado" message.
			if (repositorio.ParametrosDeSistema.ValorDeParametroAsBool("CLASSIFICAR_TITULOS_POR_UNIDADE_DE_NEGOCIO") && ordemDTO.IdCentroDeInvestimento == null) {
				erros.Add("Centro de investimento não informado!");
			}
			if (ordemDTO.IdCentroDeInvestimento != null) {
				UnidadeDeNegocioBO unidadeDeNegocio = repositorio.UnidadesDeNegocio.ConsultaUnidade((int)ordemDTO.IdCentroDeInvestimento);
				if (unidadeDeNegocio == null) {
					erros.Add("Centro de investimento não encontrado!");
				} else if (!unidadeDeNegocio.Ativa) {
					erros.Add("Centro de investimento inativo!");
				} else if (unidadeDeNegocio.IdUnidadeMae != null) {
					erros.Add("Centro de investimento não pode ser uma unidade filha!");
				}
			}
			if (string.IsNullOrEmpty(ordemDTO.CondicaoDePagamento) || ordemDTO.CondicaoDePagamento.Trim().Length == 0) {
				erros.Add("Condições de pagamento não informadas!");
			}
			if (string.IsNullOrWhiteSpace(ordemDTO.FormaDePagamento)) {
				erros.Add("Forma de pagamento não informada!");
			} else if (!Constants.Constants.FormasDeCobranca.Opcoes.Contains(ordemDTO.FormaDePagamento)) {
				erros.Add("Forma de pagamento inválida!");
			}
			// The parameter is read on every call. When the field is present, its length is
			// checked whether or not it is mandatory.
			if (repositorio.ParametrosDeSistema.ValorDeParametroAsBool("ORDEM_DE_COMPRA_PRAZO_DE_ENTREGA_OBRIGATORIO") && (string.IsNullOrWhiteSpace(ordemDTO.PrazoDeEntrega))) {
				erros.Add("Prazo de entrega não informado!");
			} else if (!string.IsNullOrWhiteSpace(ordemDTO.PrazoDeEntrega) && ordemDTO.PrazoDeEntrega.Length > 150) {
				erros.Add("Prazo de entrega excede o limite de 150 caracteres!");
			}
			if (!string.IsNullOrWhiteSpace(ordemDTO.NumeroDoPedido) && ordemDTO.NumeroDoPedido.Length > 50) {
				erros.Add("Número do pedido excede o limite de 50 caracteres!");
			}
			if (ordemDTO != null) {
				// Recomputes totals from the items: gross is the sum of price times quantity, and
				// net is gross minus item discounts minus item discount shares. For example, items
				// 10×2 and 5×4 give gross 40; with discounts 3 and shares 2, net is 35.
				// Comparisons are exact, with no rounding tolerance.
				decimal? valorBruto = ordemDTO.Itens.Sum(i => i.PrecoUnitario * i.Quantidade);
				decimal? valorLiquido = valorBruto - ordemDTO.Itens.Sum(i => i.ValorDoDesconto) - ordemDTO.Itens.Sum(i => i.ValorRateioDesconto);
				if (ordemDTO.ValorBruto != valorBruto) {
					erros.Add("Valor bruto da ordem de compra não confere com a soma dos itens!");
				}
				if (ordemDTO.ValorLiquido != valorLiquido) {
					erros.Add("Valor líquido da ordem de compra não confere com a soma dos itens!");
				}
				// The order-level discount must equal the sum of the items' discount shares, not
				// the sum of their own discounts.
				if (ordemDTO.ValorDoDesconto != ordemDTO.Itens.Sum(i => i.ValorRateioDesconto)) {
					erros.Add("Valor do rateio do desconto da ordem de compra não confere com a soma dos itens!");
				}
			}
			// Generating payable forecasts requires a pre-approved order and a specific permission
			// for the session user's profile.
			if (ordemDTO.IsGerarPrevisoesDeContasAPagar) {
				if (!ordemDTO.IsPreAprovada) {
					erros.Add("Ordem de compra com geração de previsões de contas a pagar deve estar pré-aprovada!");
				} else if (repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(Usuario.IdPerfil, 1206) == null) {
					erros.Add("Usuário não possui permissão para incluir previsões de contas a pagar!");
				}
			}
			// All three addresses follow the same rules, and the label is inserted into each
			// message.
			validaEndereco(ordemDTO.EnderecoDeEntrega, "entrega");
			validaEndereco(ordemDTO.EnderecoDeCobranca, "cobrança");
			validaEndereco(ordemDTO.EnderecoDeFaturamento, "faturamento");
		}

		/// <summary>
		/// A null address is skipped. Each field is checked only when it has text: length limits
		/// for the text fields, exactly two characters for the state, and ValidadorDeCep for the
		/// postal code.
		/// </summary>
		private void validaEndereco(OrdemDeCompraIntegracaoRequestDTO.EnderecoDTO endereco, string tipoEndereco) {
			if (endereco == null) {
				return;
			}
			if (!string.IsNullOrWhiteSpace(endereco.Logradouro) && endereco.Logradouro.Length > 60) {
				erros.Add("Logradouro do endereço de " + tipoEndereco + " excede o limite de 60 caracteres!");
			}
			if (!string.IsNullOrWhiteSpace(endereco.Numero) && endereco.Numero.Length > 10) {
				erros.Add("Número do endereço de " + tipoEndereco + " excede o limite de 10 caracteres!");
			}
			if (!string.IsNullOrWhiteSpace(endereco.Complemento) && endereco.Complemento.Length > 40) {
				erros.Add("Complemento do endereço de " + tipoEndereco + " excede o limite de 40 caracteres!");
			}
			if (!string.IsNullOrWhiteSpace(endereco.Bairro) && endereco.Bairro.Length > 40) {
				erros.Add("Bairro do endereço de " + tipoEndereco + " excede o limite de 40 caracteres!");
			}
			if (!string.IsNullOrWhiteSpace(endereco.Cidade) && endereco.Cidade.Length > 40) {
				erros.Add("Cidade do endereço de " + tipoEndereco + " excede o limite de 40 caracteres!");
			}
			if (!string.IsNullOrWhiteSpace(endereco.Estado) && endereco.Estado.Length != 2) {
				erros.Add("Estado do endereço de " + tipoEndereco + " deve ter 2 caracteres!");
			}
			if (!string.IsNullOrWhiteSpace(endereco.Cep) && !ValidadorDeCep.Valida(endereco.Cep)) {
				erros.Add("CEP do endereço de " + tipoEndereco + " não é válido!");
			}
		}

		private void validaItens() {
			if (ordemDTO.Itens == null || !ordemDTO.Itens.Any()) {
				erros.Add("Nenhum produto/serviço informado!");
			}
			// Gathers the distinct requisition-item ids from all item origins, treating null
			// origins as empty. This allows one repository query for the whole order instead of
			// one query per origin.
			List<int> idsItensDeRequisicoes = ordemDTO.Itens.SelectMany(item => item.Origens ?? new List<OrdemDeCompraIntegracaoRequestDTO.OrigemDTO>(), (item, origem) => origem.IdItemDeRequisicao).Distinct().ToList();
			// The query is skipped when no item has origins.
			List<RequisicaoDeCompraBO> requisicoesDeCompra = idsItensDeRequisicoes.Any() ? repositorio.RequisicoesDeCompras.ListaRequisicoesContendo(idsItensDeRequisicoes) : new List<RequisicaoDeCompraBO>();
			// Relies on each returned requisition having a distinct Id, because ToDictionary
			// requires unique keys.
			Dictionary<int, RequisicaoDeCompraBO> requisicoesDeCompraPorId = requisicoesDeCompra.ToDictionary(r => r.Id);
			// Keeps only the requisition items whose ids were referenced, so other lines of the
			// same requisitions cannot match an origin.
			Dictionary<int, RequisicaoDeCompraBO.Item> itensDeRequisicoesDeCompraPorId = requisicoesDeCompra.SelectMany(r => r.Itens, (r, ri) => new { r, ri }).Where(a => idsItensDeRequisicoes.Contains(a.ri.Id)).Select(a => a.ri).ToDictionary(ri => ri.Id);
			// One-based position of the item, used in the messages.
			int numeroDoItem = 0;
			foreach (OrdemDeCompraIntegracaoRequestDTO.ItemDTO item in ordemDTO.Itens) {
				numeroDoItem++;
				ItemDeEstoqueBO itemDeEstoque = null;
				// An item without a stock code is allowed only when the parameter permits it, and
				// then a product name of up to 100 characters is required.
				if (item.IdItemDeEstoque == null) {
					if (!repositorio.ParametrosDeSistema.ValorDeParametroAsBool("PERMITIR_ORDENS_DE_COMPRA_SEM_CODIGO_ITEM")) {
						erros.Add(string.Format("Código do item de estoque não informado para o item {0}!", numeroDoItem));
					} else if (item.NomeDoProduto == null) {
						erros.Add(string.Format("Nome do produto não informado para o item {0}!", numeroDoItem));
					} else if (item.NomeDoProduto.Length > 100) {
						erros.Add(string.Format("Nome do produto do item {0} excede o limite de 100 caracteres!", numeroDoItem));
					}
				} else {
					// itemDeEstoque stays null when the lookup fails, which later skips the
					// unit-compatibility check.
					itemDeEstoque = repositorio.ItensDeEstoque.Consulta((int)item.IdItemDeEstoque);
					if (itemDeEstoque == null) {
						erros.Add(string.Format("Item de estoque não encontrado para o item {0}!", numeroDoItem));
					} else if (!itemDeEstoque.Ativo) {
						erros.Add(string.Format("Item de estoque inativo para o item {0}!", numeroDoItem));
					}
				}
				// The order-type rules compare against literal type names.
				if (ordemDTO.TipoDeOrdem == "Serviços agrícolas") {
					if (item.IdCultura == null) {
						erros.Add(string.Format("Cultura não informada para o item {0}!", numeroDoItem));
					}
					if (item.IdOperacaoAgricola == null) {
						erros.Add(string.Format("Operação agrícola não informada para o item {0}!", numeroDoItem));
					}
				}
				if (item.IdUnidadeDeMedida == 0) {
					erros.Add(string.Format("Unidade de medida não informada para o item {0}!", numeroDoItem));
				} else {
					UnidadeDeMedidaBO unidadeDeMedida = repositorio.UnidadesDeMedida.ConsultaUnidade(item.IdUnidadeDeMedida);
					if (unidadeDeMedida == null) {
						erros.Add(string.Format("Unidade de medida não encontrada para o item {0}!", numeroDoItem));
					} else {
						// Ensures the unit has a repository before IsCompativel is called on it.
						unidadeDeMedida.Repositorio = unidadeDeMedida.Repositorio ?? repositorio;
						if (!unidadeDeMedida.IsAtiva) {
							erros.Add(string.Format("Unidade de medida inativa para o item {0}!", numeroDoItem));
						} else if (itemDeEstoque != null && !unidadeDeMedida.IsCompativel(itemDeEstoque.IdUnidade)) {
							erros.Add(string.Format("Unidade de medida incompatível para o item {0}!", numeroDoItem));
						}
					}
				}
				if (item.Quantidade <= 0) {
					erros.Add(string.Format("Quantidade não informada para o item {0}!", numeroDoItem));
				}
				if (item.PrecoUnitario <= 0) {
					erros.Add(string.Format("Preço unitário não informado para o item {0}!", numeroDoItem));
				}
				if (item.Destino == null) {
					erros.Add(string.Format("Destino não informado para o item {0}!", numeroDoItem));
				} else if (!Constants.Constants.DestinosDeCompras.Destinos.Contains(item.Destino)) {
					erros.Add(string.Format("Destino inválido para o item {0}!", numeroDoItem));
				} else if (item.Destino == "Estoque" && ordemDTO.TipoDeOrdem != "Compra") {
					erros.Add(string.Format("Destino incompatível com o tipo de ordem para o item {0}!", numeroDoItem));
				}
				// Per-item version of the order totals. For example, 3×12.50 gives 37.50, and with
				// a discount of 2.50 and a share of 1.00 the expected net is 34.00.
				decimal? valorBruto = item.Quantidade * item.PrecoUnitario;
				decimal? valorLiquido = valorBruto - item.ValorDoDesconto - item.ValorRateioDesconto;
				if (item.ValorBruto != valorBruto) {
					erros.Add(string.Format("Valor bruto do item {0} não confere com a quantidade e o preço unitário!", numeroDoItem));
				}
				if (item.ValorLiquido != valorLiquido) {
					erros.Add(string.Format("Valor líquido do item {0} não confere com o valor bruto e os descontos!", numeroDoItem));
				}
				// Fixed-asset maintenance destinations require an existing, active asset item that
				// belongs to a permitted company.
				if (item.Destino == "Manutenção preventiva de ativo fixo" || item.Destino == "Manutenção corretiva de ativo fixo") {
					if (item.IdItemDeImobilizado == null) {
						erros.Add(string.Format("Item de imobilizado não informado para o item {0}!", numeroDoItem));
					} else {
						ItemDeImobilizadoBO itemDeImobilizado = repositorio.ItensDoImobilizado.Consulta((int)item.IdItemDeImobilizado);
						if (itemDeImobilizado == null) {
							erros.Add(string.Format("Item de imobilizado não encontrado para o item {0}!", numeroDoItem));
						} else if (!itemDeImobilizado.Ativo) {
							erros.Add(string.Format("Item de imobilizado inativo para o item {0}!", numeroDoItem));
						} else if (!repositorio.Empresas.ListaIdsDasEmpresasPermitidas().Contains(itemDeImobilizado.IdEmpresa)) {
							erros.Add(string.Format("Item de imobilizado pertence a uma empresa não permitida para o item {0}!", numeroDoItem));
						}
					}
				}
				if (item.Origens != null && item.Origens.Any()) {
					foreach (OrdemDeCompraIntegracaoRequestDTO.OrigemDTO origem in item.Origens) {
						// TryGetValue leaves the value null for ids the repository did not return,
						// and each such origin adds a "não encontrada" message.
						itensDeRequisicoesDeCompraPorId.TryGetValue(origem.IdItemDeRequisicao, out RequisicaoDeCompraBO.Item itemDeRequisicao);
						if (itemDeRequisicao == null) {
							erros.Add(string.Format("Requisição de compra não encontrada para o item {0}!", numeroDoItem));
						} else {
							// Compares the nullable stock ids, so an item without a code matches
							// only a requisition item that also has none.
							if (item.IdItemDeEstoque != itemDeRequisicao.IdItemDeEstoque) {
								erros.Add(string.Format("Produto/serviço não corresponde à requisição de compra para o item {0}!", numeroDoItem));
							}
							// When the parent requisition is not in the dictionary, the status and
							// quantity checks for this origin are skipped.
							requisicoesDeCompraPorId.TryGetValue(itemDeRequisicao.IdRequisicaoDeCompra, out RequisicaoDeCompraBO requisicao);
							if (requisicao != null) {
								if (requisicao.IsCancelada) {
									erros.Add(string.Format("Requisição de compra cancelada para o item {0}", numeroDoItem));
								} else if (!requisicao.IsAprovada) {
									erros.Add(string.Format("Requisição de compra não aprovada para o item {0}", numeroDoItem));
								}
								// Each origin must cover the full ordered quantity on its own;
								// quantities are not summed across origins.
								if (itemDeRequisicao.Quantidade < item.Quantidade) {
									erros.Add(string.Format("Requisição de compra insuficiente para o item {0}", numeroDoItem));
								}

							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the other checks, missing installments raise an exception instead of adding a
		/// message.
		/// </summary>
		private void validaParcelas() {
			if (ordemDTO.Parcelas == null || !ordemDTO.Parcelas.Any()) {
				throw new Exception("Parcelas não informadas!");
			}
			// Read on every call; only the count is compared here.
			int numeroMaximoDeParcelas = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("NUMERO_MAXIMO_DE_PARCELAS");
			if (ordemDTO.Parcelas.Count > numeroMaximoDeParcelas) {
				erros.Add(string.Format("O número máximo de parcelas é {0}!", numeroMaximoDeParcelas));
			}
			int numeroDaParcela = 0;
			foreach (OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO parcela in ordemDTO.Parcelas) {
				numeroDaParcela++;
				if (parcela.Valor <= 0) {
					// This message uses the DTO's NumeroParcela, while the messages below use the
					// one-based position in the list.
					erros.Add(string.Format("Valor não informado para a parcela {0}!", parcela.NumeroParcela));
				}
				if (ordemDTO.TipoDeOrdem == "Serviços recorrentes") {
					if (string.IsNullOrWhiteSpace(parcela.MesDeReferencia)) {
						erros.Add(string.Format("Mês de referência não informado para a parcela {0}!", numeroDaParcela));
					} else if (parcela.MesDeReferencia.Length != 6 || !parcela.MesDeReferencia.IsNumeric()) {
						erros.Add(string.Format("Mês de referência inválido para a parcela {0}!", numeroDaParcela));
					} else {
						int ano = parcela.MesDeReferencia.Left(4).ToInt();
						int mes = parcela.MesDeReferencia.Right(2).ToInt();
						// The year must fall within SqlDateTime's year range, and the month
						// between 1 and 12.
						if (ano < SqlDateTime.MinValue.Value.Year || ano > SqlDateTime.MaxValue.Value.Year) {
							erros.Add(string.Format("Ano do mês de referência inválido para a parcela {0}!", numeroDaParcela));
						} else if (mes < 1 || mes > 12) {
							erros.Add(string.Format("Mês do mês de referência inválido para a parcela {0}!", numeroDaParcela));
						}
					}
				}
				DateTime? vencimento = parcela.DataVencimento.ToDateTime();
				if (vencimento == null) {
					erros.Add(string.Format("Vencimento da parcela {0} não informado!", numeroDaParcela));
				} else if (vencimento <= SqlDateTime.MinValue.Value || vencimento >= SqlDateTime.MaxValue.Value) {
					erros.Add(string.Format("Vencimento da parcela {0} inválido!", numeroDaParcela));
				} else if (vencimento < DateTime.Today) {
					erros.Add(string.Format("Parcela {0} já está vencida!", numeroDaParcela));
				} else if (!isVencimentoAcimaDoMinimo((DateTime)vencimento)) {
					erros.Add(string.Format("Vencimento da parcela {0} está abaixo do limite mínimo!", numeroDaParcela));
				}
			}
			// Compares each installment with the previous one and skips pairs with an unparseable
			// date. The break limits this check to a single message.
			for (int i = 1; i < ordemDTO.Parcelas.Count; i++) {
				DateTime? datai = ordemDTO.Parcelas[i].DataVencimento.ToDateTime();
				DateTime? dataiMenosUm = ordemDTO.Parcelas[i - 1].DataVencimento.ToDateTime();
				if (datai != null && dataiMenosUm != null && datai < dataiMenosUm) {
					erros.Add("Os vencimentos das parcelas estão fora da ordem cronológica!");
					break;
				}
			}
			// The total of the installments must equal the net value declared on the order, not
			// the recomputed one.
			if (ordemDTO.Parcelas.Sum(c => c.Valor) != ordemDTO.ValorLiquido) {
				erros.Add("O valor total das parcelas difere do valor da ordem!");
			}
		}

		/// <summary>
		/// Returns true when the limit is zero or the user holds the permission; otherwise the due
		/// date must be on or after today plus the limit. For example, with a limit of 5, today+5
		/// passes and today+4 fails. The parameter is checked first, so the permission query runs
		/// only when the limit is non-zero.
		/// </summary>
		private bool isVencimentoAcimaDoMinimo(DateTime dataDeVencimento) {
			if (LimiteMinDiasVencContasAPagar == 0) {
				return true;
			}
			if (IsPermitirVencimentoInferiorAoLimite) {
				return true;
			}
			DateTime dataMinimaPermitida = DateTime.Today.AddDays(LimiteMinDiasVencContasAPagar);
			return dataDeVencimento >= dataMinimaPermitida;
		}
	}
}
