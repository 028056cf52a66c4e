using Domain.Compras;
using Domain.interfaces;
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
