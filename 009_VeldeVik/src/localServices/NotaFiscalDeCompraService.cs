using DataTransfer.DTO;
using Domain.Compras;
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldeVik.localServices
{
  public class NotaFiscalDeCompraService
  {
    private readonly IRepositorio repositorio;

    public NotaFiscalDeCompraService(IRepositorio repositorio)
    {
      this.repositorio = repositorio;
    }

    /// <summary>
    /// Saves the supplier's invoice from the screen: a new one, or the stored one updated. Each
    /// item that delivers a purchase order item must name an item of the orders it names, and
    /// takes that order's currency and the item's unit of measure. Product codes the invoice
    /// brings are written to the stock items, and each item's IBS/CBS is kept under its id.
    /// </summary>
    public IdentificadorDTO SalvaNota(NotaFiscalDeCompraDTO notaDTO)
    {
      var nota = notaDTO.Id == 0 ? new NotaFiscalDeCompraBO() : repositorio.NotasFiscaisDeCompra.ConsultaNota(notaDTO.Id, repositorio);

      if (nota == null) throw new Exception("Nota fiscal de entrada não encontrada!");

      nota.Repositorio = repositorio;
      nota.Atualiza(notaDTO);

      var idsOrdens = nota.Itens.Where(i => i.IdOrdemDeCompra.HasValue).Select(i => i.IdOrdemDeCompra.Value).Distinct().ToList();
      var ordens = idsOrdens.Any() ? repositorio.OrdensDeCompras.ListaOrdens(idsOrdens) : new List<OrdemDeCompraBO>();

      foreach (var item in nota.Itens.Where(i => i.IdItemDeOrdemDeCompra.HasValue))
      {
        var itemDeOrdem = obtemItemDeOrdem(ordens, item);

        if (itemDeOrdem == null) throw new Exception($"Item {item.IdItemDeOrdemDeCompra} não encontrado nas ordens de compra da nota!");

        item.IdOrdemDeCompra = itemDeOrdem.IdOrdem;
        item.IdMoedaDaOrdemDeCompra = ordens.First(o => o.Id == itemDeOrdem.IdOrdem).IdMoeda;
        item.IdUnidadeDeMedidaDaOrdemDeCompra = itemDeOrdem.IdUnidadeDeMedida;
      }

      foreach (var itemDeEstoque in nota.Itens.Where(i => i.IdItem.HasValue).Select(i => i.ItemDeEstoque).Distinct())
      {
        repositorio.ItensDeEstoque.Salva(itemDeEstoque);
      }

      repositorio.NotasFiscaisDeCompra.SalvaNota(nota);
      repositorio.SubmitChanges();

      var itensComIbsCbs = nota.Itens.Where(i => i.IbsCbs != null).ToList();
      if (itensComIbsCbs.Any())
      {
        // The items' keys exist only after the first submit; the IBS/CBS follows them.
        itensComIbsCbs.ForEach(i => i.IbsCbs.IdOrigem = i.Id);
        repositorio.IbsCbs.SalvaIbsCbs("Item de NFe de entrada", itensComIbsCbs.Select(i => i.IbsCbs));
        repositorio.SubmitChanges();
      }

      return nota.Identificador;
    }

    /// <summary>
    /// Returns the first matching item, following the order of ordens. Returns null when nothing
    /// matches or ordens is empty.
    /// </summary>
    private OrdemDeCompraBO.ItemBO obtemItemDeOrdem(IEnumerable<OrdemDeCompraBO> ordens, NotaFiscalDeCompraBO.Item itemDeNota)
    {
      foreach (var ordem in ordens)
      {
        var item = ordem.Itens.FirstOrDefault(i => i.Id == itemDeNota.IdItemDeOrdemDeCompra);
        if (item != null) return item;
      }

      return null;
    }
  }
}
