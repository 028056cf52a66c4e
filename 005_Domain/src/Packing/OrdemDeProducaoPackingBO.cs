/*
 * Models one packing-house production order and builds, pallet by pallet, the stock movements and
 * the journal entries for turning raw produce and packaging into a packed product. Atualiza copies
 * an order DTO into the object, but first refuses to drop a technical sheet that already has
 * pallets. For a pallet, BaixaEstoqueDeEmbalagens and BaixaEstoqueDeMateriaPrima build the
 * outgoing movements, CalculaValorDoProdutoElaborado sums the ones that make up cost,
 * GeraEstoqueDeProdutoElaborado builds the incoming movement, and ContabilizaProducao turns them
 * all into two entries. Navigation properties load related records on first read through the
 * inherited repositorio and cache them until their id changes.
 */
using Constants;
using Constants.VO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Financeiro;
using Infra.TypeExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataTransfer.DTO;
using Infra.EnterpriseObjects;

namespace Domain.Packing
{
    public class OrdemDeProducaoPackingBO : BasicBO
    {
        /// <summary>
        /// Each nullable id below pairs with a cached navigation object; the id setters null that
        /// cache so the next read reloads from the repository.
        /// </summary>
        private int? idPackingHouse;
        private int? idMateriaPrima;
        private int? idLavouraDeOrigem1;
        private int? idLavouraDeOrigem2;
        private PackingHouseBO packingHouse;
        private ItemDeEstoqueBO materiaPrima;
        private PlanejamentoAgricola.LavouraBO lavouraDeOrigem1;
        private PlanejamentoAgricola.LavouraBO lavouraDeOrigem2;
        private int? idCliente;
        /// <summary>
        /// Cached result of EmbalamentoProprio; null means not yet computed for the current client,
        /// which the IdCliente setter relies on.
        /// </summary>
        private bool? embalamentoProprio;
        private int? idFichaTecnica1;
        private int? idFichaTecnica2;
        private int? idFichaTecnica3;
        private int? idImportador;
        private string nomeImportador;
        private DateTime dataDeLancamento;
        private int idLocalDeArmazenagemEmbalagens;
        /// <summary>
        /// Replaced with a new list on every Atualiza call, filled from the DTO's invoices.
        /// </summary>
        private List<int> idsNotasFiscaisDeSaida;

        #region Propriedades

        /// <summary>
        /// The early return keeps the cached PackingHouse and raises no events when the same id is
        /// assigned again; otherwise the cache is dropped and both the navigation and the id are
        /// announced as changed.
        /// </summary>
        public int? IdPackingHouse
        {
            get { return idPackingHouse; }
            set
            {
                if (idPackingHouse == value) {
                    return;
                }

                idPackingHouse = value;

                // Invalida a packing house
                packingHouse = null;

                OnPropertyChanged(NomesDePropriedades.PackingHouse);
                OnPropertyChanged(NomesDePropriedades.IdPackingHouse);
            }
        }

        /// <summary>
        /// Same pattern as IdPackingHouse: a new id clears the cached LavouraDeOrigem1, which
        /// ContabilizaProducao reads for the agricultural year.
        /// </summary>
        public int? IdLavouraDeOrigem1
        {
            get { return idLavouraDeOrigem1; }
            set
            {
                if (idLavouraDeOrigem1 == value) {
                    return;
                }

                idLavouraDeOrigem1 = value;

                // Invalida a lavoura
                lavouraDeOrigem1 = null;

                OnPropertyChanged(NomesDePropriedades.LavouraDeOrigem1);
                OnPropertyChanged(NomesDePropriedades.IdLavouraDeOrigem1);
            }
        }

        /// <summary>
        /// Same pattern for the second origin field; no method here reads LavouraDeOrigem2.
        /// </summary>
        public int? IdLavouraDeOrigem2
        {
            get { return idLavouraDeOrigem2; }
            set
            {
                if (idLavouraDeOrigem2 == value) {
                    return;
                }

                idLavouraDeOrigem2 = value;

                // Invalida a lavoura
                lavouraDeOrigem2 = null;

                OnPropertyChanged(NomesDePropriedades.LavouraDeOrigem2);
                OnPropertyChanged(NomesDePropriedades.IdLavouraDeOrigem2);
            }
        }

