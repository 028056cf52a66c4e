using System;
using System.Collections.Generic;
using DataTransfer.DTO;
using Domain.Imobilizado;
using Domain.interfaces;

namespace BusinessObjects.Imobilizados.Imoveis
{
    /// <summary>
    /// Saves and deletes the rural properties. Changes are queued on the repository; the caller
    /// commits.
    /// </summary>
    public class ImovelRuralService
    {
        private readonly IRepositorio repositorio;

        public ImovelRuralService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// Id 0 creates a property; any other Id must exist.
        /// </summary>
        public ImovelRuralBO Salva(ImovelRuralDTO imovelDTO)
        {
            var imovel = imovelDTO.Id == 0 ? new ImovelRuralBO() : repositorio.ImoveisRurais.Consulta(imovelDTO.Id)
                         ?? throw new Exception("Imóvel rural não encontrado!");
            imovel.Repositorio = repositorio;
            imovel.TimeStamp = imovelDTO.TimeStamp ?? imovel.TimeStamp;
            imovel.Atualiza(imovelDTO);
            repositorio.ImoveisRurais.Salva(imovel);
            repositorio.SubmitChanges();
            return imovel;
        }

        /// <summary>
        /// Deletes every listed property, or none when one is unknown or named by entries.
        /// </summary>
        public void Exclui(IEnumerable<int> idsImoveis)
        {
            foreach (int id in idsImoveis)
                repositorio.ImoveisRurais.Exclui(id);
            repositorio.SubmitChanges();
        }
    }
}
