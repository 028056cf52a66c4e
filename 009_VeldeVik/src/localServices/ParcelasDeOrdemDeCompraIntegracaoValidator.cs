/*
 * Checks a request that replaces the installments of a purchase order and returns the problems it
 * finds as messages. ValidaParcelas stores the request, then runs the general checks, which also
 * load the order, and then the per-installment checks. Both steps append to one shared message
 * list, while fatal problems throw instead. The session user, the minimum-days parameter and the
 * permission flag are loaded on first use and kept in fields for the life of the instance. The
 * returned list belongs to the instance, so messages from earlier calls on the same instance stay
 * in it.
 */
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Compras;
using Domain.interfaces;
using Infra.TypeExtension;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;

namespace VeldeVik.localServices
{
    public class ParcelasDeOrdemDeCompraIntegracaoValidator
    {
        private readonly IRepositorio repositorio;
        /// <summary>
        /// Shared by validaDadosGerais and validaParcelas and returned by reference from
        /// ValidaParcelas. Nothing in the class clears it.
        /// </summary>
        private readonly List<string> erros = new List<string>();

        private ParcelasDeOrdemDeCompraIntegracaoRequestDTO parcelasDTO;
        private OrdemDeCompraBO ordem;
        private UsuarioBO usuario;
        private int? limiteMinDiasVencContasAPagar;
        /// <summary>
        /// Null means not loaded yet. The properties below fill these fields on first read and
        /// reuse them afterwards.
        /// </summary>
        private bool? isPermitirVencimentoInferiorAoLimite;

        private UsuarioBO Usuario
        {
            get
            {
                // Only a null value triggers the query, so a null result is queried again on the
                // next read.
                if (usuario == null)
                {
                    usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();
                }

                return usuario;
            }
        }

        private int LimiteMinDiasVencContasAPagar
        {
            get
            {
                if (limiteMinDiasVencContasAPagar != null)
                {
                    return (int)limiteMinDiasVencContasAPagar;
                }

                limiteMinDiasVencContasAPagar = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("LIMITE_MIN_DIAS_VENC_CONTAS_A_PAGAR");
                return (int)limiteMinDiasVencContasAPagar;
            }
        }

        /// <summary>
        /// Any non-null permission record for the user's profile counts as granted; its content is
        /// not inspected.
        /// </summary>
        private bool IsPermitirVencimentoInferiorAoLimite
        {
            get
            {
                if (isPermitirVencimentoInferiorAoLimite != null)
                {
                    return (bool)isPermitirVencimentoInferiorAoLimite;
                }

                var permPermitirVencimentoInferiorAoLimite = repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(Usuario.IdPerfil, (int)Enumeradores.Funcionalidades.PermitirVencimentoInferiorAoLimiteEmContaAPagar);
                isPermitirVencimentoInferiorAoLimite = permPermitirVencimentoInferiorAoLimite != null;

                return (bool)isPermitirVencimentoInferiorAoLimite;
            }
        }