        /// <summary>
        /// Assigning the same client keeps the cached EmbalamentoProprio result, so the company
        /// lookup is not repeated.
        /// </summary>
        public int? IdCliente
        {
            get { return idCliente; }
            set
            {
                if (idCliente == value) {
                    return;
                }

                idCliente = value;

                // Invalida
                embalamentoProprio = null;

                // This notifies EmbalamentoProprio because the cached value depends on the client
                // and was cleared above.
                OnPropertyChanged(NomesDePropriedades.EmbalamentoProprio);
                OnPropertyChanged(NomesDePropriedades.IdCliente);
            }
        }

        /// <summary>
        /// Backed by idMateriaPrima, so this id is what MateriaPrima loads and what
        /// BaixaEstoqueDeMateriaPrima withdraws; the setter clears the cached item but raises only
        /// the IdProduto notification.
        /// </summary>
        public int? IdProduto
        {
            get { return idMateriaPrima; }
            set
            {
                if (IdProduto == value) {
                    return;
                }

                idMateriaPrima = value;
                materiaPrima = null;
                OnPropertyChanged(NomesDePropriedades.IdProduto);
            }
        }

        /// <summary>
        /// Technical-sheet ids have no cached object; Atualiza checks them against existing pallets
        /// before assigning.
        /// </summary>
        public int? IdFichaTecnica1
        {
            get { return idFichaTecnica1; }
            set
            {
                if (idFichaTecnica1 == value) {
                    return;
                }

                idFichaTecnica1 = value;
                OnPropertyChanged(NomesDePropriedades.IdFichaTecnica1);
            }
        }

        public int? IdFichaTecnica2
        {
            get { return idFichaTecnica2; }
            set
            {
                if (idFichaTecnica2 == value) {
                    return;
                }

                idFichaTecnica2 = value;
                OnPropertyChanged(NomesDePropriedades.IdFichaTecnica2);
            }
        }

        public int? IdFichaTecnica3
        {
            get { return idFichaTecnica3; }
            set
            {
                if (idFichaTecnica3 == value) {
                    return;
                }

                idFichaTecnica3 = value;
                OnPropertyChanged(NomesDePropriedades.IdFichaTecnica3);
            }
        }

        public int? IdImportador
        {
            get { return idImportador; }
            set
            {
                if (idImportador == value) {
                    return;
                }

                idImportador = value;
                OnPropertyChanged(NomesDePropriedades.IdImportador);
            }
        }

        /// <summary>
        /// Ordinal comparison treats a change of letter case as a real change; two nulls count as
        /// equal and raise nothing.
        /// </summary>
        public string NomeImportador
        {
            get { return nomeImportador; }
            set
            {
                if (string.Equals(nomeImportador, value, StringComparison.Ordinal)) {
                    return;
                }

                nomeImportador = value;
                OnPropertyChanged(NomesDePropriedades.NomeImportador);
            }
        }

        /// <summary>
        /// DateTime.Equals compares ticks only, so changing just the Kind of an equal instant
        /// raises no notification. This date becomes DataReferencia of every movement and entry
        /// built below.
        /// </summary>
        public DateTime DataDeLancamento
        {
            get { return dataDeLancamento; }
            set
            {
                if (dataDeLancamento.Equals(value)) {
                    return;
                }

                dataDeLancamento = value;
                OnPropertyChanged(NomesDePropriedades.DataDeLancamento);
            }
        }

        /// <summary>
        /// Location the packaging is withdrawn from in BaixaEstoqueDeEmbalagens.
        /// </summary>
        public int IdLocalDeArmazenagemEmbalagens
        {
            get { return idLocalDeArmazenagemEmbalagens; }
            set
            {
                if (idLocalDeArmazenagemEmbalagens == value) {
                    return;
                }

                idLocalDeArmazenagemEmbalagens = value;
                OnPropertyChanged(NomesDePropriedades.IdLocalDeArmazenagemEmbalagens);
            }
        }

        /// <summary>
        /// Equals on two lists is reference equality: a new list with the same contents still
        /// notifies, while Add on the current list notifies nothing. Atualiza assigns the empty
        /// list first, so the notification fires before the ids are added.
        /// </summary>
        public List<int> IdsNotasFiscaisDeSaida
        {
            get { return idsNotasFiscaisDeSaida; }
            set
            {
                if (Equals(idsNotasFiscaisDeSaida, value)) {
                    return;
                }

                idsNotasFiscaisDeSaida = value;
                OnPropertyChanged(NomesDePropriedades.IdsNotasFiscaisDeSaida);
            }
        }

        #endregion Propriedades

        #region Propriedades de navegação

        // Propriedades que devem ser inicializadas por quem usa a classe antes de serem acessadas
        // Não vamos verificar dependências porque isto é responsabilidade de quem usa a classe

