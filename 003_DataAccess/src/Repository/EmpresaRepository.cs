using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;
using Infra.TypeExtension;

namespace DataAccess.Repository
{
    /// <summary>
    /// Reads the companies, and the companies the user of the unit of work may access (a
    /// PermissaoDeAcessoAEmpresa row per user and company; kept in the database's cache).
    /// </summary>
    public class EmpresaRepository : RepositoryBase, IEmpresaRepository
    {
        private IQueryable<EmpresaBO> QueryEmpresas
        {
            get
            {
                return Db.GetTable<EmpresaEntity>().Select(empresa => new EmpresaBO()
                {
                    Id = empresa.Id,
                    Nome = empresa.Nome,
                    RazaoSocial = empresa.RazaoSocial,
                    CnpjCpf = empresa.CnpjCpf,
                    Ativa = empresa.Ativa,
                    CodigoRegimeTributario = empresa.CodigoRegimeTributario,
                    Telefone = empresa.Telefone,
                    Logotipo = empresa.Logotipo,
                    ControlarComprasPorEmpenho = empresa.ControlarComprasPorEmpenho,
                    TimeStamp = empresa.TimeStamp
                });
            }
        }

        /// <summary>
        /// Returns null when no company has this id.
        /// </summary>
        public EmpresaBO ConsultaEmpresa(int idEmpresa)
        {
            var empresa = QueryEmpresas.FirstOrDefault(e => e.Id == idEmpresa);
            if (empresa == null)
                return null;
            // The head office is the company's first address.
            empresa.EnderecoDaSede = Db.GetTable<EnderecoDeEmpresaEntity>().Where(e => e.IdEmpresa == idEmpresa).OrderBy(e => e.Id)
                .Select(e => new Domain.Vendas.EnderecoBO { Logradouro = e.Logradouro, Numero = e.Numero, Complemento = e.Complemento, Bairro = e.Bairro, Cep = e.Cep, IdMunicipio = e.IdMunicipio })
                .FirstOrDefault();
            if (empresa.EnderecoDaSede?.IdMunicipio != null)
                empresa.EnderecoDaSede.Municipio = new MunicipioRepository().Consulta(empresa.EnderecoDaSede.IdMunicipio.Value);
            return empresa;
        }

        /// <summary>
        /// The companies whose CNPJ/CPF, without punctuation, equals the one given (with or without
        /// punctuation). The comparison is made on the digits, so it is done after reading.
        /// </summary>
        public List<EmpresaBO> ListaEmpresasPeloCnpjCpf(string cnpjCpf)
        {
            string procurado = cnpjCpf.DesformataCnpjCpf();
            if (string.IsNullOrWhiteSpace(procurado))
                return new List<EmpresaBO>();
            return QueryEmpresas.Where(e => e.CnpjCpf != null).ToList()
                                .Where(e => e.CnpjCpfSemFormatacao == procurado)
                                .ToList();
        }

        /// <summary>
        /// Of the companies given, those the user may access.
        /// </summary>
        public List<EmpresaBO> ListaEmpresasPermitidas(IEnumerable<int> idsEmpresas)
        {
            List<int> ids = (idsEmpresas ?? Enumerable.Empty<int>()).Intersect(ListaIdsDasEmpresasPermitidas()).ToList();
            return QueryEmpresas.Where(e => ids.Contains(e.Id)).ToList();
        }

        /// <summary>
        /// The ids of the companies the user of the unit of work may access.
        /// </summary>
        public List<int> ListaIdsDasEmpresasPermitidas()
        {
            int idUsuario = Db.IdUsuario;
            Cache.CacheContext context = Cache.CacheProvider.RecuperaCache(Db.Connection.Database);
            Cache.EmpresaCache cache = context.Empresas ?? (context.Empresas = new Cache.EmpresaCache());
            return cache.IdsDasEmpresasPermitidasPorUsuario.GetOrAdd(idUsuario, id => Db.GetTable<PermissaoDeAcessoAEmpresaEntity>()
                     .Where(p => p.IdUsuario == id)
                     .Select(p => p.IdEmpresa)
                     .Distinct()
                     .ToList()).ToList();
        }
    }
}
