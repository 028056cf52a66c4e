/*
 * Saves stored files. For groups of files given by id, it also deletes them or moves them to
 * another folder. Every change is staged and written on the caller's SubmitChanges.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ArquivoRepository : RepositoryBase, IArquivoRepository
    {
        public void Salva(ArquivoBO arquivo)
        {
            var tabela = Db.GetTable<ArquivoEntity>();
            ArquivoEntity entity;
            // Id 0 inserts. Otherwise the row must exist, and its TimeStamp is copied before the
            // fields, content included, are overwritten.
            if (arquivo.Id == 0)
            {
                entity = new ArquivoEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<ArquivoEntity>().Where(a => a.Id == arquivo.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Arquivo não encontrado!");
                Copia(arquivo.TimeStamp, entity.TimeStamp);
            }
            entity.IdPasta = arquivo.IdPasta;
            entity.Nome = arquivo.Nome;
            entity.Extensao = arquivo.Extensao;
            entity.Origem = arquivo.Origem;
            entity.IdOrigem = arquivo.IdOrigem;
            entity.DataEHora = arquivo.DataEHora;
            entity.IdUsuario = arquivo.IdUsuario;
            entity.Conteudo = arquivo.Conteudo;
            entity.PropertyChanged += arquivo.EntityChanged;
        }

        public void Exclui(IEnumerable<int> idsArquivos)
        {
            // The ids are copied to a list once, so both Contains filters use the same set, which
            // becomes an IN test; an empty set deletes nothing.
            var ids = idsArquivos.ToList();
            var tabela = Db.GetTable<ArquivoEntity>();
            tabela.DeleteAllOnSubmit(tabela.Cast<ArquivoEntity>().Where(a => ids.Contains(a.Id)).ToList());
            var propriedades = Db.GetTable<PropriedadesDeDocumentoCompartilhadoEntity>();
            // The shared-document property rows of those files are deleted with them.
            propriedades.DeleteAllOnSubmit(propriedades.Where(p => ids.Contains(p.IdArquivo)).ToList());
        }

        public void AlteraPasta(IEnumerable<int> idsArquivos, int idPasta)
        {
            var ids = idsArquivos.ToList();
            // Loads the matching files and changes IdPasta on the tracked entities; ids with no
            // row are ignored.
            foreach (var arquivo in Db.GetTable<ArquivoEntity>().Cast<ArquivoEntity>().Where(a => ids.Contains(a.Id)).ToList())
                arquivo.IdPasta = idPasta;
        }
    }
}