        // Sempre verificar a configuração de embalagem de cada cliente
        public bool EmbalamentoProprio
        {
            // Computed once per client and cached; with no client the order counts as own packing
            // and the result true is stored.
            get
            {
                if (embalamentoProprio.HasValue) {
                    return embalamentoProprio.Value;
                }

                if (!idCliente.HasValue) {
                    // Não há cliente selecionado, considera embalamento próprio
                    return (embalamentoProprio = true).Value;
                }

                // Procura na lista de empresas do sistema se existe alguma com o CNPJ/CPF deste cliente
                ClienteFornecedorBO cliente = repositorio.ClientesFornecedores.Consulta(idCliente.Value);
                // A client id that the repository cannot find is an error instead of being treated
                // as third-party packing.
                if (cliente == null) {
                    throw new Exception(string.Format("Cliente {0} não encontrado!", idCliente.Value));
                }
                // A null document stays null here, so the test below yields false without querying
                // companies.
                string cnpjCpf = cliente.CnpjCpf?.DesformataCnpjCpf();

                // The order counts as own packing only when the client's unformatted document
                // matches at least one company of the system; a blank document gives false. The
                // assignment stores the result in the cache before it is returned.
                return (embalamentoProprio = !string.IsNullOrWhiteSpace(cnpjCpf) && repositorio.Empresas.ListaEmpresasPeloCnpjCpf(cnpjCpf).Any()).Value;
            }
        }

        public PackingHouseBO PackingHouse
        {
            get
            {
                // Later reads return the cached object without touching the repository until
                // IdPackingHouse changes.
                if (packingHouse != null) {
                    return packingHouse;
                }

                if (!idPackingHouse.HasValue) {
                    throw new Exception("Packing house não definido para a ordem!");
                }

                packingHouse = repositorio.PackingHouse.ConsultaPackingHouse(idPackingHouse.Value);
                if (packingHouse == null) {
                    throw new Exception(string.Format("Packing house {0} não encontrada!", idPackingHouse.Value));
                }
                // Gives the loaded packing house this order's repository only when it has none, so
                // its own navigation, such as CentroDeCustos, can resolve.
                packingHouse.Repositorio = packingHouse.Repositorio ?? repositorio;

                return packingHouse;
            }
        }

        public ItemDeEstoqueBO MateriaPrima
        {
            get
            {
                // Same lazy pattern as PackingHouse, keyed by the IdProduto value.
                if (materiaPrima != null) { return materiaPrima; }

                if (!idMateriaPrima.HasValue) {
                    throw new Exception("Matéria prima não definida para a ordem!");
                }

                materiaPrima = repositorio.ItensDeEstoque.Consulta(idMateriaPrima.Value);

                if (materiaPrima == null) {
                    throw new Exception(string.Format("Item de estoque {0} não encontrada!", idMateriaPrima.Value));
                }

                // Hands over the repository so the item can load its own related records.
                materiaPrima.Repositorio = materiaPrima.Repositorio ?? repositorio;
                return materiaPrima;
            }
        }

        public PlanejamentoAgricola.LavouraBO LavouraDeOrigem1
        {
            get
            {
                // Read by ContabilizaProducao for IdAnoAgricola, so an order without this id
                // cannot be posted.
                if (lavouraDeOrigem1 != null) { return lavouraDeOrigem1; }

                if (!idLavouraDeOrigem1.HasValue) {
                    throw new Exception("Lavoura de origem não definida para a ordem!");
                }

                lavouraDeOrigem1 = repositorio.Lavouras.Consulta(idLavouraDeOrigem1.Value);

                if (lavouraDeOrigem1 == null) {
                    throw new Exception(string.Format("Lavoura de origem {0} não encontrada!", idLavouraDeOrigem1.Value));
                }

                lavouraDeOrigem1.Repositorio = lavouraDeOrigem1.Repositorio ?? repositorio;
                return lavouraDeOrigem1;
            }
        }

        public PlanejamentoAgricola.LavouraBO LavouraDeOrigem2
        {
            get
            {
                // Same lazy loading as LavouraDeOrigem1, for the second origin id.
                if (lavouraDeOrigem2 != null) { return lavouraDeOrigem2; }

                if (!idLavouraDeOrigem2.HasValue) {
                    throw new Exception("Lavoura de origem não definida para a ordem!");
                }

                lavouraDeOrigem2 = repositorio.Lavouras.Consulta(idLavouraDeOrigem2.Value);

                if (lavouraDeOrigem2 == null) {
                    throw new Exception(string.Format("Lavoura de origem {0} não encontrada!", idLavouraDeOrigem2.Value));
                }

                lavouraDeOrigem2.Repositorio = lavouraDeOrigem2.Repositorio ?? repositorio;
                return lavouraDeOrigem2;
            }
        }

