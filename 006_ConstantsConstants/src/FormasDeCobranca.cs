/*
 * Holds fixed Portuguese display labels for payment methods as string constants and exposes all
 * fourteen of them, in declaration order, through one list property.
 */
using System.Collections.Generic;

namespace Constants.Constants
{
    public class FormasDeCobranca
    {
        /// <summary>
        /// These are const fields, so their text is copied into calling assemblies at compile time,
        /// and changing a value needs those callers rebuilt.
        /// </summary>
        public const string NaoEspecificado = "Não especificado";
        public const string Adiantamento = "Adiantamento";
        public const string Boleto = "Boleto";
        /// <summary>
        /// The stored text is abbreviated, so any comparison must use this exact short form.
        /// </summary>
        public const string BoletoComInstrucaoDeCartorio = "Boleto instr. cart.";
        public const string CartaoDeCredito = "Cartão de crédito";
        public const string CartaoDeDebito = "Cartão de débito";
        public const string Cheque = "Cheque";
        public const string Deposito = "Depósito";
        public const string Pix = "Pix";
        public const string DebitoEmConta = "Débito em conta";
        public const string Dinheiro = "Dinheiro";
        public const string EncontroDeContas = "Encontro de contas";
        public const string Permuta = "Permuta";
        public const string PagamentoDireto = "Pagamento direto";

        /// <summary>
        /// Each get builds a new list, so a caller that adds or removes entries changes only its
        /// own copy.
        /// </summary>
        public static List<string> Opcoes
        { 
            get
            {
                // A new constant appears here only if it is also added to this list.
                var strings = new List<string>() {
                    NaoEspecificado,
                    Adiantamento,
                    Boleto, 
                    BoletoComInstrucaoDeCartorio,
                    CartaoDeCredito,
                    CartaoDeDebito,
                    Cheque,
                    Deposito,
                    Pix,
                    DebitoEmConta,
                    Dinheiro,
                    EncontroDeContas,
                    Permuta,
                    PagamentoDireto
                };

                return strings;
            }
        }       
    }
}
