/*
 * String constants for the Status field of update entries; RemoveAbastecimentoDaFila sends
 * Pendente.
 */
namespace BRANELORSmartClient
{
    public class StatusAbastecimento
    {
        public const string Sucesso = "SUCESSO";
        public const string Erro = "ERRO";
        public const string Pendente = "PENDENTE";
        public const string Revertido = "REVERTIDO";
    }
}
