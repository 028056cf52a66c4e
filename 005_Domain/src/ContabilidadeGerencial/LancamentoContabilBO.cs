/*
 * Keeps a management accounting entry as a header plus a list of partidas and keeps the two tied
 * together. AdicionaPartida stamps a partida with the entry's Id and repository and subscribes it
 * to the entry's PropertyChanged, and removePartida unsubscribes it again. ConsolidaPartidas and
 * AjustaDebitos/AjustaCreditos reshape the partidas, merging duplicate lines and scaling values to
 * a target total. Atualiza loads header and partidas from a DTO, and AsLancamentoContabilDTO
 * produces one back. Valida gathers every rule it breaks into one exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Domain.Administracao;

namespace Domain.ContabilidadeGerencial
{
    /// <summary>
    /// Management accounting entry: a header (company, agricultural year, date, history, origin
    /// document) and its partidas, each one a debit or a credit on an account. An entry closes when
    /// its debits and credits add up to the same amount. Each partida follows the entry's Id and
    /// repository through PropertyChanged.
    /// </summary>
    public class LancamentoContabilBO : BasicBO
    {
        /// <summary>
        /// Backing fields of the header. Each property setter compares the new value with its field
        /// and raises PropertyChanged only when the value really changes.
        /// </summary>
        private int idEmpresa;
        private int idAnoAgricola;
        private DateTime? dataReferencia;
        private string historico;
        private string numeroDocumento;
        private string origem;
        private int idOrigem;
        private decimal? valor;
        private decimal? quantidadeTotal;
        private bool isPrevisao;
        private bool isTransferenciaDeSaldo;
        private int? idUsuario;

        public int IdEmpresa
        {
            get { return idEmpresa; }
            set
            {
                if (idEmpresa == value) return;
                idEmpresa = value;
                // Partidas subscribed through AdicionaPartida receive this notification too, but
                // LancamentoChanged acts only on Id and Repositorio, so header changes such as
                // this one do not reach them.
                OnPropertyChanged(nameof(IdEmpresa));
            }
        }

        public int IdAnoAgricola
        {
            get { return idAnoAgricola; }
            set
            {
                if (idAnoAgricola == value) return;
                idAnoAgricola = value;
                OnPropertyChanged(nameof(IdAnoAgricola));
            }
        }

        public DateTime? DataReferencia
        {
            get { return dataReferencia; }
            set
            {
                // Nullable.Equals treats two nulls as equal, so assigning null over null raises
                // nothing.
                if (Nullable.Equals(dataReferencia, value)) return;
                dataReferencia = value;
                OnPropertyChanged(nameof(DataReferencia));
            }
        }

        public string Historico
        {
            get { return historico; }
            set
            {
                // string.Equals is ordinal and accepts nulls, so a change in letter case still
                // counts as a change.
                if (string.Equals(historico, value)) return;
                historico = value;
                OnPropertyChanged(nameof(Historico));
            }
        }

        public string NumeroDocumento
        {
            get { return numeroDocumento; }
            set
            {
                if (string.Equals(numeroDocumento, value)) return;
                numeroDocumento = value;
                OnPropertyChanged(nameof(NumeroDocumento));
            }
        }

        public string Origem
        {
            get { return origem; }
            set
            {
                if (string.Equals(origem, value)) return;
                origem = value;
                OnPropertyChanged(nameof(Origem));
            }
        }

        public int IdOrigem
        {
            get { return idOrigem; }
            set
            {
                if (idOrigem == value) return;
                idOrigem = value;
                OnPropertyChanged(nameof(IdOrigem));
            }
        }

        public decimal? Valor
        {
            get { return valor; }
            set
            {
                if (Nullable.Equals(valor, value)) return;
                valor = value;
                OnPropertyChanged(nameof(Valor));
            }
        }

        public decimal? QuantidadeTotal
        {
            get { return quantidadeTotal; }
            set
            {
                if (Nullable.Equals(quantidadeTotal, value)) return;
                quantidadeTotal = value;
                OnPropertyChanged(nameof(QuantidadeTotal));
            }
        }

        public bool IsPrevisao
        {
            get { return isPrevisao; }
            set
            {
                if (isPrevisao == value) return;
                isPrevisao = value;
                OnPropertyChanged(nameof(IsPrevisao));
            }
        }

        public bool IsTransferenciaDeSaldo
        {
            get { return isTransferenciaDeSaldo; }
            set
            {
                if (isTransferenciaDeSaldo == value) return;
                isTransferenciaDeSaldo = value;
                OnPropertyChanged(nameof(IsTransferenciaDeSaldo));
            }
        }

        public int? IdUsuario
        {
            get { return idUsuario; }
            set
            {
                if (Nullable.Equals(idUsuario, value)) return;
                idUsuario = value;
                OnPropertyChanged(nameof(IdUsuario));
            }
        }

        /// <summary>
        /// Partidas added straight to this list skip AdicionaPartida, so they get neither the
        /// entry's Id nor later Id and Repositorio notifications. Add them through AdicionaPartida.
        /// </summary>
        public List<Partida> Partidas { get; } = new List<Partida>();

        /// <summary>
        /// A partida counts as a debit whenever ValorDebito has a value, zero included. A partida
        /// carrying both values appears in both Debitos and Creditos. Both lists are fresh copies
        /// on each read.
        /// </summary>
        public List<Partida> Debitos => Partidas.Where(p => p.ValorDebito.HasValue).ToList();

        public List<Partida> Creditos => Partidas.Where(p => p.ValorCredito.HasValue).ToList();

        /// <summary>
        /// Null values count as zero in the totals, so a credit-only partida adds nothing to
        /// TotalDebitos.
        /// </summary>
        public decimal TotalDebitos => Partidas.Sum(p => p.ValorDebito ?? 0m);

        public decimal TotalCreditos => Partidas.Sum(p => p.ValorCredito ?? 0m);

        /// <summary>
        /// Copies the entry's Id onto the partida and subscribes it to later changes of the entry;
        /// a partida that already has a repository keeps it.
        /// </summary>
        public void AdicionaPartida(Partida partida)
        {
            // The Id is copied as it is now. If the entry is saved later, the partida picks up the
            // new Id through LancamentoChanged.
            partida.IdLancamento = Id;
            partida.Repositorio = partida.Repositorio ?? repositorio;
            // This subscription is what lets the partida follow the entry, and removePartida
            // undoes it.
            this.PropertyChanged += partida.LancamentoChanged;
            this.Partidas.Add(partida);
        }

        private void removePartida(Partida partida)
        {
            // Unsubscribing before removal stops a removed partida from still following the
            // entry's Id and repository.
            this.PropertyChanged -= partida.LancamentoChanged;
            this.Partidas.Remove(partida);
        }

        /// <summary>
        /// Merges the partidas of the same side that post to the same account with the same cost
        /// centre, business unit, client, rural property, link and history, summing values and
        /// quantities. The first partida of each group keeps the sum; the others are removed.
        /// </summary>
        public void ConsolidaPartidas()
        {
            // Debits are merged before credits. Each call groups over a snapshot list taken at
            // that moment.
            consolida(Debitos, p => p.ValorDebito, (p, v) => p.ValorDebito = v);
            consolida(Creditos, p => p.ValorCredito, (p, v) => p.ValorCredito = v);
        }

        /// <summary>
        /// Same as ConsolidaPartidas for the debits only; the credits are left as they are.
        /// </summary>
        public void ConsolidaDebitos()
        {
            consolida(Debitos, p => p.ValorDebito, (p, v) => p.ValorDebito = v);
        }

        private void consolida(List<Partida> partidas, Func<Partida, decimal?> valor, Action<Partida, decimal?> atribui)
        {
            // The anonymous-type key compares all eight members by value, the history string
            // included, so two partidas that differ only in Historico stay apart. Groups of one
            // are filtered out and left untouched.
            var grupos = partidas.GroupBy(p => new
            {
                p.IdContaContabil,
                p.IdCentroDeCustos,
                p.IdUnidadeDeNegocios,
                p.IdClienteFornecedor,
                p.IdImovelRural,
                p.TipoDeVinculo,
                p.IdVinculo,
                p.Historico
            }).Where(g => g.Count() > 1).ToList();

            foreach (var grupo in grupos)
            {
                // The first partida in list order survives and takes the sum.
                Partida primeira = grupo.First();
                // Null values add as zero. For example, debits 10, 15 and 5 on the same key leave
                // one debit of 30.
                atribui(primeira, grupo.Sum(p => valor(p) ?? 0m));
                // The quantity stays null only when no partida in the group had one; otherwise
                // nulls count as zero, so 2, null and 3 give 5.
                primeira.Quantidade = grupo.Any(p => p.Quantidade.HasValue) ? grupo.Sum(p => p.Quantidade ?? 0m) : (decimal?)null;
                // The group is copied before removal because removePartida changes Partidas.
                foreach (Partida outra in grupo.Skip(1).ToList())
                {
                    removePartida(outra);
                }
            }
        }

        /// <summary>
        /// Scales the debits so that they add up to valor, each rounded to two decimal places; the
        /// cents left by rounding go to the largest debit. For example, debits of 33.33, 33.33 and
        /// 33.33 adjusted to 100.00 become 33.34, 33.33 and 33.33. Nothing changes when the debits
        /// add up to zero.
        /// </summary>
        public void AjustaDebitos(decimal valor)
        {
            // Debitos holds only partidas whose ValorDebito has a value, so .Value does not throw
            // here.
            ajusta(Debitos, p => p.ValorDebito.Value, (p, v) => p.ValorDebito = v, valor);
        }

        /// <summary>
        /// Same as AjustaDebitos for the credits.
        /// </summary>
        public void AjustaCreditos(decimal valor)
        {
            ajusta(Creditos, p => p.ValorCredito.Value, (p, v) => p.ValorCredito = v, valor);
        }

        private static void ajusta(List<Partida> partidas, Func<Partida, decimal> valor, Action<Partida, decimal?> atribui, decimal total)
        {
            // atual is the current sum of the side being adjusted.
            decimal atual = partidas.Sum(valor);
            // A zero sum would divide by zero below. This also happens when positive and negative
            // values cancel out, and then the partidas keep their values.
            if (atual == 0m)
            {
                return;
            }
            foreach (Partida partida in partidas)
            {
                // Each value is scaled by total/atual and rounded with decimal.Round's default,
                // which rounds halves to even. Example: 33.33 × 100 / 99.99 = 33.3333… gives
                // 33.33.
                atribui(partida, decimal.Round(valor(partida) * total / atual, 2));
            }
            // The difference is read back after rounding. In the example, 100 − 99.99 leaves 0.01.
            decimal diferenca = total - partidas.Sum(valor);
            if (diferenca != 0m)
            {
                // The largest absolute value takes the difference. OrderByDescending keeps list
                // order on ties, so the first of the three equal 33.33 lines becomes 33.34.
                Partida maior = partidas.OrderByDescending(p => Math.Abs(valor(p))).First();
                atribui(maior, valor(maior) + diferenca);
            }
        }

        /// <summary>
        /// Removes the partidas whose debit and credit are both empty or zero.
        /// </summary>
        public void RemovePartidasZeradas()
        {
            // The matching partidas are copied to a list first, since removePartida changes
            // Partidas while the loop runs.
            foreach (Partida partida in Partidas.Where(p => (p.ValorDebito ?? 0m) == 0m && (p.ValorCredito ?? 0m) == 0m).ToList())
            {
                removePartida(partida);
            }
        }

        /// <summary>
        /// Records the session user as the one who last changed the entry; with no user the entry
        /// keeps no user.
        /// </summary>
        public void AtribuiUsuarioDaSessao(UsuarioBO usuario)
        {
            // A null user clears IdUsuario instead of keeping the previous one.
            IdUsuario = usuario?.Id;
        }

        private AnoAgricolaBO anoAgricola;

        /// <summary>
        /// The entry's agricultural year, read through the repository (null without one).
        /// </summary>
        public AnoAgricolaBO AnoAgricola
        {
            get
            {
                // The year is read again whenever IdAnoAgricola no longer matches the cached one.
                // With no repository, the cached value (or null) is returned as it is.
                if ((anoAgricola == null || anoAgricola.Id != IdAnoAgricola) && repositorio != null)
                    anoAgricola = repositorio.AnosAgricolas.ConsultaAno(IdAnoAgricola);
                return anoAgricola;
            }
        }

        /// <summary>
        /// The entry as the screens show it.
        /// </summary>
        public DataTransfer.DTO.LancamentoContabilDTO AsLancamentoContabilDTO => new DataTransfer.DTO.LancamentoContabilDTO
        {
            Id = Id,
            IdEmpresa = IdEmpresa,
            IdAnoAgricola = IdAnoAgricola,
            DataReferencia = DataReferencia,
            Historico = Historico,
            NumeroDocumento = NumeroDocumento,
            Origem = Origem,
            IdOrigem = IdOrigem,
            Valor = Valor,
            Partidas = Partidas.Select(p => new DataTransfer.DTO.LancamentoContabilDTO.Partida
            {
                Id = p.Id,
                IdContaContabil = p.IdContaContabil,
                IdCentroDeCustos = p.IdCentroDeCustos,
                IdUnidadeDeNegocios = p.IdUnidadeDeNegocios,
                IdClienteFornecedor = p.IdClienteFornecedor,
                IdImovelRural = p.IdImovelRural,
                TipoDeVinculo = p.TipoDeVinculo,
                IdVinculo = p.IdVinculo,
                Historico = p.Historico,
                Quantidade = p.Quantidade,
                ValorDebito = p.ValorDebito,
                ValorCredito = p.ValorCredito
            }).ToList()
        };

        /// <summary>
        /// Takes the header and the partidas of the client's entry (its partidas replace any the
        /// entry had) and records the session's user.
        /// </summary>
        public void Atualiza(DataTransfer.DTO.LancamentoContabilDTO lancamentoDTO)
        {
            // A null DTO throws before anything on the entry changes.
            if (lancamentoDTO == null)
                throw new Exception("Lançamento contábil não informado!");
            IdEmpresa = lancamentoDTO.IdEmpresa;
            IdAnoAgricola = lancamentoDTO.IdAnoAgricola;
            DataReferencia = lancamentoDTO.DataReferencia;
            Historico = lancamentoDTO.Historico;
            NumeroDocumento = lancamentoDTO.NumeroDocumento;
            Origem = lancamentoDTO.Origem;
            IdOrigem = lancamentoDTO.IdOrigem;
            Valor = lancamentoDTO.Valor;
            // The old partidas are unsubscribed and removed through a copy of the list. The new
            // ones are then built without the DTO's partida Id and added through AdicionaPartida,
            // so each gets the entry's Id and repository.
            foreach (Partida partida in Partidas.ToList())
                removePartida(partida);
            // A null partida list in the DTO leaves the entry with no partidas.
            foreach (var partidaDTO in lancamentoDTO.Partidas ?? new List<DataTransfer.DTO.LancamentoContabilDTO.Partida>())
                AdicionaPartida(new Partida
                {
                    IdContaContabil = partidaDTO.IdContaContabil,
                    IdCentroDeCustos = partidaDTO.IdCentroDeCustos,
                    IdUnidadeDeNegocios = partidaDTO.IdUnidadeDeNegocios,
                    IdClienteFornecedor = partidaDTO.IdClienteFornecedor,
                    IdImovelRural = partidaDTO.IdImovelRural,
                    TipoDeVinculo = partidaDTO.TipoDeVinculo,
                    IdVinculo = partidaDTO.IdVinculo,
                    Historico = partidaDTO.Historico,
                    Quantidade = partidaDTO.Quantidade,
                    ValorDebito = partidaDTO.ValorDebito,
                    ValorCredito = partidaDTO.ValorCredito
                });
            // Without a repository, no user is looked up and IdUsuario becomes null.
            AtribuiUsuarioDaSessao(repositorio?.Usuarios.ConsultaUsuarioDaSessao());
        }

        /// <summary>
        /// Throws when the entry's agricultural year is not registered; it needs a repository.
        /// </summary>
        public void ValidaAnoAgricola()
        {
            if (this.repositorio.AnosAgricolas.ConsultaAno(this.IdAnoAgricola) == null)
            {
                throw new Exception(string.Format("Ano agrícola {0} do lançamento não encontrado!", this.IdAnoAgricola));
            }
        }

        /// <summary>
        /// Runs every check and throws one exception listing all errors, one per line: the header
        /// must be complete, every partida must post one positive value to an account, and the
        /// debits must add up to the credits. The agricultural year is looked up only when there
        /// is a repository.
        /// </summary>
        public void Valida()
        {
            // Errors are collected rather than thrown one at a time, so the user sees every
            // problem at once.
            StringBuilder erros = new StringBuilder();

            if (!DataReferencia.HasValue)
                erros.AppendLine("Data de referência do lançamento não informada!");
            if (IdEmpresa == 0)
                erros.AppendLine("Empresa do lançamento não informada!");
            // The repository lookup runs only for a nonzero year, so a missing year is never
            // reported twice.
            if (IdAnoAgricola == 0)
                erros.AppendLine("Ano agrícola do lançamento não informado!");
            else if (this.repositorio != null && this.repositorio.AnosAgricolas.ConsultaAno(IdAnoAgricola) == null)
                erros.AppendLine(string.Format("Ano agrícola {0} do lançamento não encontrado!", IdAnoAgricola));
            if (string.IsNullOrWhiteSpace(Historico))
                erros.AppendLine("Histórico do lançamento não informado!");
            if (string.IsNullOrWhiteSpace(Origem))
                erros.AppendLine("Origem do lançamento não informada!");

            // An entry needs at least one debit and one credit, even when both totals are zero.
            if (!Debitos.Any() || !Creditos.Any())
                erros.AppendLine("O lançamento precisa de partidas a débito e a crédito!");

            foreach (Partida partida in Partidas)
            {
                if (partida.IdContaContabil == 0)
                    erros.AppendLine("Partida sem conta contábil!");
                // A partida must carry exactly one side. Having both values and having neither are
                // reported differently.
                if (partida.ValorDebito.HasValue && partida.ValorCredito.HasValue)
                    erros.AppendLine(string.Format("A partida da conta {0} tem débito e crédito!", partida.IdContaContabil));
                else if (!partida.ValorDebito.HasValue && !partida.ValorCredito.HasValue)
                    erros.AppendLine(string.Format("A partida da conta {0} não tem valor!", partida.IdContaContabil));
                // Lifted comparisons on null give false, so an empty side never counts as
                // negative.
                if (partida.ValorDebito < 0m || partida.ValorCredito < 0m)
                    erros.AppendLine(string.Format("A partida da conta {0} tem valor negativo!", partida.IdContaContabil));
            }

            // Totals are rounded to cents before comparison. Debits of 100.004 and credits of
            // 100.00 both round to 100.00, and the entry closes.
            decimal debitos = decimal.Round(TotalDebitos, 2);
            decimal creditos = decimal.Round(TotalCreditos, 2);
            if (debitos != creditos)
                erros.AppendLine(string.Format("O lançamento não fecha: débitos {0:#,##0.00} e créditos {1:#,##0.00}!", debitos, creditos));

            // All messages go into one exception, one per line.
            if (erros.Length > 0) throw new Exception(erros.ToString());
        }

        /// <summary>
        /// One line of an entry: a debit or a credit on an account, optionally with a cost centre,
        /// business unit, client or supplier, rural property and a link to another record.
        /// </summary>
        public class Partida : BasicBO
        {
                /// <summary>
                /// Backing fields of the partida. As in the entry, each setter raises
                /// PropertyChanged only when its value really changes.
                /// </summary>
                private int idLancamento;
                private int idContaContabil;
                private int? idCentroDeCustos;
                private int? idUnidadeDeNegocios;
                private int? idClienteFornecedor;
                private int? idImovelRural;
                private string tipoDeVinculo;
                private int? idVinculo;
                private string historico;
                private decimal? quantidade;
                private decimal? valorDebito;
                private decimal? valorCredito;

                public int IdLancamento
                {
                    get { return idLancamento; }
                    set
                    {
                        // A change here is announced on the partida's own PropertyChanged, not the
                        // entry's.
                        if (idLancamento == value) return;
                        idLancamento = value;
                        OnPropertyChanged(nameof(IdLancamento));
                    }
                }

                public int IdContaContabil
                {
                    get { return idContaContabil; }
                    set
                    {
                        if (idContaContabil == value) return;
                        idContaContabil = value;
                        OnPropertyChanged(nameof(IdContaContabil));
                    }
                }

                public int? IdCentroDeCustos
                {
                    get { return idCentroDeCustos; }
                    set
                    {
                        if (Nullable.Equals(idCentroDeCustos, value)) return;
                        idCentroDeCustos = value;
                        OnPropertyChanged(nameof(IdCentroDeCustos));
                    }
                }

                public int? IdUnidadeDeNegocios
                {
                    get { return idUnidadeDeNegocios; }
                    set
                    {
                        if (Nullable.Equals(idUnidadeDeNegocios, value)) return;
                        idUnidadeDeNegocios = value;
                        OnPropertyChanged(nameof(IdUnidadeDeNegocios));
                    }
                }

                public int? IdClienteFornecedor
                {
                    get { return idClienteFornecedor; }
                    set
                    {
                        if (Nullable.Equals(idClienteFornecedor, value)) return;
                        idClienteFornecedor = value;
                        OnPropertyChanged(nameof(IdClienteFornecedor));
                    }
                }

                public int? IdImovelRural
                {
                    get { return idImovelRural; }
                    set
                    {
                        if (Nullable.Equals(idImovelRural, value)) return;
                        idImovelRural = value;
                        OnPropertyChanged(nameof(IdImovelRural));
                    }
                }

                public string TipoDeVinculo
                {
                    get { return tipoDeVinculo; }
                    set
                    {
                        if (string.Equals(tipoDeVinculo, value)) return;
                        tipoDeVinculo = value;
                        OnPropertyChanged(nameof(TipoDeVinculo));
                    }
                }

                public int? IdVinculo
                {
                    get { return idVinculo; }
                    set
                    {
                        if (Nullable.Equals(idVinculo, value)) return;
                        idVinculo = value;
                        OnPropertyChanged(nameof(IdVinculo));
                    }
                }

                public string Historico
                {
                    get { return historico; }
                    set
                    {
                        if (string.Equals(historico, value)) return;
                        historico = value;
                        OnPropertyChanged(nameof(Historico));
                    }
                }

                public decimal? Quantidade
                {
                    get { return quantidade; }
                    set
                    {
                        if (Nullable.Equals(quantidade, value)) return;
                        quantidade = value;
                        OnPropertyChanged(nameof(Quantidade));
                    }
                }

                public decimal? ValorDebito
                {
                    get { return valorDebito; }
                    set
                    {
                        // ValorDebito and ValorCredito accept null, zero and negative values. The
                        // rules on them are checked only by the entry's Valida.
                        if (Nullable.Equals(valorDebito, value)) return;
                        valorDebito = value;
                        OnPropertyChanged(nameof(ValorDebito));
                    }
                }

                public decimal? ValorCredito
                {
                    get { return valorCredito; }
                    set
                    {
                        if (Nullable.Equals(valorCredito, value)) return;
                        valorCredito = value;
                        OnPropertyChanged(nameof(ValorCredito));
                    }
                }

            /// <summary>
            /// Follows the entry it was added to: its new Id (given at submit) and repository.
            /// </summary>
            public void LancamentoChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only the Id and Repositorio notifications matter here. Every other property name
                // raised by the entry is ignored.
                switch (e.PropertyName)
                {
                    case "Id":
                        // The sender is the entry the partida was added to, because only
                        // AdicionaPartida subscribes this handler.
                        IdLancamento = (sender as LancamentoContabilBO).Id;
                        break;
                    case "Repositorio":
                        // The repository is assigned to the field directly, so the partida itself
                        // raises no change notification for it.
                        repositorio = (sender as LancamentoContabilBO).Repositorio;
                        break;
                }
            }
        }
    }
}