        #endregion Propriedades de navegação

        /// <summary>
        /// Copies a DTO into the order. Nothing is assigned until the pallet check passes, so a
        /// refused update leaves the object as it was.
        /// </summary>
        public void Atualiza(OrdemDeProducaoPackingDTO ordemDTO)
        {
            #region Verificações

            // Antes de mais nada precisamos descobrir se
            //   é inclusão ou atualização
            // Em caso de atualização, precisamos verificar se
            //   não foi retirada alguma ficha técnica que já tem pallets cadastrados

            if (Id > 0) {
                // Não pode retirar fichas técnicas que tenham pallets cadastrados
                var idsFichas = new[] { ordemDTO.IdFichaTecnica1, ordemDTO.IdFichaTecnica2, ordemDTO.IdFichaTecnica3 };
                // Uses the current Id, not the DTO's: an order with Id 7 that has a pallet on
                // sheet 12 throws when the DTO lists sheets 10, 11 and null, since 12 is missing
                // from the three.
                if (repositorio.PalletDaProducaoPacking.ListaPalletsDaOrdem(Id).Any(p => !idsFichas.Contains(p.IdFichaTecnica))) {
                    throw new Exception("Não é possível remover fichas técnicas que já possuem pallets produzidos na ordem!");
                }
            }

            #endregion Verificações

            // Each assignment below goes through its setter, so unchanged values raise nothing,
            // and a changed client or packing house clears its cached value.
            Id = ordemDTO.Id;

            IdPackingHouse = ordemDTO.IdPackingHouse;
            IdLavouraDeOrigem1 = ordemDTO.IdLavouraDeOrigem1;
            IdLavouraDeOrigem2 = ordemDTO.IdLavouraDeOrigem2;
            IdCliente = ordemDTO.IdCliente;
            IdProduto = ordemDTO.IdProduto;
            IdFichaTecnica1 = ordemDTO.IdFichaTecnica1;
            IdFichaTecnica2 = ordemDTO.IdFichaTecnica2;
            IdFichaTecnica3 = ordemDTO.IdFichaTecnica3;
            IdImportador = ordemDTO.IdImportador;
            IdLocalDeArmazenagemEmbalagens = ordemDTO.IdLocalDeArmazenagemEmbalagens;
            NomeImportador = ordemDTO.NomeImportador;
            DataDeLancamento = ordemDTO.DataDeLancamento;
            TimeStamp = ordemDTO.TimeStamp;

            // The invoice ids are rebuilt from the DTO, so invoices removed there disappear here
            // as well.
            IdsNotasFiscaisDeSaida = new List<int>();
            foreach (OrdemDeProducaoPackingDTO.NotaFiscalDeSaidaDTO notaDeSaida in ordemDTO.NotasFiscaisDeSaida) {
                IdsNotasFiscaisDeSaida.Add(notaDeSaida.IdNotaFiscalDeSaida);
            }
        }

