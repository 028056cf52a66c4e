/*
 * Describes a packing house and loads its cost center lazily. Setting IdCentroDeCustos clears the
 * cached CentroDeCustoBO. The getter then loads it through the inherited repository on the next
 * read and keeps it until the id changes.
 */
using Domain.ContabilidadeGerencial;
using DataTransfer.DTO;
using System;

namespace Domain.Packing
{
    public class PackingHouseBO : BasicBO
    {
        private int? idCentroDeCustos;
        private CentroDeCustoBO centroDeCustos;

        public string Nome { get; set; }
        public int IdEmpresa { get; set; }
        public int IdUnidadeDeNegocio { get; set; }
        public bool Ativa { get; set; }
        public string InscricaoEstadual { get; set; }
        public int? IdInscricaoEstadual { get; set; }
        public int? IdLocalDeArmazenagem { get; set; }
        public string Sigla { get; set; }
        public int? IdCentroDeCustos
        {
            get => idCentroDeCustos;
            set
            {
                idCentroDeCustos = value;
                // Clearing the cache makes the next read load the center for the new id instead of
                // returning the old one.
                centroDeCustos = null;
            }
        }
        public CentroDeCustoBO CentroDeCustos
        {
            get
            {
                if (centroDeCustos != null ) return centroDeCustos;
                if (!IdCentroDeCustos.HasValue) return null;

                centroDeCustos = repositorio.CentrosDeCustos.Consulta(IdCentroDeCustos.Value);
                // A set id with no matching record is an error, while an unset id simply yields
                // null.
                if (centroDeCustos ==null) throw new Exception($"Centro de custos {IdCentroDeCustos.Value} não encontrado!");
                // The loaded center gets this object's repository only if it has none of its own.
                centroDeCustos.Repositorio = centroDeCustos.Repositorio ?? repositorio;

                return centroDeCustos;
            }
        }

        /// <summary>
        /// Atualiza leaves Id and IdCentroDeCustos unchanged, so any cached cost center stays valid
        /// after an update.
        /// </summary>
        public void Atualiza(PackingHouseDTO packingDTO)
        {
            Nome = packingDTO.Nome;
            IdEmpresa = packingDTO.IdEmpresa;
            IdUnidadeDeNegocio = packingDTO.IdUnidadeDeNegocio;
            Ativa = packingDTO.Ativa;
            InscricaoEstadual = packingDTO.InscricaoEstadual;
            IdInscricaoEstadual = packingDTO.IdInscricaoEstadual;
            IdLocalDeArmazenagem = packingDTO.IdLocalDeArmazenagem;
            Sigla = packingDTO.Sigla;
            TimeStamp = packingDTO.TimeStamp;
        }
    }
}
