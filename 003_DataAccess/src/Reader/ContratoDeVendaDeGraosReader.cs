using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public class ContratoDeVendaDeGraosReader : BasicReader
    {
        /// <summary>
        /// A grain sale contract as a note's apportionment shows it: its number, followed by the client's own number
        /// when there is one.
        /// </summary>
        public class Contrato
        {
            public int IdContrato { get; set; }
            public string Descricao { get; set; }
        }

        /// <summary>
        /// The given contracts by number; unknown ids are left out.
        /// </summary>
        public List<Contrato> ListaContratos(IEnumerable<int> idsContratos)
        {
            var ids = idsContratos.Distinct().ToList();
            if (!ids.Any())
            {
                return new List<Contrato>();
            }
            return Db.GetTable<ContratoDeVendaDeGraosEntity>()
                .Where(c => ids.Contains(c.Id))
                .Select(c => new { c.Id, c.Numero, c.NumeroDoContratoDoCliente })
                .ToList()
                .OrderBy(c => c.Numero)
                .Select(c => new Contrato
                {
                    IdContrato = c.Id,
                    Descricao = string.IsNullOrWhiteSpace(c.NumeroDoContratoDoCliente) ? c.Numero : c.Numero + " (" + c.NumeroDoContratoDoCliente + ")"
                })
                .ToList();
        }
    }
}