        /// <summary>
        /// Builds one outgoing movement for each line of the pallet's technical sheet, all drawn
        /// from the packaging location. Balances are read once for the distinct items, and two
        /// dictionaries track what earlier lines of the same item already took, so the lines share
        /// one balance. Problems are collected and thrown together after the loop, so the caller
        /// gets either a removal for every line or one exception naming every shortfall.
        /// </summary>
        public List<MovimentoDeEstoqueBO> BaixaEstoqueDeEmbalagens(PalletDaProducaoPackingBO pallet)
        {
            var baixas = new List<MovimentoDeEstoqueBO>();

            var sbMensagens = new StringBuilder();
            List<int> idsDeItens = pallet.FichaTecnica.Itens.Select(i => i.IdItemDeEstoque).Distinct().ToList();
            // ToDictionary throws if the repository returns two balances for the same item; an
            // item with no balance row simply has no key and is reported below.
            Dictionary<int, SaldoDeEstoqueDTO> saldos = repositorio.SaldosDeEstoque.ListaSaldosAtuaisDoLocal(IdLocalDeArmazenagemEmbalagens, idsDeItens).ToDictionary(s => s.IdItem);
            var quantidadesBaixadas = new Dictionary<int, decimal>();
            var valoresBaixados = new Dictionary<int, decimal>();

            foreach (FichaTecnicaPackingBO.ItemBO itemDaFicha in pallet.FichaTecnica.Itens) {
                // A missing balance is recorded and the line skipped, letting the loop go on to
                // report the other lines too.
                if (!saldos.ContainsKey(itemDaFicha.IdItemDeEstoque)) {
                    sbMensagens.AppendLine(string.Format("Estoque de {0} {1} não encontrado!", itemDaFicha.ItemDeEstoque.Nome, itemDaFicha.IdItemDeEstoque));
                    continue;
                }

                SaldoDeEstoqueDTO saldo = saldos[itemDaFicha.IdItemDeEstoque];
                // TryGetValue leaves zero on the first line of an item, so the first line sees the
                // whole balance.
                quantidadesBaixadas.TryGetValue(itemDaFicha.IdItemDeEstoque, out decimal quantidadeJaBaixada);
                valoresBaixados.TryGetValue(itemDaFicha.IdItemDeEstoque, out decimal valorJaBaixado);
                // Example: balance 500 and an earlier line of the same item took 200, so this line
                // may take at most 300.
                var saldoQuantidade = saldo.Quantidade - quantidadeJaBaixada;
                // Quantity per line is boxes times the sheet quantity, rounded to two places: 40
                // boxes at 0.125 gives 5.00.
                var quantidade = decimal.Round((pallet.Caixas * itemDaFicha.Quantidade), 2);

                // An equal quantity passes and consumes the rest exactly, which the full-balance
                // branch below handles.
                if (quantidade > saldoQuantidade) {
                    sbMensagens.AppendLine(string.Format("Saldo insuficiente de {0} {1}! Saldo atual: {2}, quantidade a baixar: {3}", itemDaFicha.ItemDeEstoque.Nome, itemDaFicha.IdItemDeEstoque, saldoQuantidade, quantidade));
                    continue;
                }

                // Cria o movimento de estoque
                var baixaDeEmbalagem = new MovimentoDeEstoqueBO() {
                    DataEHora = DateTime.Now,
                    DataReferencia = DataDeLancamento,
                    Historico = string.Format("PRODUÇÃO DE {0} CAIXAS DE {1} - PALLET {2}", pallet.Caixas, pallet.FichaTecnica.Produto.Nome, pallet.NumeroDoPallet),
                    IdItem = itemDaFicha.IdItemDeEstoque,
                    IdLocal = IdLocalDeArmazenagemEmbalagens,
                    IdOrigem = pallet.Id,
                    IdUnidadeDeVolume = itemDaFicha.ItemDeEstoque.IdUnidade,
                    IdUnidadeDeMedida = itemDaFicha.ItemDeEstoque.IdUnidade,
                    IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                    Multiplo = 1,
                    Natureza = "SAIDA",
                    NumeroDeVolumes = itemDaFicha.Quantidade,
                    NumeroDocumento = string.Format("Ordem de Produção {0}", Id),
                    Origem = "Pallet de produção packing",
                    Quantidade = quantidade,
                    Repositorio = repositorio
                };

                // When the rest of the balance is consumed (what earlier lines of the same item
                // left), the stored value less what those lines took is copied, so the location's
                // value reaches exactly zero. Otherwise quantity times average cost can
                // leave a residue: 300 units worth 100.00 at average cost 0.3333 gives 99.99,
                // leaving 0.01 behind. The zero test keeps an empty balance from being divided by
                // zero.
                if (baixaDeEmbalagem.Quantidade == saldoQuantidade && baixaDeEmbalagem.Quantidade != 0) {
                    // Se estamos baixando o saldo todo, pegar o valor exato que está no saldo pra evitar diferenças de arredondamento
                    baixaDeEmbalagem.Valor = saldo.Valor - valorJaBaixado;
                    // Average cost is derived back from that exact value and rounded to four
                    // places: 99.99 over 300 gives 0.3333.
                    baixaDeEmbalagem.CustoMedio = decimal.Round(baixaDeEmbalagem.Valor / baixaDeEmbalagem.Quantidade, 4);
                } else {
                    // A partial withdrawal uses the location's current average cost, so value is
                    // quantity times that cost rounded to cents: 120 units at 0.3333 gives 40.00.
                    baixaDeEmbalagem.CustoMedio = saldo.CustoMedio;
                    baixaDeEmbalagem.Valor = decimal.Round(baixaDeEmbalagem.Quantidade * baixaDeEmbalagem.CustoMedio, 2);
                }

                // The movement is added only after its checks pass; lines that failed add no entry
                // and no totals.
                baixas.Add(baixaDeEmbalagem);
                // The running totals feed the remaining balance and, in the full-balance branch,
                // the value left for later lines of the same item.
                quantidadesBaixadas[itemDaFicha.IdItemDeEstoque] = quantidadeJaBaixada + quantidade;
                valoresBaixados[itemDaFicha.IdItemDeEstoque] = valorJaBaixado + baixaDeEmbalagem.Valor;
            }

            if (sbMensagens.Length > 0) {
                throw new Exception(sbMensagens.ToString());
            }

            return baixas;
        }

