/*
 * Records data imports and exports, each as a new row. Both Salva methods build a fresh entity
 * from the object, subscribe the object to its changes and queue it for insertion. Neither method
 * reads or updates an existing row.
 */
using DataAccess.Entity;
using Domain.Integracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The registries of data imports and exports: a file is recorded once and not changed.
    /// </summary>
    public class ImportacaoDeDadosRepository : RepositoryBase, IImportacaoDeDadosRepository
    {
        public void Salva(ImportacaoDeDadosBO importacao)
        {
            var entity = new ImportacaoDeDadosEntity
            {
                Tipo = importacao.Tipo,
                Ano = importacao.Ano,
                Mes = importacao.Mes,
                NomeDoArquivo = importacao.NomeDoArquivo,
                Conteudo = importacao.Conteudo,
                DataEHora = importacao.DataEHora,
                IdUsuario = importacao.IdUsuario
            };
            // Subscribing before the insert lets the object receive the Id the database generates.
            entity.PropertyChanged += importacao.EntityChanged;
            Db.GetTable<ImportacaoDeDadosEntity>().InsertOnSubmit(entity);
        }
    }

    public class ExportacaoDeDadosRepository : RepositoryBase, IExportacaoDeDadosRepository
    {
        public void Salva(ExportacaoDeDadosBO exportacao)
        {
            // Same as the import record, with the business unit added.
            var entity = new ExportacaoDeDadosEntity
            {
                Tipo = exportacao.Tipo,
                Ano = exportacao.Ano,
                Mes = exportacao.Mes,
                IdUnidadeDeNegocio = exportacao.IdUnidadeDeNegocio,
                NomeDoArquivo = exportacao.NomeDoArquivo,
                Conteudo = exportacao.Conteudo,
                DataEHora = exportacao.DataEHora,
                IdUsuario = exportacao.IdUsuario
            };
            entity.PropertyChanged += exportacao.EntityChanged;
            // Calling Salva twice with the same object queues two rows.
            Db.GetTable<ExportacaoDeDadosEntity>().InsertOnSubmit(entity);
        }
    }
}
