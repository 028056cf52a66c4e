using System;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.DAO
{
    /// <summary>
    /// The properties of shared files, read and written at once on the current unit of work.
    /// </summary>
    public class PropriedadesDeDocumentoCompartilhadoDAO : GenericDAO<PropriedadesDeDocumentoCompartilhadoEntity>
    {
        /// <summary>
        /// The file's properties; blank ones (Id 0) when none were saved.
        /// </summary>
        public PropriedadesDeDocumentoCompartilhadoDTO Consulta(int idArquivo)
        {
            return WorkingUnit.GetDb().GetTable<PropriedadesDeDocumentoCompartilhadoEntity>().Where(p => p.IdArquivo == idArquivo)
                .Select(p => new PropriedadesDeDocumentoCompartilhadoDTO { Id = p.Id, TimeStamp = p.TimeStamp, IdArquivo = p.IdArquivo, IdTipoDeDocumento = p.IdTipoDeDocumento, Descricao = p.Descricao })
                .FirstOrDefault() ?? new PropriedadesDeDocumentoCompartilhadoDTO { IdArquivo = idArquivo };
        }

        /// <summary>
        /// Writes the file's one row of properties (made on its first save).
        /// </summary>
        public PropriedadesDeDocumentoCompartilhadoEntity Salva(PropriedadesDeDocumentoCompartilhadoDTO dto)
        {
            var db = WorkingUnit.GetDb();
            if (!db.GetTable<ArquivoEntity>().Cast<ArquivoEntity>().Any(a => a.Id == dto.IdArquivo))
                throw new Exception("Arquivo não encontrado.");
            var propriedades = db.GetTable<PropriedadesDeDocumentoCompartilhadoEntity>().FirstOrDefault(p => p.IdArquivo == dto.IdArquivo)
                               ?? new PropriedadesDeDocumentoCompartilhadoEntity { IdArquivo = dto.IdArquivo };
            propriedades.IdTipoDeDocumento = dto.IdTipoDeDocumento;
            propriedades.Descricao = dto.Descricao;
            if (Save(propriedades).HasErrors)
                throw new Exception("Erro ao salvar as propriedades do documento.");
            return propriedades;
        }
    }
}