        /// <summary>
        /// Builds the single outgoing movement of raw produce, pallet.Volume of the IdProduto item,
        /// from the packing house's storage location. Reading PackingHouse and MateriaPrima may
        /// load them and throws when their ids are unset or not found; the .Value reads throw when
        /// the location or product id is null. Unlike the packaging method, this one checks no
        /// shortfall.
        /// </summary>
        public MovimentoDeEstoqueBO BaixaEstoqueDeMateriaPrima(PalletDaProducaoPackingBO pallet)
        {
            var saldo = repositorio.SaldosDeEstoque.ConsultaSaldoAtual(PackingHouse.IdLocalDeArmazenagem.Value, IdProduto.Value);
            var baixaDeMateriaPrima = new MovimentoDeEstoqueBO() {
                DataEHora = DateTime.Now,
                DataReferencia = DataDeLancamento,
                Historico = string.Format("EMBALAMENTO DE {0} CAIXAS DE {1} - PALLET {2}", pallet.Caixas, pallet.FichaTecnica.Produto.Nome, pallet.NumeroDoPallet),
                IdItem = IdProduto.Value,
                IdLocal = PackingHouse.IdLocalDeArmazenagem.Value,
                IdOrigem = pallet.Id,
                IdUnidadeDeVolume = MateriaPrima.IdUnidade,
                IdUnidadeDeMedida = MateriaPrima.IdUnidade,
                IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                Multiplo = 1,
                Natureza = "SAIDA",
                NumeroDeVolumes = 1,
                NumeroDocumento = string.Format("Pallet {0}", pallet.NumeroDoPallet),
                Origem = "Pallet de produção packing",
                Quantidade = pallet.Volume,
                Repositorio = repositorio
            };

            // With no balance row the movement is still built, at zero cost and zero value.
            if (saldo == null) {
                // Embalando produto sem estoque? Ele vai bloquear na saída, mas aqui permitimos
                baixaDeMateriaPrima.CustoMedio = 0;
                baixaDeMateriaPrima.Valor = 0;
            } else {
                // Taking exactly the whole balance copies the stored value instead of multiplying,
                // so nothing is left behind by rounding; the zero test avoids dividing by zero.
                // Each call reads the balance afresh, with no tracking across pallets.
                if (baixaDeMateriaPrima.Quantidade == saldo.Quantidade && baixaDeMateriaPrima.Quantidade != 0) {
                    // Se estamos baixando o saldo todo, pegar o valor exato que está no saldo pra evitar diferenças de arredondamento
                    baixaDeMateriaPrima.Valor = saldo.Valor;
                    baixaDeMateriaPrima.CustoMedio = Math.Round(baixaDeMateriaPrima.Valor / baixaDeMateriaPrima.Quantidade, 4);
                } else {
                    // Otherwise the value is volume times the stored average cost, rounded to
                    // cents: 1000 at 0.2512 gives 251.20.
                    baixaDeMateriaPrima.CustoMedio = saldo.CustoMedio;
                    baixaDeMateriaPrima.Valor = decimal.Round(baixaDeMateriaPrima.Quantidade * baixaDeMateriaPrima.CustoMedio, 2);
                }
            }

            return baixaDeMateriaPrima;
        }

        /// <summary>
        /// Builds the incoming movement of the sheet's product into the packing house's location,
        /// valued at the amount the caller passes in. Unit cost is that value over the pallet
        /// volume, rounded to four places: 250.00 over 1000 gives 0.2500; a zero volume gives cost
        /// 0 instead of dividing by zero.
        /// </summary>
        public MovimentoDeEstoqueBO GeraEstoqueDeProdutoElaborado(PalletDaProducaoPackingBO pallet, decimal valorDoProdutoElaborado)
        {
            return new MovimentoDeEstoqueBO() {
                DataEHora = DateTime.Now,
                DataReferencia = DataDeLancamento,
                Historico = string.Format("PRODUÇÃO DE {0} CAIXAS DE {1} - PALLET {2}", pallet.Caixas, pallet.FichaTecnica.Produto.Nome, pallet.NumeroDoPallet),
                IdItem = pallet.FichaTecnica.IdProduto,
                IdLocal = PackingHouse.IdLocalDeArmazenagem.Value,
                IdOrigem = pallet.Id,
                IdUnidadeDeVolume = pallet.FichaTecnica.Produto.IdUnidade,
                IdUnidadeDeMedida = pallet.FichaTecnica.Produto.IdUnidade,
                IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                Multiplo = 1,
                Natureza = "ENTRADA",
                NumeroDeVolumes = 1,
                NumeroDocumento = string.Format("Ordem de Produção {0}", Id),
                Origem = "Pallet de produção packing",
                Quantidade = pallet.Volume,
                Valor = valorDoProdutoElaborado,
                CustoMedio = pallet.Volume == 0 ? 0 : Math.Round(valorDoProdutoElaborado / pallet.Volume, 4),
                Repositorio = repositorio
            };
        }

