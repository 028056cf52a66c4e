/*
 * Handles herd movements: read by id or by transfer id, saved and deleted one at a time. Two calls
 * work per lot: a bool existence check and ValidaSaldoDoLote, which returns nothing.
 */
using System.Collections.Generic;
using Domain.Pecuaria;

namespace Domain.interfaces
{
    public interface IMovimentoDeRebanhoRepository
    {
        MovimentoDeRebanhoBO Consulta(int idMovimento);

        List<MovimentoDeRebanhoBO> ListaMovimentosDaTransferencia(int idTransferencia);

        bool ExistemMovimentosDoLote(int idLote);

        void Salva(MovimentoDeRebanhoBO movimento);

        void Exclui(int idMovimento);

        void ValidaSaldoDoLote(int idLote);
    }
}
