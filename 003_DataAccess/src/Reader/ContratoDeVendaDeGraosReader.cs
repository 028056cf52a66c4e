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

        /// <summary>
        /// The contracts of a client with a company for a crop year and product.
        /// </summary>
        public List<Contrato> ListaContratos(int idEmpresa, int idCliente, int idAnoAgricola, int idItemDeEstoque)
        {
            return ListaContratos(Db.GetTable<ContratoDeVendaDeGraosEntity>()
                .Where(c => c.IdEmpresa == idEmpresa && c.IdCliente == idCliente && c.IdAnoAgricola == idAnoAgricola && c.IdItemDeEstoque == idItemDeEstoque)
                .Select(c => c.Id).ToList());
        }

        /// <summary>
        /// The contracts of a client for a crop year and product whose delivery is authorised.
        /// </summary>
        public List<Contrato> ListaContratosComEntregaAutorizada(int idItemDeEstoque, int idCliente, int idAnoAgricola)
        {
            return ListaContratos(Db.GetTable<ContratoDeVendaDeGraosEntity>()
                .Where(c => c.IsEntregaAutorizada && c.IdCliente == idCliente && c.IdAnoAgricola == idAnoAgricola && c.IdItemDeEstoque == idItemDeEstoque)
                .Select(c => c.Id).ToList());
        }

        /// <summary>
        /// Every contract of a client with a company.
        /// </summary>
        public List<Contrato> ListaContratosDaEmpresaECliente(int idEmpresa, int idCliente)
        {
            return ListaContratos(Db.GetTable<ContratoDeVendaDeGraosEntity>()
                .Where(c => c.IdEmpresa == idEmpresa && c.IdCliente == idCliente)
                .Select(c => c.Id).ToList());
        }
    }
}
