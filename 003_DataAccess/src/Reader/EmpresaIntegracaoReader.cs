/*
 * Loads every company as an integration record and attaches its addresses and authorized users.
 * Four queries run once each: the company list, then addresses and users, each grouped into a
 * lookup keyed by company id. The loop then fills each company from those lookups, so no query
 * runs per company. A system parameter picks the user source, and CNPJ/CPF values are reduced to
 * their numeric characters after loading.
 */
using Domain.interfaces;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Infra.TypeExtension;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
	public class EmpresaIntegracaoReader : BasicReader
	{
		private readonly IRepositorio repositorio = new Repositorio();

		/// <summary>
		/// Deferred projection: nothing is read until ListaEmpresas calls ToList, and each property
		/// access builds a new query.
		/// </summary>
		private IQueryable<EmpresaIntegracaoDTO> QueryEmpresas =>
			Db.GetTable<EmpresaEntity>().Select(empresa => new EmpresaIntegracaoDTO
			{
				IdEmpresa = empresa.Id,
				RazaoSocial = empresa.RazaoSocial,
				NomeFantasia = empresa.Nome,
				CnpjCpf = empresa.CnpjCpf,
				IsAtiva = empresa.Ativa
			});

		private IQueryable<EmpresaIntegracaoDTO.EnderecoDTO> QueryEnderecos =>
			from endereco in Db.GetTable<EnderecoDeEmpresaEntity>()
			join municipio in Db.GetTable<MunicipioEntity>() on endereco.IdMunicipio equals municipio.Id
			join estado in Db.GetTable<UnidadeDaFederacaoEntity>() on municipio.IdEstado equals estado.Id
			select new EmpresaIntegracaoDTO.EnderecoDTO
			{
				IdEmpresa = endereco.IdEmpresa,
				Logradouro = endereco.Logradouro,
				Numero = endereco.Numero,
				Complemento = endereco.Complemento,
				Bairro = endereco.Bairro,
				Cidade = municipio.Nome.Left(60),
				Estado = estado.Sigla,
				Cep = endereco.Cep
			};

		private IQueryable<EmpresaIntegracaoDTO.UsuarioAutorizadoDTO> QueryUsuariosAutorizados =>
			from permissao in Db.GetTable<PermissaoDeAcessoAEmpresaEntity>()
			join usuario in Db.GetTable<UsuarioEntity>() on permissao.IdUsuario equals usuario.Id
			where usuario.Ativo
			select new EmpresaIntegracaoDTO.UsuarioAutorizadoDTO
			{
				IdEmpresa = permissao.IdEmpresa,
				IdUsuario = permissao.IdUsuario,
				Nome = usuario.Nome
			};

		/// <summary>
		/// Cross join: every active user is paired with every company, so N companies and M active
		/// users give N×M rows.
		/// </summary>
		private IQueryable<EmpresaIntegracaoDTO.UsuarioAutorizadoDTO> QueryUsuariosAtivos =>
			from empresa in Db.GetTable<EmpresaEntity>()
			from usuario in Db.GetTable<UsuarioEntity>()
			where usuario.Ativo
			select new EmpresaIntegracaoDTO.UsuarioAutorizadoDTO
			{
				IdEmpresa = empresa.Id,
				IdUsuario = usuario.Id,
				Nome = usuario.Nome
			};

		public List<EmpresaIntegracaoDTO> ListaEmpresas()
		{
			var empresas = QueryEmpresas.ToList();
			// Returning early skips the address and user queries when there are no companies.
			if (!empresas.Any())
			{
				return empresas;
			}

			var lookupEnderecos = QueryEnderecos.ToLookup(e => e.IdEmpresa);

			// When the parameter is true, a company lists only active users with a permission row
			// for it; otherwise it lists all active users.
			var lookupUsuarios = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("CONTROLAR_ACESSO_POR_EMPRESA") ?
				QueryUsuariosAutorizados.ToLookup(u => u.IdEmpresa) :
				QueryUsuariosAtivos.ToLookup(u => u.IdEmpresa);

			foreach (var empresa in empresas)
			{
				// The null-conditional keeps a null CNPJ/CPF null instead of throwing.
				empresa.CnpjCpf = empresa.CnpjCpf?.RemoveNonNumericChars();
				// An ILookup yields an empty sequence for a missing key, so a company without
				// addresses or users gets an empty list, not null.
				empresa.Enderecos = lookupEnderecos[empresa.IdEmpresa].ToList();
				empresa.UsuariosAutorizados = lookupUsuarios[empresa.IdEmpresa].ToList();
			}

			return empresas;
		}
	}
}
