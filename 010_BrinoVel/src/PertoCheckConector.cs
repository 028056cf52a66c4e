/*
 * Sends the LotePertoCheckDTO batch to an external process through PipeService and rethrows, as a
 * plain Exception, any exception sent back.
 */
using System;
using DataTransfer.DTO;

namespace BrinoVel
{
    public class PertoCheckConector
    {
        public void Imprime(LotePertoCheckDTO lote)
        {
            PipeService pipeService = new PipeService();

            Mensagem mensagemRetorno = new Mensagem { Operacao = Operacoes.ImpressaoNaPertoCheck, LotePertoCheck = lote };

            object resultado = pipeService.SendMessage(mensagemRetorno);
            if (resultado is Exception)
                throw new Exception((resultado as Exception).Message);
        }
    }
}
