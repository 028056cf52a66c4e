using System;
using System.Collections.Generic;
using DataAccess.Repository;
using Domain;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// The repositories of the current thread's unit of work. Each property creates its
    /// repository on first use and then returns that same instance for the life of this object.
    /// </summary>
    public partial class Repositorio : IRepositorio
    {
        private UnidadeDaFederacaoRepository unidadesDaFederacao;
        private VariedadeRepository variedades;

        public IUnidadeDaFederacaoRepository UnidadesDaFederacao
        {
            get
            {
                return unidadesDaFederacao ?? (unidadesDaFederacao = new UnidadeDaFederacaoRepository());
            }
        }

        public IVariedadeRepository Variedades
        {
            get
            {
                return variedades ?? (variedades = new VariedadeRepository());
            }
        }

        public AppDataContext Db
        {
            get
            {
                AppDataContext db = WorkingUnit.GetDb();
                if (db == null)
                    throw new InvalidOperationException("Unidade de trabalho não iniciada.");
                return db;
            }
        }

        public string DatabaseName
        {
            get
            {
                return Db.Connection.Database;
            }
        }

        public void Associa(IEnumerable<BasicBO> objetos)
        {
            foreach (BasicBO objeto in objetos)
            {
                objeto.Repositorio = this;
            }
        }

        /// <summary>
        /// Sends the changes queued by the repositories to the database, inside the unit's
        /// transaction when one is open. A row whose version changed since it was read makes
        /// it throw ChangeConflictException.
        /// </summary>
        public void SubmitChanges()
        {
            Db.SubmitChanges();
        }
    }
}
