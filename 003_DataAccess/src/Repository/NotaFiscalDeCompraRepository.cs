/*
 * Loads a supplier invoice into NotaFiscalDeCompraBO and queues its saving, covering the header
 * row, items, withholdings and referenced notes. carregaNota fills the header and adds the
 * integrated value summed from integration rows. It then loads the items, reading their IBS/CBS in
 * one batch, then the withholdings and referenced notes, each in Id order. SalvaNota copies the
 * header through adapta and passes each child list to salvaFilhos, which keeps IdNota in step with
 * the header's key. IBS/CBS of deleted items is removed afterwards, and accounting classifications
 * are stored as JSON text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Compras;
using Domain.interfaces;
using Newtonsoft.Json;

namespace DataAccess.Repository
{
    /// <summary>
    /// Supplier invoices (NF de entrada): the header, its items, withheld taxes and referenced notes.
    /// The IBS/CBS of an item is kept by the IBS/CBS repository under the item's id.
    /// </summary>
    public class NotaFiscalDeCompraRepository : RepositoryBase, INotaFiscalDeCompraRepository
    {
        /// <summary>
        /// Origin key passed to IbsCbsRepository both when item IBS/CBS is listed and when it is
        /// deleted. Rows stored under any other value are neither read with an item nor deleted
        /// with it.
        /// </summary>
        public const string OrigemIbsCbsDoItem = "Item de NFe de entrada";

        public NotaFiscalDeCompraBO ConsultaNota(int idNota, IRepositorio repositorio)
        {
            NotaFiscalDeFornecedorEntity entity = Db.GetTable<NotaFiscalDeFornecedorEntity>().Cast<NotaFiscalDeFornecedorEntity>().Where(n => n.Id == idNota).FirstOrDefault();
            // Null for an unknown id; otherwise the whole tree is loaded, with repositorio passed
            // on to the note and its IBS/CBS objects.
            return entity == null ? null : carregaNota(entity, repositorio);
        }

        private NotaFiscalDeCompraBO carregaNota(NotaFiscalDeFornecedorEntity entity, IRepositorio repositorio)
        {
            int idNota = entity.Id;
            var nota = new NotaFiscalDeCompraBO();
            // The caller's repositorio is kept on the note; the other lookups in this class pass
            // null.
            nota.Repositorio = repositorio;
            nota.Id = entity.Id;
            nota.TimeStamp = entity.TimeStamp;
            nota.IdEmpresa = entity.IdEmpresa;
            // Both classifications are stored as JSON text; a null or empty column leaves the
            // property null.
            nota.ClassificacaoContabilDoDesconto = leClassificacao(entity.ClassificacaoContabilDoDesconto);
            nota.ClassificacaoContabilDoCredito = leClassificacao(entity.ClassificacaoContabilDoCredito);
            nota.ChaveDeAcesso = entity.ChaveDeAcesso;
            nota.CodigoDocumentoFiscalIcms = entity.CodigoDocumentoFiscalIcms;
            nota.DataDeEmissao = entity.DataDeEmissao;
            nota.DataDeEntrada = entity.DataDeEntrada;
            nota.DataDeVencimento = entity.DataDeVencimento;
            nota.IdAnoAgricola = entity.IdAnoAgricola;
            nota.IdArquivoPdf = entity.IdArquivoPdf;
            nota.IdArquivoRSE = entity.IdArquivoRSE;
            nota.IdArquivoXml = entity.IdArquivoXml;
            nota.IdFornecedor = entity.IdFornecedor;
            nota.IdInscricaoEstadual = entity.IdInscricaoEstadual;
            nota.IdNotaDeDebito = entity.IdNotaDeDebito;
            nota.IdPesagem = entity.IdPesagem;
            nota.IdRemetente = entity.IdRemetente;
            nota.IdTipoDeEntrada = entity.IdTipoDeEntrada;
            nota.IdUnidadeDeNegocio = entity.IdUnidadeDeNegocio;
            nota.ModalidadeFrete = entity.ModalidadeFrete;
            nota.NaturezaDaOperacao = entity.NaturezaDaOperacao;
            nota.NumeroNotaFiscal = entity.NumeroNotaFiscal;
            nota.Observacao = entity.Observacao;
            nota.InformacoesComplementares = entity.InformacoesComplementares;
            nota.SerieNotaFiscal = entity.SerieNotaFiscal;
            nota.SiglaDoEstadoDeOrigem = entity.SiglaDoEstadoDeOrigem;
            nota.SiglaDoEstadoDeDestino = entity.SiglaDoEstadoDeDestino;
            nota.SituacaoDeCompraSemOrdem = entity.SituacaoDeCompraSemOrdem;
            nota.Tag1 = entity.Tag1;
            nota.TipoDeOperacao = entity.TipoDeOperacao;
            nota.ValorDoDesconto = entity.ValorDoDesconto;
            nota.ValorImpostosARecuperar = entity.ValorImpostosARecuperar;
            nota.ValorLiquido = entity.ValorLiquido;
            nota.ValorTotalDasRetencoesPersistidas = entity.ValorTotalDasRetencoesPersistidas;
            nota.ValorTotalDosProdutos = entity.ValorTotalDosProdutos;
            // The cast to decimal? makes Sum over no integration rows give null, which ?? turns
            // into 0, so a note never integrated shows 0.
            nota.ValorIntegrado = Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().Cast<IntegracaoDeNotaFiscalDeFornecedor>().Where(i => i.IdNotaFiscal == idNota).Sum(i => (decimal?)i.Valor) ?? 0m;

            List<ItemDeNotaFiscalDeFornecedorEntity> itens = Db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().Where(i => i.IdNota == idNota).OrderBy(i => i.Id).ToList();
            // A single call fetches the IBS/CBS of every item, keyed by IdOrigem, which holds the
            // item id. ToDictionary throws if two rows carry the same item id.
            Dictionary<int, Domain.Vendas.IbsCbsBO> ibsCbsPorItem = new IbsCbsRepository().ListaIbsCbs(OrigemIbsCbsDoItem, itens.Select(i => i.Id).ToList()).ToDictionary(i => i.IdOrigem);
            foreach (ItemDeNotaFiscalDeFornecedorEntity itemEntity in itens)
            {
                var item = new NotaFiscalDeCompraBO.Item();
                nota.AdicionaItem(item);
                item.Id = itemEntity.Id;
                item.TimeStamp = itemEntity.TimeStamp;
                item.IdNota = itemEntity.IdNota;
                item.ClassificacaoContabil = leClassificacao(itemEntity.ClassificacaoContabil);
                // A stored month becomes a MesDeReferenciaBO whose year is the stored year, or 0
                // when that column is null. With no month there is no MesDeReferencia at all,
                // whatever the year column holds.
                item.MesDeReferencia = itemEntity.MesDeReferencia == null ? null : new MesDeReferenciaBO { Mes = itemEntity.MesDeReferencia.Value, Ano = itemEntity.AnoDeReferencia ?? 0 };
                item.IdItem = itemEntity.IdItem;
                item.IdUnidade = itemEntity.IdUnidade;
                item.IdCliente = itemEntity.IdCliente;
                item.IdLocalDeArmazenagem = itemEntity.IdLocalDeArmazenagem;
                item.IdLocalDeArmazenagemDeOrigem = itemEntity.IdLocalDeArmazenagemDeOrigem;
                item.IdOrdemDeCompra = itemEntity.IdOrdemDeCompra;
                item.IdItemDeOrdemDeCompra = itemEntity.IdItemDeOrdemDeCompra;
                item.IdMoedaDaOrdemDeCompra = itemEntity.IdMoedaDaOrdemDeCompra;
                item.IdUnidadeDeMedidaDaOrdemDeCompra = itemEntity.IdUnidadeDeMedidaDaOrdemDeCompra;
                item.CfopEntrada = itemEntity.CfopEntrada;
                item.CfopSaida = itemEntity.CfopSaida;
                item.CodigoDoProduto = itemEntity.CodigoDoProduto;
                item.DataDaNotaFiscal = itemEntity.DataDaNotaFiscal;
                item.Destino = itemEntity.Destino;
                item.Especificacoes = itemEntity.Especificacoes;
                item.GeraCreditoIcms = itemEntity.GeraCreditoIcms;
                item.GeraCreditoIcmsSt = itemEntity.GeraCreditoIcmsSt;
                item.GeraCreditoIpi = itemEntity.GeraCreditoIpi;
                item.NumeroDoPedido = itemEntity.NumeroDoPedido;
                item.NumeroESerieDaNotaFiscal = itemEntity.NumeroESerieDaNotaFiscal;
                item.Quantidade = itemEntity.Quantidade;
                item.QuantidadeDescontos = itemEntity.QuantidadeDescontos;
                item.QuantidadeLiquida = itemEntity.QuantidadeLiquida;
                item.Valor = itemEntity.Valor;
                item.ValorAcrescimosEDescontos = itemEntity.ValorAcrescimosEDescontos;
                item.ValorDesconto = itemEntity.ValorDesconto;
                item.ValorFinalLiquido = itemEntity.ValorFinalLiquido;
                item.ValorFrete = itemEntity.ValorFrete;
                item.ValorIcms = itemEntity.ValorIcms;
                item.ValorIcmsSt = itemEntity.ValorIcmsSt;
                item.ValorIpi = itemEntity.ValorIpi;
                item.ValorLiquido = itemEntity.ValorLiquido;
                item.ValorLiquidoEmMoedaEstrangeira = itemEntity.ValorLiquidoEmMoedaEstrangeira;
                item.ValorNaoReembolsavel = itemEntity.ValorNaoReembolsavel;
                item.ValorOutrasDespesas = itemEntity.ValorOutrasDespesas;
                item.ValorRateioFrete = itemEntity.ValorRateioFrete;
                item.ValorSeguro = itemEntity.ValorSeguro;
                item.ValorUnitario = itemEntity.ValorUnitario;
                item.ValorUnitarioMedioDaOrdemDeCompra = itemEntity.ValorUnitarioMedioDaOrdemDeCompra;
                item.ValorPis = itemEntity.ValorPis;
                item.ValorPisSt = itemEntity.ValorPisSt;
                item.ValorCofins = itemEntity.ValorCofins;
                item.ValorCofinsSt = itemEntity.ValorCofinsSt;
                item.CstIcmsOrigem = itemEntity.CstIcmsOrigem;
                item.CstIcmsDestino = itemEntity.CstIcmsDestino;
                item.CstPis = itemEntity.CstPis;
                item.CstCofins = itemEntity.CstCofins;
                item.ValorBcIcms = itemEntity.ValorBcIcms;
                item.ValorBcIcmsSt = itemEntity.ValorBcIcmsSt;
                item.ValorBcPis = itemEntity.ValorBcPis;
                item.ValorBcPisSt = itemEntity.ValorBcPisSt;
                item.ValorBcCofins = itemEntity.ValorBcCofins;
                item.ValorBcCofinsSt = itemEntity.ValorBcCofinsSt;
                item.AliquotaIcms = itemEntity.AliquotaIcms;
                item.AliquotaIcmsSt = itemEntity.AliquotaIcmsSt;
                item.AliquotaPis = itemEntity.AliquotaPis;
                item.AliquotaPisSt = itemEntity.AliquotaPisSt;
                item.AliquotaCofins = itemEntity.AliquotaCofins;
                item.AliquotaCofinsSt = itemEntity.AliquotaCofinsSt;
                item.IdClassificaoDeProduto = itemEntity.IdClassificaoDeProduto;
                item.IdItemDeImobilizado = itemEntity.IdItemDeImobilizado;
                item.IdLote = itemEntity.IdLote;
                item.CodigoDeFrota = itemEntity.CodigoDeFrota;
                item.DescricaoDeItemDeImobilizado = itemEntity.DescricaoDeItemDeImobilizado;
                item.Especialidade = itemEntity.Especialidade;
                item.LeituraHorimetro = itemEntity.LeituraHorimetro;
                // An item without a matching IBS/CBS row keeps IbsCbs unset.
                if (ibsCbsPorItem.TryGetValue(item.Id, out Domain.Vendas.IbsCbsBO ibsCbs))
                {
                    // The IBS/CBS shares the note's repositorio, and its OrigemChanged handler
                    // hears the item's PropertyChanged events from here on.
                    ibsCbs.Repositorio = repositorio;
                    item.IbsCbs = ibsCbs;
                    item.PropertyChanged += ibsCbs.OrigemChanged;
                }
            }

            // The withholding totals are read from header columns, not summed from the withholding
            // rows below.
            nota.Retencoes.PercentagemTotal = entity.PercentagemTotalDasRetencoes;
            nota.Retencoes.ValorDaBaseDeCalculo = entity.ValorDaBaseDeCalculoDasRetencoes;
            nota.Retencoes.ValorTotal = entity.ValorTotalDasRetencoes;
            foreach (RetencaoDeNotaFiscalDeFornecedorEntity retencao in Db.GetTable<RetencaoDeNotaFiscalDeFornecedorEntity>().Where(r => r.IdNota == idNota).OrderBy(r => r.Id).ToList())
            {
                nota.AdicionaRetencao(new NotaFiscalDeCompraBO.Retencao
                {
                    Id = retencao.Id,
                    TimeStamp = retencao.TimeStamp,
                    IdNota = retencao.IdNota,
                    NomeDoImposto = retencao.NomeDoImposto,
                    Percentagem = retencao.Percentagem,
                    Valor = retencao.Valor
                });
            }

            // Each referenced-note row points at a supplier note or an outgoing note through its
            // two ids.
            foreach (NotaReferenciadaDeNotaFiscalDeFornecedorEntity referenciada in Db.GetTable<NotaReferenciadaDeNotaFiscalDeFornecedorEntity>().Where(r => r.IdNota == idNota).OrderBy(r => r.Id).ToList())
            {
                nota.AdicionaNotaReferenciada(new NotaFiscalDeCompraBO.NotaReferenciada
                {
                    Id = referenciada.Id,
                    TimeStamp = referenciada.TimeStamp,
                    IdNota = referenciada.IdNota,
                    IdNotaDeFornecedorReferenciada = referenciada.IdNotaDeFornecedorReferenciada,
                    IdNotaDeSaidaReferenciada = referenciada.IdNotaDeSaidaReferenciada
                });
            }

            return nota;
        }

        public NotaFiscalDeCompraBO ConsultaNota(string chaveDeAcesso, int idFornecedor, int numeroDaNota, string serieDaNota)
        {
            var notas = Db.GetTable<NotaFiscalDeFornecedorEntity>().Cast<NotaFiscalDeFornecedorEntity>();
            // The access key is tried first; a null or empty key skips that lookup.
            int? idNota = string.IsNullOrEmpty(chaveDeAcesso) ? null
                : notas.Where(n => n.ChaveDeAcesso == chaveDeAcesso).Select(n => (int?)n.Id).FirstOrDefault();
            if (idNota == null)
                idNota = notas.Where(n => n.IdFornecedor == idFornecedor && n.NumeroNotaFiscal == numeroDaNota && n.SerieNotaFiscal == serieDaNota)
                              .Select(n => (int?)n.Id).FirstOrDefault();
            // A note found either way is loaded with a null repositorio.
            return idNota == null ? null : ConsultaNota(idNota.Value, null);
        }

        public List<NotaFiscalDeCompraBO> ListaNotas(IEnumerable<int> idsNotas)
        {
            // Ids are deduplicated and sorted, each note is loaded by its own ConsultaNota with a
            // null repositorio, and unknown ids are dropped. Example: 8, 3, 8, 5 with 5 unknown
            // gives notes 3 and 8 in that order.
            return idsNotas.Distinct().OrderBy(id => id).Select(id => ConsultaNota(id, null)).Where(n => n != null).ToList();
        }

        public List<NotaFiscalDeCompraBO> ListaNotasRelacionadasAOrdensDeServicosFrotas(IEnumerable<int> idsOrdens)
        {
            var ordens = idsOrdens.ToList();
            // Integration rows of type "ORDEM DE SERVIÇO FROTAS" for the given orders name the
            // notes. A note integrated with several orders is loaded once, because ListaNotas
            // drops repeated ids.
            return ListaNotas(Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().Cast<IntegracaoDeNotaFiscalDeFornecedor>()
                                .Where(i => i.TipoDeIntegracao == "ORDEM DE SERVIÇO FROTAS" && ordens.Contains(i.IdObjeto))
                                .Select(i => i.IdNotaFiscal).ToList());
        }

        public void SalvaNota(NotaFiscalDeCompraBO nota)
        {
            NotaFiscalDeFornecedorEntity entity;
            // Id 0 inserts a new header whose fields are copied before InsertOnSubmit; any other
            // Id must be stored, or the method throws.
            if (nota.Id == 0)
            {
                entity = new NotaFiscalDeFornecedorEntity();
                adapta(nota, entity);
                Db.GetTable<NotaFiscalDeFornecedorEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<NotaFiscalDeFornecedorEntity>().Cast<NotaFiscalDeFornecedorEntity>().Where(n => n.Id == nota.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception("Nota fiscal de entrada não encontrada!");
                }
                adapta(nota, entity);
            }
            // The handler is attached after adapta, so the BO hears only changes the entity raises
            // later.
            entity.PropertyChanged += nota.EntityChanged;

            // Items are matched against the rows stored under nota.Id. For a new note salvaFilhos
            // skips that query, because the header entity still has Id 0, so every child is
            // inserted.
            List<int> idsItensExcluidos = salvaFilhos<NotaFiscalDeCompraBO.Item, ItemDeNotaFiscalDeFornecedorEntity>(entity, nota.Itens, adapta,
                i => i.IdNota == nota.Id, (i, idNota) => i.IdNota = idNota);
            // Withholdings and referenced notes go through the same routine; the ids of their
            // deleted rows are not used.
            salvaFilhos<NotaFiscalDeCompraBO.Retencao, RetencaoDeNotaFiscalDeFornecedorEntity>(entity, nota.Retencoes.Itens, adapta,
                r => r.IdNota == nota.Id, (r, idNota) => r.IdNota = idNota);
            salvaFilhos<NotaFiscalDeCompraBO.NotaReferenciada, NotaReferenciadaDeNotaFiscalDeFornecedorEntity>(entity, nota.NotasReferenciadas, adapta,
                n => n.IdNota == nota.Id, (n, idNota) => n.IdNota = idNota);
            // Only deleted items have IBS/CBS to remove, under this class's origin key; nothing is
            // removed when no item was deleted.
            if (idsItensExcluidos.Any())
            {
                new IbsCbsRepository().ExcluiIbsCbs(OrigemIbsCbsDoItem, idsItensExcluidos);
            }
        }

        /// <summary>
        /// Queues the children of the note: stored ones matched by Id are updated, the others
        /// inserted with the note's key (followed when the database generates it) and stored ones
        /// left over deleted. Returns the ids of the deleted ones.
        /// </summary>
        private List<int> salvaFilhos<TBO, TEntity>(NotaFiscalDeFornecedorEntity notaEntity, IEnumerable<TBO> filhos, Action<TBO, TEntity> adaptaFilho,
            Expression<Func<TEntity, bool>> daNota, Action<TEntity, int> defineIdNota)
            where TBO : Domain.BasicBO
            where TEntity : Domain.entity.BasicEntity, new()
        {
            var tabela = Db.GetTable<TEntity>();
            // A header not yet inserted has no stored children, so the table is not read.
            // Otherwise ToList runs the filter before the dictionary of stored children is built.
            Dictionary<int, TEntity> paraExcluir = notaEntity.Id == 0
                ? new Dictionary<int, TEntity>()
                : tabela.Where(daNota).ToList().ToDictionary(e => e.Id);

            foreach (TBO filho in filhos)
            {
                TEntity filhoEntity;
                // A child is updated only when its nonzero Id is among this note's stored rows
                // still in the dictionary, and removing it marks it as kept. Example: two BOs both
                // with Id 12 where row 12 is stored; the first updates it, and the second misses
                // and is inserted as a new row.
                if (filho.Id != 0 && paraExcluir.TryGetValue(filho.Id, out filhoEntity))
                {
                    paraExcluir.Remove(filho.Id);
                    adaptaFilho(filho, filhoEntity);
                }
                else
                {
                    // Any other child, including one whose Id belongs to another note, loses its
                    // Id and is inserted as a new row, so its key comes from the insert.
                    filho.Id = 0;
                    filhoEntity = new TEntity();
                    adaptaFilho(filho, filhoEntity);
                    tabela.InsertOnSubmit(filhoEntity);
                }
                TEntity filhoDaNota = filhoEntity;
                // The adapta overloads for children never set IdNota; it is set only here, first
                // from the header's current key (0 for a new note).
                defineIdNota(filhoDaNota, notaEntity.Id);
                // When the header reports its Id, the handler reads the key from the sender, so
                // children of a new note get the key assigned at its insert.
                notaEntity.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(NotaFiscalDeFornecedorEntity.Id))
                        defineIdNota(filhoDaNota, ((NotaFiscalDeFornecedorEntity)sender).Id);
                };
                // Each child BO listens to its own entity, as the header's BO does.
                filhoEntity.PropertyChanged += filho.EntityChanged;
            }

            if (paraExcluir.Any())
            {
                tabela.DeleteAllOnSubmit(paraExcluir.Values);
            }
            // After the loop the dictionary holds exactly the rows queued for deletion, so its
            // keys are the ids returned; the list is empty when nothing was deleted.
            return paraExcluir.Keys.ToList();
        }

        private static ClassificacaoContabilDTO leClassificacao(string json)
        {
            // Json.NET turns the stored text back into the DTO; a null or empty column yields null
            // without parsing.
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ClassificacaoContabilDTO>(json);
        }

        private static string gravaClassificacao(ClassificacaoContabilDTO classificacao)
        {
            // A null classification is stored as a null column, and any other is serialized to
            // JSON.
            return classificacao == null ? null : JsonConvert.SerializeObject(classificacao);
        }

        private void adapta(NotaFiscalDeCompraBO nota, NotaFiscalDeFornecedorEntity entity)
        {
            // A null IdEmpresa is stored as 0.
            entity.IdEmpresa = nota.IdEmpresa.GetValueOrDefault();
            entity.ClassificacaoContabilDoDesconto = gravaClassificacao(nota.ClassificacaoContabilDoDesconto);
            entity.ClassificacaoContabilDoCredito = gravaClassificacao(nota.ClassificacaoContabilDoCredito);
            // The withholding totals are kept on the header row, from which carregaNota reads them
            // back.
            entity.PercentagemTotalDasRetencoes = nota.Retencoes.PercentagemTotal;
            entity.ValorDaBaseDeCalculoDasRetencoes = nota.Retencoes.ValorDaBaseDeCalculo;
            entity.ValorTotalDasRetencoes = nota.Retencoes.ValorTotal;
            entity.ChaveDeAcesso = nota.ChaveDeAcesso;
            entity.CodigoDocumentoFiscalIcms = nota.CodigoDocumentoFiscalIcms;
            entity.DataDeEmissao = nota.DataDeEmissao;
            entity.DataDeEntrada = nota.DataDeEntrada;
            entity.DataDeVencimento = nota.DataDeVencimento;
            entity.IdAnoAgricola = nota.IdAnoAgricola;
            entity.IdArquivoPdf = nota.IdArquivoPdf;
            entity.IdArquivoRSE = nota.IdArquivoRSE;
            entity.IdArquivoXml = nota.IdArquivoXml;
            entity.IdFornecedor = nota.IdFornecedor;
            entity.IdInscricaoEstadual = nota.IdInscricaoEstadual;
            entity.IdNotaDeDebito = nota.IdNotaDeDebito;
            entity.IdPesagem = nota.IdPesagem;
            entity.IdRemetente = nota.IdRemetente;
            entity.IdTipoDeEntrada = nota.IdTipoDeEntrada;
            entity.IdUnidadeDeNegocio = nota.IdUnidadeDeNegocio;
            entity.ModalidadeFrete = nota.ModalidadeFrete;
            entity.NaturezaDaOperacao = nota.NaturezaDaOperacao;
            entity.NumeroNotaFiscal = nota.NumeroNotaFiscal;
            entity.Observacao = nota.Observacao;
            entity.InformacoesComplementares = nota.InformacoesComplementares;
            entity.SerieNotaFiscal = nota.SerieNotaFiscal;
            entity.SiglaDoEstadoDeOrigem = nota.SiglaDoEstadoDeOrigem;
            entity.SiglaDoEstadoDeDestino = nota.SiglaDoEstadoDeDestino;
            entity.SituacaoDeCompraSemOrdem = nota.SituacaoDeCompraSemOrdem;
            entity.Tag1 = nota.Tag1;
            entity.TipoDeOperacao = nota.TipoDeOperacao;
            entity.ValorDoDesconto = nota.ValorDoDesconto;
            entity.ValorImpostosARecuperar = nota.ValorImpostosARecuperar;
            entity.ValorLiquido = nota.ValorLiquido;
            entity.ValorTotalDasRetencoesPersistidas = nota.ValorTotalDasRetencoesPersistidas;
            entity.ValorTotalDosProdutos = nota.ValorTotalDosProdutos;
            Copia(nota.TimeStamp, entity.TimeStamp);
        }

        private void adapta(NotaFiscalDeCompraBO.Item item, ItemDeNotaFiscalDeFornecedorEntity entity)
        {
            // The item classification is stored as JSON text, like those of the header.
            entity.ClassificacaoContabil = gravaClassificacao(item.ClassificacaoContabil);
            // A null MesDeReferencia clears both the month and the year columns.
            entity.MesDeReferencia = item.MesDeReferencia?.Mes;
            entity.AnoDeReferencia = item.MesDeReferencia?.Ano;
            // Neither Id nor IdNota is set here; salvaFilhos assigns IdNota and the key comes from
            // the stored row or from the insert.
            entity.IdItem = item.IdItem;
            entity.IdUnidade = item.IdUnidade;
            entity.IdCliente = item.IdCliente;
            entity.IdLocalDeArmazenagem = item.IdLocalDeArmazenagem;
            entity.IdLocalDeArmazenagemDeOrigem = item.IdLocalDeArmazenagemDeOrigem;
            entity.IdOrdemDeCompra = item.IdOrdemDeCompra;
            entity.IdItemDeOrdemDeCompra = item.IdItemDeOrdemDeCompra;
            entity.IdMoedaDaOrdemDeCompra = item.IdMoedaDaOrdemDeCompra;
            entity.IdUnidadeDeMedidaDaOrdemDeCompra = item.IdUnidadeDeMedidaDaOrdemDeCompra;
            entity.CfopEntrada = item.CfopEntrada;
            entity.CfopSaida = item.CfopSaida;
            entity.CodigoDoProduto = item.CodigoDoProduto;
            entity.DataDaNotaFiscal = item.DataDaNotaFiscal;
            entity.Destino = item.Destino;
            entity.Especificacoes = item.Especificacoes;
            entity.GeraCreditoIcms = item.GeraCreditoIcms;
            entity.GeraCreditoIcmsSt = item.GeraCreditoIcmsSt;
            entity.GeraCreditoIpi = item.GeraCreditoIpi;
            entity.NumeroDoPedido = item.NumeroDoPedido;
            entity.NumeroESerieDaNotaFiscal = item.NumeroESerieDaNotaFiscal;
            entity.Quantidade = item.Quantidade;
            entity.QuantidadeDescontos = item.QuantidadeDescontos;
            entity.QuantidadeLiquida = item.QuantidadeLiquida;
            entity.Valor = item.Valor;
            entity.ValorAcrescimosEDescontos = item.ValorAcrescimosEDescontos;
            entity.ValorDesconto = item.ValorDesconto;
            entity.ValorFinalLiquido = item.ValorFinalLiquido;
            entity.ValorFrete = item.ValorFrete;
            entity.ValorIcms = item.ValorIcms;
            entity.ValorIcmsSt = item.ValorIcmsSt;
            entity.ValorIpi = item.ValorIpi;
            entity.ValorLiquido = item.ValorLiquido;
            entity.ValorLiquidoEmMoedaEstrangeira = item.ValorLiquidoEmMoedaEstrangeira;
            entity.ValorNaoReembolsavel = item.ValorNaoReembolsavel;
            entity.ValorOutrasDespesas = item.ValorOutrasDespesas;
            entity.ValorRateioFrete = item.ValorRateioFrete;
            entity.ValorSeguro = item.ValorSeguro;
            entity.ValorUnitario = item.ValorUnitario;
            entity.ValorUnitarioMedioDaOrdemDeCompra = item.ValorUnitarioMedioDaOrdemDeCompra;
            entity.ValorPis = item.ValorPis;
            entity.ValorPisSt = item.ValorPisSt;
            entity.ValorCofins = item.ValorCofins;
            entity.ValorCofinsSt = item.ValorCofinsSt;
            entity.CstIcmsOrigem = item.CstIcmsOrigem;
            entity.CstIcmsDestino = item.CstIcmsDestino;
            entity.CstPis = item.CstPis;
            entity.CstCofins = item.CstCofins;
            entity.ValorBcIcms = item.ValorBcIcms;
            entity.ValorBcIcmsSt = item.ValorBcIcmsSt;
            entity.ValorBcPis = item.ValorBcPis;
            entity.ValorBcPisSt = item.ValorBcPisSt;
            entity.ValorBcCofins = item.ValorBcCofins;
            entity.ValorBcCofinsSt = item.ValorBcCofinsSt;
            entity.AliquotaIcms = item.AliquotaIcms;
            entity.AliquotaIcmsSt = item.AliquotaIcmsSt;
            entity.AliquotaPis = item.AliquotaPis;
            entity.AliquotaPisSt = item.AliquotaPisSt;
            entity.AliquotaCofins = item.AliquotaCofins;
            entity.AliquotaCofinsSt = item.AliquotaCofinsSt;
            entity.IdClassificaoDeProduto = item.IdClassificaoDeProduto;
            entity.IdItemDeImobilizado = item.IdItemDeImobilizado;
            entity.IdLote = item.IdLote;
            entity.CodigoDeFrota = item.CodigoDeFrota;
            entity.DescricaoDeItemDeImobilizado = item.DescricaoDeItemDeImobilizado;
            entity.Especialidade = item.Especialidade;
            entity.LeituraHorimetro = item.LeituraHorimetro;
            Copia(item.TimeStamp, entity.TimeStamp);
        }

        private void adapta(NotaFiscalDeCompraBO.Retencao retencao, RetencaoDeNotaFiscalDeFornecedorEntity entity)
        {
            // IdNota is left to salvaFilhos, as for the items.
            entity.NomeDoImposto = retencao.NomeDoImposto;
            entity.Percentagem = retencao.Percentagem;
            entity.Valor = retencao.Valor;
            Copia(retencao.TimeStamp, entity.TimeStamp);
        }

        private void adapta(NotaFiscalDeCompraBO.NotaReferenciada referenciada, NotaReferenciadaDeNotaFiscalDeFornecedorEntity entity)
        {
            // Both references are copied as they stand, so either may be filled in.
            entity.IdNotaDeFornecedorReferenciada = referenciada.IdNotaDeFornecedorReferenciada;
            entity.IdNotaDeSaidaReferenciada = referenciada.IdNotaDeSaidaReferenciada;
            Copia(referenciada.TimeStamp, entity.TimeStamp);
        }
    }
}