        /// <summary>
        /// Puts the raw-material movement first, then the packaging, and keeps those that make up
        /// the product's cost by stock type: fruit production always counts, packing-house product
        /// never does, and any other type counts only for own packing. EmbalamentoProprio is read
        /// only when an item of another type appears, so a client that cannot be found throws only
        /// then.
        /// </summary>
        public List<MovimentoDeEstoqueBO> SelecionaBaixasQueCompoemOCusto(MovimentoDeEstoqueBO baixaDeMateriaPrima, IEnumerable<MovimentoDeEstoqueBO> baixasDeEmbalagens)
        {
            var baixasTodas = new List<MovimentoDeEstoqueBO>() { baixaDeMateriaPrima };
            baixasTodas.AddRange(baixasDeEmbalagens);

            return baixasTodas.Where(
                b => {
                    var tipoDoItem = b.ItemDeEstoque.IdTipo;
                    if (tipoDoItem == TipoDeEstoqueVO.ProdutoDaFruticultura.Id) {
                        return true;
                    }
                    if (tipoDoItem == TipoDeEstoqueVO.ProdutoDePackingHouse.Id) {
                        return false;
                    }

                    return EmbalamentoProprio;
                }
            ).ToList();
        }

        /// <summary>
        /// Value of the finished product is the plain sum of the kept movements: raw material
        /// 251.20 plus packaging 40.00 gives 291.20 for own packing, or 251.20 alone when packaging
        /// is excluded.
        /// </summary>
        public decimal CalculaValorDoProdutoElaborado(MovimentoDeEstoqueBO baixaDeMateriaPrima, IEnumerable<MovimentoDeEstoqueBO> baixasDeEmbalagens)
        {
            return SelecionaBaixasQueCompoemOCusto(baixaDeMateriaPrima, baixasDeEmbalagens).Sum(b => b.Valor);
        }

