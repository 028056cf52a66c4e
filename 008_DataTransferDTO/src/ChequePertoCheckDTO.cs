/*
 * The date, payee name and amount of one cheque; marked [Serializable].
 */
using System;

namespace DataTransfer.DTO
{
    [Serializable]
    public class ChequePertoCheckDTO
    {
        public DateTime Data { get; set; }
        public string NomeDoFavorecido { get; set; }
        public decimal Valor { get; set; }
    }
}
