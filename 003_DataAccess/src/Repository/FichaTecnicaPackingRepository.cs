using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class FichaTecnicaPackingRepository : RepositoryBase, IFichaTecnicaPackingRepository
    {
        public FichaTecnicaPackingBO ConsultaFicha(int idFicha)
        {
            var ficha = Db.GetTable<FichaTecnicaPackingEntity>()
                .Where(f => f.Id == idFicha)
                .Select(f => new FichaTecnicaPackingBO
                {
                    Id = f.Id,
                    TimeStamp = f.TimeStamp,
                    Descricao = f.Descricao,
                    IdProduto = f.IdProduto,
                    PesoLiquido = f.PesoLiquido
                })
                .FirstOrDefault();
            if (ficha == null)
            {
                return null;
            }
            ficha.Itens.AddRange(Db.GetTable<ItemDeFichaTecnicaPackingEntity>()
                .Where(i => i.IdFichaTecnica == idFicha)
                .OrderBy(i => i.Id)
                .Select(i => new FichaTecnicaPackingBO.ItemBO
                {
                    Id = i.Id,
                    TimeStamp = i.TimeStamp,
                    IdFichaTecnica = i.IdFichaTecnica,
                    IdItemDeEstoque = i.IdItemDeEstoque,
                    Quantidade = i.Quantidade
                }));
            return ficha;
        }
    }
}
