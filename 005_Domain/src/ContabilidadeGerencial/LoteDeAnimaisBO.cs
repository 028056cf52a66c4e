/*
 * Represents an animal lot as a number tied to a livestock location id, and loads that location
 * lazily through the repository inherited from BasicBO. Changing IdLocal drops the cached
 * location, so the next read of LocalDePecuaria or Descricao fetches the new one. Atualiza copies
 * the id and the number through their setters, so the same change notifications fire.
 */
using DataTransfer.Helper;
using Domain.interfaces;
using System;

namespace Domain.ContabilidadeGerencial
{
    public class LoteDeAnimaisBO : BasicBO
    {
        private int idLocal;
        private Domain.Pecuaria.LocalDePecuariaBO localDePecuaria;
        private string numero;

        public int IdLocal
        {
            get { return idLocal; }
            set
            {
                if (idLocal == value)
                {
                    return;
                }
                idLocal = value;
                // Clearing the cache makes the next LocalDePecuaria read query the new id; without
                // it Descricao would keep the old location's name.
                this.localDePecuaria = null;
                OnPropertyChanged(NomesDePropriedades.LocalDePecuaria);
                OnPropertyChanged(NomesDePropriedades.Descricao);
                OnPropertyChanged(NomesDePropriedades.IdLocal);
            }
        }

        public string Numero
        {
            get { return numero; }
            set
            {
                if (string.Equals(numero, value))
                {
                    return;
                }
                numero = value;
                OnPropertyChanged(NomesDePropriedades.Descricao);
                OnPropertyChanged(NomesDePropriedades.Numero);
            }
        }

        public Domain.Pecuaria.LocalDePecuariaBO LocalDePecuaria
        {
            get
            {
                if (this.localDePecuaria != null)
                {
                    return this.localDePecuaria;
                }
                // The query runs only when nothing is cached. A missing location throws instead of
                // caching null, so every later read queries again.
                this.localDePecuaria = this.repositorio.LocaisDePecuaria.Consulta(this.idLocal);
                if (this.localDePecuaria == null)
                {
                    throw new Exception(string.Format("Local de pecuária {0} não encontrado!", this.idLocal));
                }
                // The loaded location gets this object's repository only if it has none of its
                // own.
                this.localDePecuaria.Repositorio = this.localDePecuaria.Repositorio ?? this.repositorio;
                return this.localDePecuaria;
            }
        }

        public string Descricao
        {
            // Reading this triggers the lazy load, so it throws for an unknown IdLocal; for
            // example, Numero "12" with location "Pasto" gives "12 - Pasto".
            get { return Numero + " - " + LocalDePecuaria.Nome; }
        }

        public void Atualiza(DataTransfer.DTO.LoteDeAnimaisDTO loteDTO)
        {
            this.IdLocal = loteDTO.IdLocal;
            this.Numero = loteDTO.Numero;
            this.TimeStamp = loteDTO.TimeStamp;
        }
    }
}
