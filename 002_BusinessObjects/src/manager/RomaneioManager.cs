/*
 * Reads and saves a Romaneio with its discounts, kept in separate rows and split by Tipo into
 * origin and destination lists; reads also attach debit entries from the FreteDeGraos accounting
 * record.
 */
using DataAccess.DAO;
using DataTransfer.DTO;
using Domain.entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BusinessObjects.manager
{
    public class RomaneioManager
    {
        public Romaneio Consulta(int id)
        {
            Romaneio romaneio = new RomaneioDAO().Consulta(id);

            // Indexing an ILookup with a missing key gives an empty sequence, so both lists are
            // set even when a Tipo has no rows.
            ILookup<string, DescontoEmRomaneio> lookup = new DescontoEmRomaneioDAO()
                .Lista(id)
                .ToLookup(d => d.Tipo);

            romaneio.DescontosNaOrigem = new BindingList<DescontoEmRomaneio>(lookup["ORIGEM"].ToList());
            romaneio.DescontosNoDestino = new BindingList<DescontoEmRomaneio>(lookup["DESTINO"].ToList());

            LancamentoContabilDTO debitos = new DataAccess.Reader.LancamentoContabilReader().Consulta("FreteDeGraos", romaneio.Id);
            // With no accounting record this yields an empty list, not null; only entries with a
            // ValorDebito are kept.
            romaneio.DebitosDoFrete = debitos?.Partidas.Where(p => p.ValorDebito != null).ToList() ?? new List<LancamentoContabilDTO.Partida>();

            return romaneio;
        }

        public void Salva(Romaneio romaneio)
        {
            romaneio.DataEHora = DateTime.Now;
            romaneio.IdLote = romaneio.Lote?.Id;

            // The entity returned by Save is used from here on, so the discounts below take its
            // Id.
            romaneio = DAO<Romaneio>.Save(romaneio);

            new DescontoEmRomaneioDAO().ExcluiDescontosDoRomaneio(romaneio.Id);

            // Union drops duplicates by the type's equality; the query is lazy and runs again
            // inside SalvaDescontos over the same objects changed in the loop.
            IEnumerable<DescontoEmRomaneio> descontos = romaneio.DescontosNaOrigem.Union(romaneio.DescontosNoDestino);
            foreach (DescontoEmRomaneio desconto in descontos)
            {
                desconto.Id = 0;
                desconto.IdRomaneio = romaneio.Id;
            }

            new DescontoEmRomaneioDAO().SalvaDescontos(descontos);
        }

        public List<Romaneio> ListaRomaneiosComMesmoNumeroDeDocumento(Romaneio romaneio)
            => new List<Romaneio>();

        public List<string> ListaLocaisDeDestino()
            => new RomaneioDAO().ListaLocaisDeDestino();
    }
}
