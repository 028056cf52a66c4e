/*
 * Overwrites an outgoing invoice business object with the state carried by a NotaFiscalDeSaidaDTO,
 * including every child collection. Scalar fields are copied directly. Each keyed child list is
 * rebuilt in the same way: existing children are indexed by key, the list is emptied, and the DTO
 * entries are re-added, reusing an existing instance when its key matches. Duplicatas are rebuilt
 * only when the DTO has no AlteracaoDeDuplicatas. When a fatura note with a Pedido has duplicatas,
 * the gap between the order total and the net value is then spread across them.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Constants;

using DataTransfer.DTO;

using Domain.ContabilidadeGerencial;
using Domain.Financeiro;

namespace Domain.Vendas
{
	public partial class NotaFiscalDeSaidaBO : BasicBO
	{
        #region Métodos de apoio
		
		/// <summary>
		/// Replaces this note's data with notaDTO's. notaDTO.Tipo and the DTO's Itens, Volumes,
		/// Eventos and Retencoes lists are dereferenced without null checks, so they must be
		/// present. A missing Duplicatas list matters only when AlteracaoDeDuplicatas is null.
		/// </summary>
		public void Atualiza(NotaFiscalDeSaidaDTO notaDTO)
		{
			ChaveDeAcesso = notaDTO.ChaveDeAcesso;
			CodigoSituacaoSefaz = notaDTO.CodigoSituacaoSefaz;
			DataDeEmissao = notaDTO.DataDeEmissao;
			DataDeSaida = notaDTO.DataDeSaida;
			DataDeCarregamento = notaDTO.DataDeCarregamento;
			DataPrevistaDeEntrega = notaDTO.DataPrevistaDeEntrega;
			DispensaConfirmacao = notaDTO.DispensaConfirmacao;
			Finalidade = notaDTO.Finalidade;
			IdAnoAgricola = notaDTO.IdAnoAgricola;
			IdCliente = notaDTO.IdCliente;
			IdEmpresa = notaDTO.IdEmpresa;
			IdInscricaoEstadual = notaDTO.IdInscricaoEstadual;
			IdLocalDeEntrega = notaDTO.IdLocalDeEntrega;
			IdNaturezaDeOperacao = notaDTO.IdNaturezaDeOperacao;
			IdPesagem = notaDTO.IdPesagem;
			IdPedido = notaDTO.IdPedido;
			// Only the type's Id is stored, so a null Tipo throws here.
			IdTipo = notaDTO.Tipo.Id;
			IdTransportadora = notaDTO.IdTransportadora;
			IdUnidadeDaFederacaoDoReboque = notaDTO.IdUnidadeDaFederacaoDoReboque;
			IdUnidadeDaFederacaoDoVeiculo = notaDTO.IdUnidadeDaFederacaoDoVeiculo;
			InformacoesAdicionaisFisco = notaDTO.InformacoesAdicionaisFisco;
			InformacoesComplementares = notaDTO.InformacoesComplementares;
			IsConsumidorFinal = notaDTO.IsConsumidorFinal;
			ModalidadeFrete = notaDTO.ModalidadeFrete;
			MotivoRejeicaoSefaz = notaDTO.MotivoRejeicaoSefaz;
			NumeroNotaFiscal = notaDTO.NumeroNotaFiscal;
			NumeroReciboSefaz = notaDTO.NumeroReciboSefaz;
			Observacoes = notaDTO.Observacoes;
			PlacaDoReboque = notaDTO.PlacaDoReboque;
			PlacaDoVeiculo = notaDTO.PlacaDoVeiculo;
			SerieNotaFiscal = notaDTO.SerieNotaFiscal;
			SituacaoNFe = notaDTO.SituacaoNFe;
			TipoDeNotaFiscal = notaDTO.TipoDeNotaFiscal;
			TimeStamp = notaDTO.TimeStamp;
			ValorAcrescimosEDescontos = notaDTO.ValorAcrescimosEDescontos;
			ValorLiquido = notaDTO.ValorLiquido;
			ValorTotalDosProdutos = notaDTO.ValorTotalDosProdutos;
			ValorTotalDasRetencoes = notaDTO.ValorTotalDasRetencoes;
			ValorTotalParaRecebimento = notaDTO.ValorTotalParaRecebimento;

			// The index is taken before removal because RemoveItens empties Itens. ToDictionary
			// throws if two current items share an Id, so existing items must have distinct ids.
			// ToList hands the removal a copy rather than the live collection.
			var itensDicionario = Itens.ToDictionary(i => i.Id, i => i);
			RemoveItens(Itens.ToList());

			// Adicionando itens do DTO (alterando ou adicionando)
			foreach (var itemDTO in notaDTO.Itens)
			{
				// An item is reused only for a positive Id already on this note. Otherwise a new
				// Item is built, yet it still receives the DTO's Id on the following lines.
				var item = (itemDTO.Id > 0 && itensDicionario.ContainsKey(itemDTO.Id)) ? itensDicionario[itemDTO.Id] : new Item();

				// A CFOP of 0 is stored as null, so 0 and "not set" end up identical.
				item.CfopSaida = (itemDTO.CfopSaida != null && itemDTO.CfopSaida != 0) ? itemDTO.CfopSaida : null;
				item.CodigoBeneficioFiscalUF = itemDTO.CodigoBeneficioFiscalUF;
				// Both codifications are freshly built from the DTO on every update, never reused
				// from the old item.
				item.CodificacaoDoCredito = itemDTO.CodificacaoDoCredito != null ? new CodificacaoContabilBO(itemDTO.CodificacaoDoCredito) : null;
				item.CodificacaoDoDebito = itemDTO.CodificacaoDoDebito != null ? new CodificacaoContabilBO(itemDTO.CodificacaoDoDebito) : null;
				item.Especificacoes = itemDTO.Especificacoes;
				item.IdLote = itemDTO.Lote?.Id;
				item.Id = itemDTO.Id;
				item.IdImovelRural = itemDTO.IdImovelRural;
				item.IdItem = itemDTO.ItemDeEstoque?.Id;
				item.IdLocalDeArmazenagem = itemDTO.IdLocalDeArmazenagem;
				item.InformacoesAdicionais = itemDTO.InformacoesAdicionais;
				item.IdNota = itemDTO.IdNota;
				item.IdRomaneio = itemDTO.IdRomaneio;
				item.IdUnidadeDeMedida = itemDTO.IdUnidadeDeMedida;
				item.IsIsentoDeRetencoes = itemDTO.IsIsentoDeRetencoes;
				item.PercDiferimentoIcms = itemDTO.PercDiferimentoIcms;
				item.Quantidade = itemDTO.Quantidade;
				item.ValorAcrescimosEDescontos = itemDTO.ValorAcrescimosEDescontos;
				item.ValorCofins = itemDTO.ValorCofins;
				item.ValorCofinsSt = itemDTO.ValorCofinsSt;
				item.ValorDesconto = itemDTO.ValorDesconto;
				item.ValorFrete = itemDTO.ValorFrete;
				item.ValorIcms = itemDTO.ValorIcms;
				item.ValorIcmsSt = itemDTO.ValorIcmsSt;
				item.ValorIcmsUfDestino = itemDTO.ValorIcmsUfDestino;
				item.ValorIcmsDesonerado = itemDTO.ValorIcmsDesonerado;
				item.ValorIpi = itemDTO.ValorIpi;
				item.ValorLiquido = itemDTO.ValorLiquido;
				item.ValorOutrasDespesas = itemDTO.ValorOutrasDespesas;
				item.ValorPis = itemDTO.ValorPis;
				item.ValorPisSt = itemDTO.ValorPisSt;
				item.ValorSeguro = itemDTO.ValorSeguro;
				item.ValorTotal = itemDTO.ValorTotal;
				item.ValorUnitario = itemDTO.ValorUnitario;
				item.IdContratoDeServicos = itemDTO.IdContratoDeServicos;
				item.CstIcms = itemDTO.CstIcms;
				item.CstPis = itemDTO.CstPis;
				item.CstCofins = itemDTO.CstCofins;
				item.Csosn = itemDTO.Csosn;
				item.ModalidadeBcIcms = itemDTO.ModalidadeBcIcms;
				item.ModalidadeBcIcmsSt = itemDTO.ModalidadeBcIcmsSt;
				item.ValorBcIcms = itemDTO.ValorBcIcms;
				item.ValorBcIcmsSt = itemDTO.ValorBcIcmsSt;
				item.ValorBcIcmsUfDestino = itemDTO.ValorBcIcmsUfDestino;
				item.ValorBcIcmsDesonerado = itemDTO.ValorBcIcmsDesonerado;
				item.ValorBcPis = itemDTO.ValorBcPis;
				item.ValorBcPisSt = itemDTO.ValorBcPisSt;
				item.ValorBcCofins = itemDTO.ValorBcCofins;
				item.ValorBcCofinsSt = itemDTO.ValorBcCofinsSt;
				item.AliquotaIcms = itemDTO.AliquotaIcms;
				item.AliquotaIcmsSt = itemDTO.AliquotaIcmsSt;
				item.AliquotaIcmsUfDestino = itemDTO.AliquotaIcmsUfDestino;
				item.AliquotaIcmsInterestadual = itemDTO.AliquotaIcmsInterestadual;
				item.AliquotaIcmsDesonerado = itemDTO.AliquotaIcmsDesonerado;
				item.AliquotaPis = itemDTO.AliquotaPis;
				item.AliquotaPisSt = itemDTO.AliquotaPisSt;
				item.AliquotaCofins = itemDTO.AliquotaCofins;
				item.AliquotaCofinsSt = itemDTO.AliquotaCofinsSt;
				item.MotivoDesoneracaoIcms = itemDTO.MotivoDesoneracaoIcms;
				item.TimeStamp = itemDTO.TimeStamp;
				item.PercReducaoBcIcms = itemDTO.PercReducaoBcIcms;
				item.CEnqIpi = itemDTO.CEnqIpi;
				item.CstIpi = itemDTO.CstIpi;
				item.AliquotaIpi = itemDTO.AliquotaIpi;
				// Every IS field tolerates a missing IbsCbsIs or Is block and becomes null in that
				// case.
				item.IdCstIS = itemDTO.IbsCbsIs?.Is?.SituacaoTributaria?.Id;
				item.IdClassTribIS = itemDTO.IbsCbsIs?.Is?.ClasseTributaria?.Id;
				item.ValorBcIs = itemDTO.IbsCbsIs?.Is?.ValorBcIs;
				item.AliquotaIs = itemDTO.IbsCbsIs?.Is?.AliquotaIs;
				item.AliquotaIsEspecifica = itemDTO.IbsCbsIs?.Is?.AliquotaIsEspecifica;
				item.UTribIs = itemDTO.IbsCbsIs?.Is?.UTribIs;
				item.QuantidadeTributavelIs = itemDTO.IbsCbsIs?.Is?.QuantidadeTributavelIs;
				item.ValorIs = itemDTO.IbsCbsIs?.Is?.ValorIs;
				// The IBS/CBS block is always rebuilt as a new IbsCbsBO, even for a reused item. A
				// null DTO block clears it.
				if (itemDTO.IbsCbsIs?.IbsCbs == null)
				{
					item.IbsCbs = null;
				}
				else
				{
					item.IbsCbs = new IbsCbsBO();
					item.IbsCbs.Atualiza(itemDTO.IbsCbsIs?.IbsCbs);
					// Tags the block with a fixed origin label and the item's DTO Id, which is 0
					// for a new item.
					item.IbsCbs.Origem = "Item de NFe";
					item.IbsCbs.IdOrigem = itemDTO.Id;
					// Subscribes the new block's OrigemChanged to the item's PropertyChanged, so
					// later property changes on the item reach it.
					item.PropertyChanged += item.IbsCbs.OrigemChanged;
				}

				AdicionaItem(item);
				// Runs only after the item is back in Itens and its fields are filled from the
				// DTO.
				atualizaApropriacoesAContratos(item, itemDTO);

                // Lavouras de origem are not reused. They are cleared and recreated from the DTO,
                // with a null list leaving the item with none.
                item.RemoveLavourasDeOrigem(item.LavourasDeOrigem.ToList());
                if (itemDTO.LavourasDeOrigem != null)
                {
                    foreach (var lavouraDTO in itemDTO.LavourasDeOrigem)
                    {
                        var lavouraDeOrigem = new LavouraDeOrigem
                        {
                            Id = lavouraDTO.Id,
                            IdLavoura = lavouraDTO.IdLavoura,
                            Percentagem = lavouraDTO.Percentagem,
                            Quantidade = lavouraDTO.Quantidade
                        };

                        item.AdicionaLavouraDeOrigem(lavouraDeOrigem);
                    }
                }
			}

			// A non-null AlteracaoDeDuplicatas leaves the current duplicatas untouched. The
			// proportional split further down still applies to them.
			if (notaDTO.AlteracaoDeDuplicatas == null)
			{
				// Duplicatas are matched by IdContaAReceber, not by Id. Only positive keys are
				// indexed, so several duplicatas without a receivable don't collide in
				// ToDictionary.
				var duplicatasDicionario = Duplicatas.Where(d => d.IdContaAReceber > 0).ToDictionary(d => d.IdContaAReceber, d => d);
				RemoveDuplicatas(Duplicatas.ToList());
				// Adicionando Duplicatas do DTO (alterando ou adicionando)
				foreach (var duplicataDTO in notaDTO.Duplicatas)
				{
					var duplicata = (duplicataDTO.IdContaAReceber > 0 && duplicatasDicionario.ContainsKey(duplicataDTO.IdContaAReceber)) ? duplicatasDicionario[duplicataDTO.IdContaAReceber] : new Duplicata();

					duplicata.DataVencimento = duplicataDTO.DataVencimento;
					duplicata.IdContaAReceber = duplicataDTO.IdContaAReceber;
					duplicata.IdPrevisao = duplicataDTO.IdPrevisao;
					duplicata.IdNota = duplicataDTO.IdNota;
					// Reads the already rebuilt Itens. It takes the parent unit (IdUnidadeMae) of
					// the first item's credit codification, or null when there are no items or no
					// unit.
					duplicata.IdUnidadeDeNegocio = Itens.Any() && Itens.First().CodificacaoDoCredito?.IdUnidadeDeNegocio != null ? Itens.First().CodificacaoDoCredito.UnidadeDeNegocio.IdUnidadeMae : (int?) null;
					duplicata.NumeroParcela = duplicataDTO.NumeroParcela;
					duplicata.ValorPrincipal = duplicataDTO.Valor;
					duplicata.ValorDasRetencoes = duplicataDTO.ValorDasRetencoes;

					AdicionaDuplicata(duplicata);
				}
			}

			//realiza o rateio dos adicionais e descontos nos títulos 
            if (IsNotaFiscalFatura && Duplicatas.Any() && Pedido != null)
			{
				// A positive gap between Pedido.ValorTotal and ValorLiquido is an acréscimo, a
				// negative one a desconto. For example, an order of 1000 with a net value of 990
				// gives an acréscimo of 10 and a desconto of 0.
				decimal valorAcrescimoShow = Pedido.ValorTotal - ValorLiquido;
				decimal valorAcrescimo = valorAcrescimoShow > 0 ? valorAcrescimoShow : 0;
				decimal valorDesconto = valorAcrescimoShow < 0 ? -valorAcrescimoShow : 0;
				// The repository is queried only when there are receivable ids. The amounts
				// already recorded on receipts of those titles are then subtracted, so only the
				// remainder is spread.
				var recebimentoDeTituloOrigem = IdsContasAReceber.Any() ? repositorio.RecebimentosDeTitulos.ListaRecebimentosDosTitulos(IdsContasAReceber) : new List<RecebimentoDeTituloBO>();
				decimal acrescimoRecebido = recebimentoDeTituloOrigem.Any() ? (recebimentoDeTituloOrigem.Sum(r => r.ValorDeOutrosAcrescimos)) : 0;
				decimal descontoRecebido = recebimentoDeTituloOrigem.Any() ? (recebimentoDeTituloOrigem.Sum(r => r.ValorDosDescontos)) : 0;
				decimal valorAcrescimoDoRateio = valorAcrescimo - acrescimoRecebido;
				decimal valorDescontoDoRateio = valorDesconto - descontoRecebido;
				// When neither remainder is positive, the duplicatas keep whatever acréscimo and
				// desconto values they already had.
				if (valorAcrescimoDoRateio > 0 || valorDescontoDoRateio > 0)
				{
					foreach (var duplicata in Duplicatas)
					{
                        // Each duplicata's share is its principal over ValorTotalDasDuplicatas.
                        // Decimal division throws DivideByZeroException if that total is zero.
                        decimal impactoDuplicata = duplicata.ValorPrincipal / ValorTotalDasDuplicatas;
                        // Decimal.Round with no mode rounds half to even. With principals of
                        // 333.33, 333.33 and 333.34 against 1000 and an acréscimo of 10, each
                        // share rounds to 3.33.
                        duplicata.ValorDosAcrescimosAReceber = Decimal.Round(valorAcrescimoDoRateio * impactoDuplicata, 2);
						duplicata.ValorDosDescontosAAplicar = Decimal.Round(valorDescontoDoRateio * impactoDuplicata, 2);
                    }
					// The rounding leftover is pushed onto the last duplicata so the parts sum
					// exactly to the remainder. In the example, 10 - 9.99 = 0.01, so the last
					// duplicata gets 3.34.
					decimal diferencaDoArredondamentoAcrescimo = valorAcrescimoDoRateio - Duplicatas.Sum(d => d.ValorDosAcrescimosAReceber);
					decimal diferencaDoArredondamentoDesconto = valorDescontoDoRateio - Duplicatas.Sum(d => d.ValorDosDescontosAAplicar);
					Duplicatas.Last().ValorDosAcrescimosAReceber += diferencaDoArredondamentoAcrescimo;
					Duplicatas.Last().ValorDosDescontosAAplicar += diferencaDoArredondamentoDesconto;
				}
			}

			// Same rebuild pattern as Itens. Duplicate existing Ids make ToDictionary throw.
			var volumesDicionario = Volumes.ToDictionary(d => d.Id, d => d);
			RemoveVolumes(Volumes.ToList());

			// Adicionando volumes do DTO (alterando ou adicionando)
			foreach (var volumeDTO in notaDTO.Volumes)
			{
				// Volumes with a non-positive or unknown Id are created new, keeping the DTO's Id.
				var volume = (volumeDTO.Id > 0 && volumesDicionario.ContainsKey(volumeDTO.Id)) ? volumesDicionario[volumeDTO.Id] : new Volume();

				volume.Especie = volumeDTO.Especie;
				volume.Id = volumeDTO.Id;
				volume.IdNota = volumeDTO.IdNota;
				volume.PesoBruto = volumeDTO.PesoBruto;
				volume.PesoLiquido = volumeDTO.PesoLiquido;
				volume.Quantidade = volumeDTO.Quantidade;

				AdicionaVolume(volume);
			}



			// Eventos follow the same snapshot, remove and re-add sequence, keyed by Id.
			var eventosDicionario = Eventos.ToDictionary(d => d.Id, d => d);
			RemoveEventos(Eventos.ToList());

			// Adicionando Eventos do DTO (alterando ou adicionando)
			foreach (var eventoDTO in notaDTO.Eventos)
			{
				var evento = (eventoDTO.Id > 0 && eventosDicionario.ContainsKey(eventoDTO.Id)) ? eventosDicionario[eventoDTO.Id] : new Evento();

				evento.ArquivoXml = eventoDTO.ArquivoXml;
				evento.DataEHora = eventoDTO.DataEHora;
				evento.Id = eventoDTO.Id;
				evento.IdNota = eventoDTO.IdNota;
				evento.CodigoSituacao = eventoDTO.CodigoSituacao;
				evento.NomeEvento = eventoDTO.NomeEvento;
				evento.NumeroProtocolo = eventoDTO.NumeroProtocolo;
				
				AdicionaEvento(evento);
			}

			// Referenced notes follow the same pattern, keyed by Id.
			var notasReferenciadasDicionario = NotasReferenciadas.ToDictionary(n => n.Id, n => n);
			RemoveNotasReferenciadas(NotasReferenciadas.ToList());
			// Unlike the other DTO lists, a null NotasReferenciadas is treated as empty, which
			// removes every referenced note.
			foreach (var notaReferenciadaDTO in notaDTO.NotasReferenciadas ?? new List<NotaFiscalDeSaidaDTO.NotaReferenciadaDTO>())
			{
				var notaReferenciada = (notaReferenciadaDTO.Id > 0 && notasReferenciadasDicionario.ContainsKey(notaReferenciadaDTO.Id)) ?
					notasReferenciadasDicionario[notaReferenciadaDTO.Id] : new NotaReferenciada();

				notaReferenciada.Id = notaReferenciadaDTO.Id;
				notaReferenciada.IdNota = notaReferenciadaDTO.IdNota;
				notaReferenciada.ChaveDeAcesso = notaReferenciadaDTO.ChaveDeAcesso;

				AdicionaNotaReferenciada(notaReferenciada);
			}

			// Retenções are never matched to existing instances. Each is rebuilt from the DTO with
			// the DTO's Id.
			RemoveRetencoes(Retencoes.ToList());

			foreach (var retencaoDTO in notaDTO.Retencoes)
			{
				var retencao = new RetencaoBO{
					Id = retencaoDTO.Id, 
					Valor = retencaoDTO.Valor, 
					Percentagem = retencaoDTO.Percentagem, 
					IdContaDebito = retencaoDTO.IdContaDebito,
					IdNota = retencaoDTO.IdNota,
					NomeDaRetencao = retencaoDTO.NomeDaRetencao,
				};

				AdicionaRetencao(retencao);
			}

			// DadosAgropecuarios is replaced as a whole, and a null DTO value clears it. A null
			// GuiaDeTransito stays null, and a null Defensivos list stays null rather than
			// becoming empty.
			DadosAgropecuarios = notaDTO.DadosAgropecuarios != null ?
				new DadosAgropecuariosNFeBO
				{
					Tipo = notaDTO.DadosAgropecuarios.Tipo, 
					GuiaDeTransito = notaDTO.DadosAgropecuarios.GuiaDeTransito != null ?
						new DadosAgropecuariosNFeBO.GuiaDeTransitoBO {
							Numero = notaDTO.DadosAgropecuarios.GuiaDeTransito.Numero,
							Serie = notaDTO.DadosAgropecuarios.GuiaDeTransito.Serie,
							UFDeEmissao = notaDTO.DadosAgropecuarios.GuiaDeTransito.UFDeEmissao,
							Tipo = notaDTO.DadosAgropecuarios.GuiaDeTransito.Tipo
						}
						: null,
					Defensivos = notaDTO.DadosAgropecuarios.Defensivos?
						.Select(d => new DadosAgropecuariosNFeBO.DefensivoBO{CpfDoResponsavel = d.CpfDoResponsavel, NumeroDoReceituario = d.NumeroDoReceituario})
						.ToList()
				}
				: null;
		}
        #endregion 
	}
}
