using System;

namespace Domain.Compras
{
    /// <summary>
    /// How far the SEFAZ document distribution has been read for a recipient: the last NSU, a
    /// 15-digit zero-padded number.
    /// </summary>
    public class ControleNsuBO : BasicBO
    {
        private string cnpjCpfDestinatario;
        private string ultimoNsu;

        public string CnpjCpfDestinatario
        {
            get => cnpjCpfDestinatario;
            set
            {
                if (string.Equals(cnpjCpfDestinatario, value, StringComparison.Ordinal))
                {
                    return;
                }
                cnpjCpfDestinatario = value;
                OnPropertyChanged(nameof(CnpjCpfDestinatario));
            }
        }

        public string UltimoNsu
        {
            get => ultimoNsu;
            set
            {
                if (string.Equals(ultimoNsu, value, StringComparison.Ordinal))
                {
                    return;
                }
                ultimoNsu = value;
                OnPropertyChanged(nameof(UltimoNsu));
            }
        }
    }
}
