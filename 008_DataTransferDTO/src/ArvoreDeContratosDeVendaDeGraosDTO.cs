/*
 * Holds grain sale contracts as a four-level tree: crop years contain stock items, stock items
 * contain clients, and clients contain contracts. Only replacing the top-level list calls
 * OnEntityPropertyChanged; the nested classes are plain containers, so edits inside them raise
 * nothing.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class ArvoreDeContratosDeVendaDeGraosDTO : DTOBase<ArvoreDeContratosDeVendaDeGraosDTO>
    {
        List<AnoAgricola> _anosAgricolas;

        public List<AnoAgricola> AnosAgricolas
        {
            get { return _anosAgricolas; }
            set
            {
                // For lists, static Equals compares references, so assigning the same instance
                // skips notification, while a different list with identical contents still
                // notifies.
                if (Equals(_anosAgricolas, value)) return;
                _anosAgricolas = value;
                OnEntityPropertyChanged(p => p.AnosAgricolas);
            }
        }

        public class AnoAgricola
        {
            public int IdAnoAgricola { get; set; }
            public string Nome { get; set; }
            public List<ItemDeEstoque> ItensDeEstoque { get; set; }
        }

        public class ItemDeEstoque
        {
            public int IdItemDeEstoque { get; set; }
            public string Nome { get; set; }
            public List<Cliente> Clientes { get; set; }
        }

        public class Cliente
        {
            public int IdCliente { get; set; }
            public string Nome { get; set; }
            public List<Contrato> Contratos { get; set; }
        }

        public class Contrato
        {
            public int IdContrato { get; set; }
            public string Numero { get; set; }
            public int QuantidadeNegociada { get; set; }
        }
    }
}