        /// <summary>
        /// Posts one pallet as two journal entries, both headed by the same helper. Every
        /// cost-making withdrawal is first moved from its stock account into its group's cost
        /// account, then out of that cost account into the finished product's stock account. Both
        /// header values come from the entry's value, and the second entry's debit equals the sum
        /// of the credits only when that value matches the kept withdrawals, as when it came from
        /// CalculaValorDoProdutoElaborado with the same inputs.
        /// </summary>
        public List<LancamentoContabilBO> ContabilizaProducao(PalletDaProducaoPackingBO pallet, MovimentoDeEstoqueBO entradaDeProdutoElaborado, MovimentoDeEstoqueBO baixaDeMateriaPrima, IEnumerable<MovimentoDeEstoqueBO> baixasDeEmbalagens)
        {
            // Shared header for both entries; reading LavouraDeOrigem1 and PackingHouse here
            // throws if either cannot be loaded.
            LancamentoContabilBO criaLancamento(string historico)
            {
                return new LancamentoContabilBO() {
                    DataReferencia = DataDeLancamento,
                    Historico = historico.Truncate(150),
                    IdAnoAgricola = LavouraDeOrigem1.IdAnoAgricola,
                    IdEmpresa = PackingHouse.IdEmpresa,
                    IdOrigem = pallet.Id,
                    NumeroDocumento = string.Format("Ordem de Produção {0}", Id),
                    Origem = "Pallet de produção packing",
                    QuantidadeTotal = pallet.Volume,
                    Valor = entradaDeProdutoElaborado.Valor,
                    Repositorio = repositorio
                };
            }

            // Filtering again here applies the same selection rules used for the value, so the
            // posted withdrawals match the ones that were summed.
            List<MovimentoDeEstoqueBO> baixasQueCompoemOCusto = SelecionaBaixasQueCompoemOCusto(baixaDeMateriaPrima, baixasDeEmbalagens);

            // Configuração de unidade de negócios e centro de custos
            if (PackingHouse.IdCentroDeCustos == null) {
                // Checked before any entry is built, so a failure produces no partial result.
                throw new Exception("Centro de custos não definido para a packing house " + PackingHouse.Nome + "!");
            }

            var idCentroDeCustos = PackingHouse.IdCentroDeCustos.Value;
            // The business unit comes from the cost center loaded through the packing house's own
            // repository.
            var idUnidadeDeNegocios = PackingHouse.CentroDeCustos.IdUnidade;

            // Valida se todos os custos que compõem o produto tem contas de custo parametrizadas
            foreach (MovimentoDeEstoqueBO baixaAContabilizar in baixasQueCompoemOCusto) {
                // All cost accounts are checked up front, which makes the later
                // IdCustoDespesa.Value reads safe from null.
                if (baixaAContabilizar.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa == null) {
                    throw new Exception("Conta de custos não parametrizada para o grupo de estoque " + baixaAContabilizar.ItemDeEstoque.GrupoDeEstoque.Nome + "!");
                }
            }

            // Primeiro lançamento: consumo / transferência / custo no CTO
            var lancamentoDeConsumo = criaLancamento(string.Format("CONSUMO NA PRODUÇÃO DE {0} CAIXAS DE {1} - PALLET {2}", pallet.Caixas, pallet.FichaTecnica.Produto.Nome, pallet.NumeroDoPallet));
            // Partidas a débito - conta / transferência x custo
            foreach (MovimentoDeEstoqueBO baixaAContabilizar in baixasQueCompoemOCusto) {
                // Each withdrawal is debited to its group's cost account, tagged with the packing
                // house's cost center and business unit.
                lancamentoDeConsumo.AdicionaPartida(new LancamentoContabilBO.Partida() {
                    IdContaContabil = baixaAContabilizar.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa.Value,
                    IdCentroDeCustos = idCentroDeCustos,
                    IdUnidadeDeNegocios = idUnidadeDeNegocios,
                    Quantidade = baixaAContabilizar.Quantidade,
                    ValorDebito = baixaAContabilizar.Valor
                });
            }

            // Partidas a crédito - conta de estoque x valor
            foreach (MovimentoDeEstoqueBO baixaAContabilizar in baixasQueCompoemOCusto) {
                // The matching credit goes to the group's stock account with no cost center, so
                // this entry's debits and credits are equal by construction.
                lancamentoDeConsumo.AdicionaPartida(new LancamentoContabilBO.Partida() {
                    IdContaContabil = baixaAContabilizar.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                    Quantidade = baixaAContabilizar.Quantidade,
                    ValorCredito = baixaAContabilizar.Valor
                });
            }

            // Valida fechamento
            lancamentoDeConsumo.Valida();

            // Segundo lançamento: entrada de produto elaborado x custo
            var lancamentoDeEntrada = criaLancamento(string.Format("PRODUÇÃO DE {0} CAIXAS DE {1} - PALLET {2}", pallet.Caixas, pallet.FichaTecnica.Produto.Nome, pallet.NumeroDoPallet));
            // Flags this second entry as a balance transfer on the journal entry; the first entry
            // is left unflagged.
            lancamentoDeEntrada.IsTransferenciaDeSaldo = true;
            // Partidas a débito - entrada x valor
            lancamentoDeEntrada.AdicionaPartida(new LancamentoContabilBO.Partida() {
                IdContaContabil = entradaDeProdutoElaborado.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                Quantidade = entradaDeProdutoElaborado.Quantidade,
                ValorDebito = entradaDeProdutoElaborado.Valor
            });

            // Partidas a crédito - custo / transferência x valor
            foreach (MovimentoDeEstoqueBO baixaAContabilizar in baixasQueCompoemOCusto) {
                // These credits reverse, item by item, the cost-account debits of the first entry,
                // so across both entries each cost account nets to zero.
                lancamentoDeEntrada.AdicionaPartida(new LancamentoContabilBO.Partida() {
                    IdContaContabil = baixaAContabilizar.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa.Value,
                    IdCentroDeCustos = idCentroDeCustos,
                    IdUnidadeDeNegocios = idUnidadeDeNegocios,
                    Quantidade = baixaAContabilizar.Quantidade,
                    ValorCredito = baixaAContabilizar.Valor
                });
            }

            // Valida fechamento
            lancamentoDeEntrada.Valida();

            // Returned in order, consumption first and production second.
            return new List<LancamentoContabilBO> { lancamentoDeConsumo, lancamentoDeEntrada };
        }
    }
}