        public ParcelasDeOrdemDeCompraIntegracaoValidator(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// validaDadosGerais must run first because it loads ordem, which validaParcelas reads for
        /// the order type, net value and stored installments.
        /// </summary>
        public List<string> ValidaParcelas(ParcelasDeOrdemDeCompraIntegracaoRequestDTO parcelasDTO)
        {
            this.parcelasDTO = parcelasDTO;

            validaDadosGerais();
            validaParcelas();

            return erros;
        }

        private void validaDadosGerais()
        {
            // Zero and negative ids get different messages; both stop validation by throwing.
            if (parcelasDTO.IdOrdem == 0)
            {
                throw new Exception("ID da ordem de compra é obrigatório!");
            }

            if (parcelasDTO.IdOrdem < 0)
            {
                throw new Exception($"ID da ordem de compra inválido!");
            }

            ordem = repositorio.OrdensDeCompras.Consulta(parcelasDTO.IdOrdem);
            if (ordem == null)
            {
                throw new Exception($"Ordem de compra não encontrada!");
            }
            ordem.Repositorio = repositorio;

            if (ordem.Situacao == (int)Enumeradores.OrdemDeCompraSituacao.Cancelada)
            {
                throw new Exception($"Ordem de compra cancelada!");
            }

            if (ordem.Situacao == (int)Enumeradores.OrdemDeCompraSituacao.PendenteAprovacao)
            {
                throw new Exception($"Ordem de compra aguardando aprovação!");
            }

            var listaDePermissoes = new List<int>()
            {
                (int)Enumeradores.Funcionalidades.AdicionarPrevisaoDeContasAPagar,
                (int)Enumeradores.Funcionalidades.AlterarPrevisaoDeContasAPagar,
                (int)Enumeradores.Funcionalidades.ExcluirPrevisaoDeContasAPagar,
            };

            // All three permissions are required; getting back fewer records than requested adds a
            // message rather than throwing, so the installment checks still run.
            if (repositorio.PermissoesPorFuncionalidade.ListaPermissoes(Usuario.IdPerfil, listaDePermissoes).Count < listaDePermissoes.Count())
            {
                erros.Add($"Usuário não possui as permissões necessárias para incluir, alterar e excluir previsões de contas a pagar!");
            }
        }

        private void validaParcelas()
        {
            // A null or empty installment list throws, so the loops below always have at least one
            // element.
            if (parcelasDTO.Parcelas == null || !parcelasDTO.Parcelas.Any())
            {
                throw new Exception($"Parcelas não informadas!");
            }

            var numParcelasMaximo = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("NUMERO_MAXIMO_DE_PARCELAS");
            if (parcelasDTO.Parcelas.Count > numParcelasMaximo)
            {
                erros.Add($"O número máximo de parcelas é {numParcelasMaximo}!");
            }

            // One-based position used in every message, so the third element is reported as
            // parcela 3.
            var parcela = 0;
            foreach (var p in parcelasDTO.Parcelas)
            {
                parcela++;
                if (p.Valor <= 0)
                {
                    erros.Add($"Valor não informado para a parcela {parcela}!");
                }

                if (string.IsNullOrWhiteSpace(p.MesDeReferencia))
                {
                    // A blank reference month is accepted unless the order type is exactly
                    // "Serviços recorrentes".
                    if (ordem.TipoDeOrdem == "Serviços recorrentes")
                    {
                        erros.Add($"Mês de referência não informado para a parcela {parcela}!");
                    }
                }
                else
                {
                    // The expected form is six digits, four for the year and two for the month.
                    // For example, "999913" passes this test, its year 9999 is in range, and its
                    // month 13 adds the month error.
                    if (p.MesDeReferencia.Length != 6 || !p.MesDeReferencia.IsNumeric())
                    {
                        erros.Add($"Mês de referência inválido para a parcela {parcela}!");
                    }
                    else
                    {
                        var ano = p.MesDeReferencia.Left(4).ToInt();
                        var mes = p.MesDeReferencia.Right(2).ToInt();
                        // The year must fall inside the SqlDateTime range, years 1753 to 9999.
                        if (ano < SqlDateTime.MinValue.Value.Year || ano > SqlDateTime.MaxValue.Value.Year)
                        {
                            erros.Add($"Ano do mês de referência inválido para a parcela {parcela}!");
                        }
                        else if (mes < 1 || mes > 12)
                        {
                            erros.Add($"Mês do mês de referência inválido para a parcela {parcela}!");
                        }
                    }
                }

                var vencimentoConvertido = p.DataVencimento.ToDateTime();
                // A null conversion is reported as a missing due date, and the remaining date
                // checks for that installment are skipped.
                if (vencimentoConvertido == null)
                {
                    erros.Add($"Vencimento da parcela {parcela} não informado!");
                }
                else if ((SqlDateTime)vencimentoConvertido.Value <= SqlDateTime.MinValue || (SqlDateTime)vencimentoConvertido.Value >= SqlDateTime.MaxValue)
                {
                    // The SqlDateTime bounds themselves are rejected, because the comparison above
                    // uses <= and >=.
                    erros.Add($"Vencimento da parcela {parcela} inválido!");
                }
                else if (vencimentoConvertido < DateTime.Today)
                {
                    // Only dates before today fail; an installment due today passes.
                    erros.Add($"Parcela {parcela} já está vencida!");
                }
            }

            // Only neighbouring pairs in which both dates convert are compared. The first
            // out-of-order pair adds a single message and ends the loop.
            for (int i = 1; i < parcelasDTO.Parcelas.Count; i++)
            {
                var vencimento = parcelasDTO.Parcelas[i].DataVencimento.ToDateTime();
                var vencimentoAnterior = parcelasDTO.Parcelas[i - 1].DataVencimento.ToDateTime();
                if (vencimento != null && vencimentoAnterior != null && vencimento < vencimentoAnterior)
                {
                    erros.Add("Os vencimentos das parcelas estão fora da ordem cronológica!");
                    break;
                }
            }

            // The sum must equal the order's net value exactly; no rounding tolerance is applied.
            if (parcelasDTO.Parcelas.Sum(c => c.Valor) != ordem.ValorLiquido)
            {
                erros.Add("O valor total das parcelas difere do valor da ordem!");
            }

            if (!isVencimentosAcimaDoMinimo())
            {
                erros.Add($"O valor total das parcelas com vencimento abaixo do limite mínimo de {LimiteMinDiasVencContasAPagar} dias é maior que o valor total das parcelas com vencimento abaixo do limite mínimo da versão original das parcelas!");
            }
        }

        /// <summary>
        /// Tests a single due date. It is true when the limit is zero or the user holds the
        /// permission; otherwise the date must be on or after today plus the limit, so with a limit
        /// of 5 the date must be at least five days ahead.
        /// </summary>
        private bool isVencimentoAcimaDoMinimo(DateTime dataDeVencimento)
        {
            if (LimiteMinDiasVencContasAPagar == 0)
            {
                return true;
            }

            if (IsPermitirVencimentoInferiorAoLimite)
            {
                return true;
            }

            var dtBase = DateTime.Today.AddDays(LimiteMinDiasVencContasAPagar);
            return dataDeVencimento >= dtBase;
        }

        /// <summary>
        /// The limit is read before the permission, so the permission query only runs when the
        /// limit is non-zero.
        /// </summary>
        private bool isVencimentosAcimaDoMinimo()
        {
            if (LimiteMinDiasVencContasAPagar == 0)
            {
                return true;
            }

            if (IsPermitirVencimentoInferiorAoLimite)
            {
                return true;
            }

            var dataLimite = DateTime.Today.AddDays(LimiteMinDiasVencContasAPagar);
            // Compares the total due before today plus the limit in the order's stored
            // installments with the same total in the new ones. With a limit of 10 and a stored
            // total of 100 inside that window, a new total of 80 passes and 150 fails.
            var somaVencimentosAnteriores = ordem.Parcelas.Where(p => p.DataVencimento < dataLimite).Sum(p => p.Valor);
            var somaVencimentosNovos = parcelasDTO.Parcelas.Where(p => p.DataVencimentoConvertida < dataLimite).Sum(p => p.Valor);

            return somaVencimentosNovos <= somaVencimentosAnteriores;
        }
    }
}
