/*
 * Reads clients and suppliers. ConsultaClienteFornecedor builds one DTO from the main row, then
 * fills the address fields from the lowest-id address. It adds city, state abbreviation and
 * country through separate lookups when their ids are set. ListaFornecedores returns only rows
 * flagged as suppliers, ordered by name.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ClienteFornecedorReader : BasicReader
    {
        /// <summary>
        /// The client or supplier with its address (none recorded leaves the address empty); null when the id is unknown.
        /// </summary>
        public ClienteFornecedorDTO ConsultaClienteFornecedor(int idClienteFornecedor)
        {
            var cliente = Db.GetTable<ClienteFornecedorEntity>().Cast<ClienteFornecedorEntity>().Where(c => c.Id == idClienteFornecedor).FirstOrDefault();
            if (cliente == null)
            {
                return null;
            }
            // Juridica is true only for a non-empty CNPJ, so a CNPJ of empty text counts as not a
            // legal entity.
            var dto = new ClienteFornecedorDTO
            {
                Id = cliente.Id,
                Nome = cliente.Nome,
                NomeFantasia = cliente.NomeFantasia,
                Cnpj = cliente.Cnpj,
                Cpf = cliente.Cpf,
                Juridica = !string.IsNullOrEmpty(cliente.Cnpj)
            };

            // Only the first address by id is used; any others are ignored.
            var endereco = Db.GetTable<EnderecoDeClienteFornecedorEntity>().Where(e => e.IdClienteFornecedor == idClienteFornecedor).OrderBy(e => e.Id).FirstOrDefault();
            if (endereco == null)
            {
                return dto;
            }
            dto.InscricaoEstadual = endereco.InscricaoEstadual;
            // A whitespace-only registration gives false here while the text itself is kept as it
            // is.
            dto.IsPossuiInscricaoEstadual = !string.IsNullOrWhiteSpace(endereco.InscricaoEstadual);
            dto.Logradouro = endereco.Logradouro;
            dto.Numero = endereco.Numero;
            dto.Complemento = endereco.Complemento;
            dto.Bairro = endereco.Bairro;
            dto.Cep = endereco.Cep;
            dto.Telefone = endereco.Telefone;
            dto.EmailNFe = endereco.EmailNFe;
            // With no city id, or an id with no city row, IdMunicipio, city and state stay unset.
            if (endereco.IdMunicipio.HasValue)
            {
                var idMunicipio = endereco.IdMunicipio.Value;
                var municipio = Db.GetTable<MunicipioEntity>().Cast<MunicipioEntity>().Where(m => m.Id == idMunicipio).FirstOrDefault();
                if (municipio != null)
                {
                    dto.IdMunicipio = municipio.Id;
                    dto.Municipio = municipio.Nome;
                    // Estado is null when the city names a state that has no row.
                    dto.Estado = Db.GetTable<UnidadeDaFederacaoEntity>().Cast<UnidadeDaFederacaoEntity>().Where(u => u.Id == municipio.IdEstado).Select(u => u.Sigla).FirstOrDefault();
                }
            }
            // The country name is null when the id matches no row.
            if (endereco.IdPais.HasValue)
            {
                var idPais = endereco.IdPais.Value;
                dto.Pais = Db.GetTable<PaisEntity>().Cast<PaisEntity>().Where(p => p.Id == idPais).Select(p => p.Nome).FirstOrDefault();
            }
            return dto;
        }

        /// <summary>
        /// The suppliers by name; a missing CNPJ or CPF comes as an empty text, so searches on it
        /// can compare without checking.
        /// </summary>
        public List<ClienteFornecedorDTO> ListaFornecedores()
        {
            // Here Juridica depends only on the CNPJ not being null, so an empty CNPJ text still
            // counts as a legal entity, unlike in the single lookup.
            return Db.GetTable<ClienteFornecedorEntity>()
                     .Where(c => c.IsFornecedor)
                     .OrderBy(c => c.Nome)
                     .Select(c => new ClienteFornecedorDTO
                     {
                         Id = c.Id,
                         Nome = c.Nome,
                         NomeFantasia = c.NomeFantasia,
                         Cnpj = c.Cnpj ?? "",
                         Cpf = c.Cpf ?? "",
                         Juridica = c.Cnpj != null
                     })
                     .ToList();
        }
    }
}
