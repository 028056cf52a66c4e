using System.Collections.Generic;
using System.Linq;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;
using Infra.TypeExtension;

namespace Domain.IRPF
{
    /// <summary>
    /// Keeps the IRPF entries of accounting entries: each entry's partidas on accounts tied to an
    /// IRPF account become the IRPF entry's partidas.
    /// </summary>
    public class LancamentoIRPFService
    {
        private readonly IRepositorio repositorio;

        public LancamentoIRPFService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// With IRPF active, replaces the IRPF entries of each accounting entry dated after the
        /// IRPF closing date (the entries must already have their Ids); an entry with no partida on
        /// an IRPF-tied account gets none. Entries of a closed period are left as they are. The
        /// changes are submitted.
        /// </summary>
        public void AtualizaLancamentoIRPF(List<LancamentoContabilBO> lancamentos)
        {
            if (lancamentos == null || !lancamentos.Any() || !repositorio.ParametrosDeSistema.IsIrpfAtivado)
                return;
            var dataDeEncerramento = repositorio.ParametrosDeSistema.DataDeEncerramentoIrpf;
            foreach (var lancamento in lancamentos.Where(l => l.DataReferencia > dataDeEncerramento))
            {
                repositorio.LancamentosIRPF.ExcluiLancamentoDaOrigem(lancamento.Id);
                var lancamentoIRPF = Gera(lancamento);
                if (lancamentoIRPF != null)
                    repositorio.LancamentosIRPF.Salva(lancamentoIRPF);
            }
            repositorio.SubmitChanges();
        }

        /// <summary>
        /// The IRPF entry of one accounting entry, valued at the larger side of its IRPF partidas;
        /// null when none of its accounts is tied to an IRPF account.
        /// </summary>
        public LancamentoIRPFBO Gera(LancamentoContabilBO lancamento)
        {
            var lancamentoIRPF = new LancamentoIRPFBO(repositorio)
            {
                DataReferencia = lancamento.DataReferencia.Value,
                Historico = lancamento.Historico.Truncate(150),
                IdEmpresa = lancamento.IdEmpresa,
                IdOrigem = lancamento.Id,
                NumeroDocumento = lancamento.NumeroDocumento
            };
            foreach (var partida in lancamento.Partidas)
            {
                var conta = repositorio.ContasContabeis.ConsultaConta(partida.IdContaContabil);
                if (conta?.IdContaIRPF == null)
                    continue;
                lancamentoIRPF.AdicionaPartida(new LancamentoIRPFBO.Partida
                {
                    IdContaIRPF = conta.IdContaIRPF.Value,
                    IdClienteFornecedor = partida.IdClienteFornecedor,
                    IdImovelRural = partida.IdImovelRural,
                    Historico = (partida.Historico ?? lancamento.Historico).Truncate(150),
                    IdLancamentoProvisao = lancamento.Id,
                    IdPartidaProvisao = partida.Id,
                    ValorDebito = partida.ValorDebito,
                    ValorCredito = partida.ValorCredito
                });
            }
            if (!lancamentoIRPF.Partidas.Any())
                return null;
            lancamentoIRPF.Valor = System.Math.Max(lancamentoIRPF.Debitos.Sum(p => p.ValorDebito.Value),
                                                   lancamentoIRPF.Creditos.Sum(p => p.ValorCredito.Value));
            return lancamentoIRPF;
        }
    }
}
